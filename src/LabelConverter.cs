/*
 * Rewrites an old-style template string into the new PE label syntax. A converter reads its rules
 * from an embedded XML resource when it is built. A caller then sets Template, ConnSourceTemp and
 * the context properties (TemplateType, ChannelId, ModuleType, SkinId) and calls Convert, which
 * returns the rewritten text. Convert first applies rules built from PE_Label rows, then each XML
 * rule. ConvertLabelInfo dispatches every rule by LabelType, and each rule edits the shared
 * m_TemplateContent buffer in place, so later rules see the output of earlier ones. Skin names,
 * channel model data and the ClassMaxId offset are read from AppDomain data slots.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace UpgradeDatabase
{
    /// <summary>
    /// Holds one rule set and one working template. The PE_Label rules are cached after the first
    /// Convert, so an instance can convert several templates by setting Template again before each
    /// call.
    /// </summary>
    public class LabelConverter
    {
        /// <summary>
        /// Read by ConvertMyLabel and the InfoDataSource branch, which run commands on it but never
        /// open or close it.
        /// </summary>
        private DbConnection m_ConnSourceTemp;
        /// <summary>
        /// Config rules keyed by their id attribute. A duplicate id makes the constructor's Add
        /// throw ArgumentException.
        /// </summary>
        private Dictionary<string, LabelConvertInfo> m_LabelDic;
        /// <summary>
        /// Null until the first ConvertMyLabel call, then kept for the life of the instance.
        /// </summary>
        private List<LabelConvertInfo> m_MyLabelList;
        /// <summary>
        /// Working buffer, null until Template is set. Every branch of ConvertLabelInfo mutates it
        /// in place.
        /// </summary>
        private StringBuilder m_TemplateContent;
        private int m_TemplateType = 0;
        private int m_ModuleType = 0;
        private int m_ChannelId = 0;
        private int m_SkinId = 0;
        /// <summary>
        /// Kept after construction because several branches look up per-label ParameterFiltering,
        /// Field and PatternField nodes during conversion.
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// Maps a skin id to a CSS file name. When this is null, SkinCSS falls back to
        /// DefaultSkin.css.
        /// </summary>
        private Dictionary<int, string> m_SkinDic = null;
        /// <summary>
        /// InfoDataSource binary-searches this with ChannelIDComparer, so it must be non-null and
        /// sorted by that comparer whenever that branch runs.
        /// </summary>
        private List<ChannelModelRelation> m_ChannelModelRelationList = null;

        public LabelConverter()
        {
            m_LabelDic = new Dictionary<string, LabelConvertInfo>();
            xmlDoc = new XmlDocument();
            // GetManifestResourceStream returns null for an unknown name, so this string must
            // match the embedded resource's full manifest name.
            System.IO.Stream xmlStream = System.Reflection.Assembly.GetExecutingAssembly()
                .GetManifestResourceStream("UpgradeDatabase.UpgradeConfig.LabelConvertConfig.xml");
            xmlDoc.Load(xmlStream);
            // The // step selects Label elements at any depth under Config, so grouping elements
            // may wrap them, and each selected element becomes one rule.
            XmlNodeList nodeList = xmlDoc.SelectNodes("/Config//Label");
            // Both casts run unchecked, and an unset slot simply yields null. A null value only
            // matters to the branches that read these fields.
            m_SkinDic = (Dictionary<int, string>)AppDomain.CurrentDomain.GetData("SkinDic");
            m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");
            foreach (XmlNode lableNode in nodeList)
            {
                string labelType = GetXmlNodeAttributeValue(lableNode, "LabelType");
                string id = GetXmlNodeAttributeValue(lableNode, "id");
                string newLabelName = GetXmlNodeAttributeValue(lableNode, "NewLabelName");
                string newParameterNames = GetXmlNodeAttributeValue(lableNode, "NewParameterNames");
                string newParameterValues = GetXmlNodeAttributeValue(lableNode, "NewParameterValues");
                string pattern = GetXmlNodeAttributeValue(lableNode, "Pattern");
                LabelConvertInfo labelInfo = new LabelConvertInfo();
                labelInfo.Id = id;
                labelInfo.LabelType = labelType;
                labelInfo.NewLabelName = newLabelName;
                labelInfo.Pattern = pattern;
                // A missing or empty attribute gives an empty array. Otherwise the text is split
                // on every comma with empty entries kept, so "a,,b" gives three entries and names
                // stay aligned with values by position.
                labelInfo.NewParameterNames = string.IsNullOrEmpty(newParameterNames) ? new string[] { } : newParameterNames.Split(new string[] { "," }, StringSplitOptions.None);
                labelInfo.NewParameterValues = string.IsNullOrEmpty(newParameterValues) ? new string[] { } : newParameterValues.Split(new string[] { "," }, StringSplitOptions.None);
                // The id is also the prefix of the DataSource and Field ids that several branches
                // generate.
                m_LabelDic.Add( id,labelInfo);
            }
        }

        /// <summary>
        /// 模板类型 0标签模板 1首页模板 2栏目首页 3栏目内容页
        /// </summary>
        public int TemplateType
        {
            get { return m_TemplateType; }
            set { m_TemplateType = value; }
        }

        /// <summary>
        /// InfoDataSource compares this with the rule's ModuleType attribute and converts only on
        /// equality.
        /// </summary>
        public int ModuleType
        {
            get { return m_ModuleType; }
            set { m_ModuleType = value; }
        }

        /// <summary>
        /// Key into m_SkinDic when the SkinCSS rule picks a stylesheet.
        /// </summary>
        public int SkinId
        {
            get { return m_SkinId; }
            set { m_SkinId = value; }
        }

        /// <summary>
        /// Zero is treated as a site-level template by Title and skipped by InfoDataSource. A
        /// non-zero value is also the search key for channel model data and the PE_Field query.
        /// </summary>
        public int ChannelId
        {
            get { return m_ChannelId; }
            set { m_ChannelId = value; }
        }

        public string Template
        {
            // Throws NullReferenceException if Template has not been set yet.
            get { return m_TemplateContent.ToString(); }
            set
            {
                // Old labels can be wrapped in HTML comments. Unwrapping both ends here lets every
                // rule match the bare {$...} form. The second Replace affects every "}-->" in the
                // text, not only those closing a label.
                m_TemplateContent = new StringBuilder(value);
                m_TemplateContent.Replace("<!--{$", "{$");
                m_TemplateContent.Replace("}-->", "}");
            }
        }

        public DbConnection ConnSourceTemp
        {
            get { return m_ConnSourceTemp; }
            set { m_ConnSourceTemp = value; }
        }

        /// <summary>
        /// Needs Template and ConnSourceTemp to be set first. The result is the buffer's text after
        /// all rules have run.
        /// </summary>
        public string Convert()
        {
            ConvertMyLabel();  //先转换PE.Lable表里自定义的标签类型
            // Config rules run in the dictionary's enumeration order. Because each rule rewrites
            // the buffer, a rule only finds old tags that earlier rules left untouched.
            foreach (string key in m_LabelDic.Keys)
            {
                ConvertLabelInfo(m_LabelDic[key]);
            }
            return this.Template;
        }

        /// <summary>
        /// 先转换PE.Lable表里自定义的标签类型
        /// </summary>
        private void ConvertMyLabel()
        {
            // The query runs once per instance, and later calls reuse the cached rules.
            if (m_MyLabelList == null)
            {
                m_MyLabelList = new List<LabelConvertInfo>();
                DbCommand cmd = ConnSourceTemp.CreateCommand();
                // Rows come in Priority order and then LabelID order, and the rules are applied in
                // that same order.
                cmd.CommandText = "select LabelName from PE_Label where LabelType=0 or LabelType=1 or LabelType=3 order by Priority asc,LabelID asc";

                using (NullableDataReader dr = new NullableDataReader(cmd.ExecuteReader()))
                {
                    while (dr.Read())
                    {
                        string labelName = dr.GetString("LabelName");
                        LabelConvertInfo labelInfo = new LabelConvertInfo();
                        // Each row yields two rules: a literal one for the bare form and a regex
                        // one for the form with arguments. Example: name Nav turns {$Nav} into
                        // {PE.Label id="Nav" /} and {$Nav(3,True)} into {PE.Label id="Nav"
                        // input0="3" input1="true" /}.
                        labelInfo.Pattern = "{$" + labelName + "}";
                        labelInfo.NewLabelName = labelName;
                        labelInfo.LabelType = "NoParameters";

                        LabelConvertInfo labelInfo2 = new LabelConvertInfo();
                        // The lazy group stops at the first ")}", so group 1 holds the raw
                        // argument list of that tag.
                        labelInfo2.Pattern = @"\{\$" + labelName + @"\((.*?)\)\}";
                        labelInfo2.NewLabelName = labelName;
                        labelInfo2.LabelType = "AutoParameters";
                        m_MyLabelList.Add(labelInfo);
                        m_MyLabelList.Add(labelInfo2);
                    }
                }
            }
            foreach (LabelConvertInfo labelInfo in m_MyLabelList)
            {
                ConvertLabelInfo(labelInfo);
            }
        }

        /// <summary>
        /// 根据<see cref="LabelConvertInfo.LabelType"/>转换模板标签
        /// </summary>
        /// <param name="labelConvertInfo"></param>
        private void ConvertLabelInfo(LabelConvertInfo labelConvertInfo)
        {
            // A LabelType that matches no case leaves the template unchanged.
            switch (labelConvertInfo.LabelType)
            {
                case "SysConfig":   //0:替换PE统一标签（系统参数）
                    {
                        // Literal, case-sensitive replacement of every occurrence of Pattern.
                        m_TemplateContent.Replace(labelConvertInfo.Pattern, "{PE.SiteConfig." + labelConvertInfo.NewLabelName + " /}");
                        break;
                    }
                case "ToNew":   //1:转换为5.0中存在的替换标签（系统参数）
                    {
                        // Matches are taken from a string copy, so the replacements below do not
                        // disturb the loop. Each Replace changes every occurrence of the matched
                        // text, so a repeated tag is handled on its first match and later
                        // identical matches find nothing.
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(m_TemplateContent.ToString());
                        foreach (Match match in matches)
                        {
                            m_TemplateContent.Replace(match.Groups[0].Value, labelConvertInfo.NewLabelName);
                        }
                        break;
                    }
                case "Title":   //2:特殊处理的替换标签（PE.SiteConfig.sitetitle 和 “PE.Node”以及“PE.SiteConfig.sitename”合并）
                    {

                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(m_TemplateContent.ToString());
                        foreach (Match match in matches)
                        {
                            // Only a site-level home template (channel 0, type 1) or a channel
                            // index or content template (types 2 and 3) is rewritten. Any other
                            // combination leaves the tag in place.
                            if (m_ChannelId == 0)//首页模板
                            {
                                if (m_TemplateType == 1)//首页模板
                                {
                                    m_TemplateContent.Replace(match.Groups[0].Value, "{PE.SiteConfig.sitetitle/}");
                                }
                            }
                            else//栏目模板，区分栏目首页和栏目内容页
                            {
                                if (m_TemplateType == 2 || m_TemplateType == 3)
                                {
                                    m_TemplateContent.Replace(match.Groups[0].Value, "{PE.Label id=\"Node\" nodeid=\"@RequestInt_id\"name=\"nodeName\"alias=\"节点名称\"defaultfield=\"NodeName\" /}-{PE.SiteConfig.sitename /}");
                                }
                                else
                                {
                                    // This only moves on to the next match, which is the same as
                                    // falling through.
                                    continue;
                                }
                            }
                        }
                        break;
                    }
                case "NoParameters":    //3:没有参数的标签
                    {
                        StringBuilder newParameters = new StringBuilder();
                        // Names and values are paired only when both arrays exist and have equal
                        // length; otherwise no attributes are added. Example: names "a,b" and
                        // values "1,2" give {PE.Label id="X"  a="1"  b="2" /}.
                        if (labelConvertInfo.NewParameterNames != null && labelConvertInfo.NewParameterValues != null && labelConvertInfo.NewParameterNames.Length == labelConvertInfo.NewParameterValues.Length)
                        {
                            for (int i = 0; i < labelConvertInfo.NewParameterNames.Length; i++)
                            {

                                newParameters.Append(" " + labelConvertInfo.NewParameterNames[i] + "=\"" + labelConvertInfo.NewParameterValues[i] + "\" ");//多参数使用","隔开
                            }
                        }
                        m_TemplateContent.Replace(labelConvertInfo.Pattern, "{PE.Label id=\"" + labelConvertInfo.NewLabelName + "\" " + newParameters.ToString() + "/}");

                        break;
                    }
                case "Parameters":  //4:带参数(顺序一致)的标签(如果要改变参数顺序，需要重写相关代码)
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(m_TemplateContent.ToString());
                        foreach (Match match in matches)
                        {
                            string replacementPattern = "{PE.Label id=\"" + labelConvertInfo.NewLabelName + "\" ";

                            // Empty entries are dropped, so "5,,x" yields two arguments, and x
                            // pairs with the second new name, not the third.
                            string paras = match.Groups[1].Value;
                            string[] parameters = paras.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                            // Arguments beyond the configured names are discarded, and names
                            // without an argument are not written.
                            for (int i = 0; i < parameters.Length && i < labelConvertInfo.NewParameterNames.Length; i++)
                            {

                                // A Filter whose Value equals the argument exactly supplies the
                                // new value. The label id and parameter name sit inside single
                                // quotes as they are, so they must not contain an apostrophe.
                                XmlNode node = xmlDoc.SelectSingleNode("Config/Label[@id='" + labelConvertInfo.Id + "']/ParameterFiltering/Parameter[@Name='" + labelConvertInfo.NewParameterNames[i] + "']/Filter[@Value=" + XPathLiteral(parameters[i]) + "]");
                                XmlNode channelNode = xmlDoc.SelectSingleNode("Config/Label[@id='" + labelConvertInfo.Id + "']/ParameterFiltering/Parameter[@Name='" + labelConvertInfo.NewParameterNames[i] + "'][@Type='ChannelID']");
                                if (node == null)
                                {
                                    //单纯的栏目内容页转为栏目 的ID也需要做一次转换
                                    if (channelNode == null)
                                    {
                                        replacementPattern += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(ConvertToParm(parameters[i])) + "\" ";
                                    }
                                    else
                                    {
                                        // With no matching Filter, a parameter typed ChannelID is
                                        // shifted by ClassMaxId. Example: ClassMaxId 50 and
                                        // argument 7 give "57", and a non-numeric argument parses
                                        // as 0 and gives "50".
                                        int cid = 0;
                                        int.TryParse(parameters[i], out cid);
                                        if (AppDomain.CurrentDomain.GetData("ClassMaxId") != null)
                                        {
                                            // The slot must hold a boxed int, or this cast throws
                                            // InvalidCastException.
                                            cid += (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
                                        }
                                        replacementPattern += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(cid.ToString()) + "\" ";
                                    }
                                    continue;
                                }
                                // A matched Filter without NewValue produces an empty attribute
                                // value here.
                                replacementPattern += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(GetXmlNodeAttributeValue(node, "NewValue")) + "\" ";
                            }
                            replacementPattern += "/}";
                            m_TemplateContent.Replace(match.Groups[0].Value, replacementPattern);
                        }
                        break;
                    }
                case "AutoParameters":  //5:带参数(顺序自动确定)的标签(参数按顺序input0,input1,input2....)
                    {
                        // Template re-reads the buffer as a string, so this uses the same
                        // copy-then-replace approach as above.
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(Template);
                        foreach (Match match in matches)
                        {
                            string replacementPattern = "{PE.Label id=\"" + labelConvertInfo.NewLabelName + "\" ";
                            string paras = match.Groups[1].Value;
                            string[] parameters = paras.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            // Arguments map by position to input0, input1 and so on, with no
                            // config lookup.
                            for (int i = 0; i < parameters.Length; i++)
                            {
                                replacementPattern += "input" + i + "=\"" + XmlEncode(ConvertToParm(parameters[i])) + "\" ";
                            }
                            replacementPattern += "/}";
                            m_TemplateContent.Replace(match.Groups[0].Value, replacementPattern);
                        }
                        break;
                    }
                case "Field":   //6:字段标签转换
                    {
                        // The rule's Id becomes the field id and NewLabelName becomes the field
                        // name.
                        m_TemplateContent.Replace(labelConvertInfo.Pattern, "{PE.Field id=\"" + labelConvertInfo.Id + "\" fieldName=\"" + labelConvertInfo.NewLabelName + "\" /}");
                        break;
                    }
                case "Complex":    //7::复合标签转换
                    {
                        // The work happens in the rule object itself; this branch makes no direct
                        // change to m_TemplateContent.
                        labelConvertInfo.ConvertLabelDefinition();//重点:重新定义复合标签中的Xml数据块
                        break;
                    }
                case "Template":    //8:模板类型标签
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(Template);
                        int i = 0;
                        foreach (Match match in matches)
                        {
                            i++;
                            // Each match gets its own source id, made from the rule id plus a
                            // counter starting at 1. Example: rule List on its second match gives
                            // List2, which ties the DataSource to its Repeat.
                            string sourceId = labelConvertInfo.Id + i.ToString();
                            string replacement = "{PE.DataSource id=\"" + sourceId + "\" datasource=\"" + labelConvertInfo.NewLabelName + "\" ";
                            string paras = match.Groups[1].Value;
                            string[] parameters = paras.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            for (int j = 0; j < parameters.Length && j < labelConvertInfo.NewParameterNames.Length; j++)
                            {

                                XmlNode node = xmlDoc.SelectSingleNode("Config/Label[@id='" + labelConvertInfo.Id + "']/ParameterFiltering/Parameter[@Name='" + labelConvertInfo.NewParameterNames[j] + "']/Filter[@Value=" + XPathLiteral(parameters[j]) + "]");
                                XmlNode channelNode = xmlDoc.SelectSingleNode("Config/Label[@id='" + labelConvertInfo.Id + "']/ParameterFiltering/Parameter[@Name='" + labelConvertInfo.NewParameterNames[j] + "'][@Type='ChannelID']");
                                if (node == null)
                                {
                                    //单纯的栏目内容页转为栏目 的ID也需要做一次转换
                                    if (channelNode == null)
                                    {
                                        replacement += labelConvertInfo.NewParameterNames[j] + "=\"" + XmlEncode(ConvertToParm(parameters[j])) + "\" ";
                                    }
                                    else
                                    {
                                        int cid = 0;
                                        int.TryParse(parameters[j], out cid);
                                        if (AppDomain.CurrentDomain.GetData("ClassMaxId") != null)
                                        {
                                            cid += (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
                                        }
                                        replacement += labelConvertInfo.NewParameterNames[j] + "=\"" + XmlEncode(cid.ToString()) + "\" ";
                                    }
                                    continue;
                                }
                                // Unlike the Parameters branch, a matched Filter here must carry
                                // NewValue, or reading Value on the missing attribute throws
                                // NullReferenceException.
                                replacement += labelConvertInfo.NewParameterNames[j] + "=\"" + XmlEncode(node.Attributes["NewValue"].Value) + "\" ";
                            }
                            // xslt="true" is always added, and the Repeat that follows always has
                            // loop="10".
                            replacement += " xslt=\"true\" /}";
                            // Group 2 is the inner body of the old block and is kept unchanged
                            // in a Repeat of the DataSource.
                            replacement += "{PE.Repeat id=\"" + sourceId + "\" loop=\"10\"}" + match.Groups[2].Value;
                            replacement += "{/PE.Repeat}";
                            m_TemplateContent.Replace(match.Groups[0].Value, replacement);
                        }
                        break;
                    }
                case "NoFunTemplate":    //9:无参数类型标签
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(Template);
                        int i = 0;
                        foreach (Match match in matches)
                        {
                            i++;
                            string sourceId = labelConvertInfo.Id + i.ToString();
                            // Group 1 is the body kept in a Repeat of the DataSource; ids are
                            // numbered per match as in the Template branch.
                            string replacement = "{PE.DataSource id=\"" + sourceId + "\" datasource=\"" + labelConvertInfo.NewLabelName + "\"  xslt=\"true\" /}";
                            replacement += "{PE.Repeat id=\"" + sourceId + "\" loop=\"10\"}" + match.Groups[1].Value;
                            replacement += "{/PE.Repeat}";
                            m_TemplateContent.Replace(match.Groups[0].Value, replacement);
                        }
                        break;
                    }
                case "AddNew":  //10:增加标签
                    {
                        // Puts a DataSource at the start of the template whether or not any old
                        // tag is present. A second Convert on the same buffer adds another copy.
                        string pattern = "{PE.DataSource id=\"" + labelConvertInfo.Id + "\" datasource=\"" + labelConvertInfo.NewLabelName + "\" ";

                        // NewParameterValues must have at least as many entries as
                        // NewParameterNames, or the indexing below throws.
                        for (int i = 0; i < labelConvertInfo.NewParameterNames.Length; i++)
                        {
                            pattern += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(labelConvertInfo.NewParameterValues[i]) + "\" ";
                        }
                        pattern += "/}";
                        m_TemplateContent.Insert(0, pattern);
                        break;
                    }
                case "FilterToMultiLabel":  //11:有些过来的标签需要转换为多个新标签(只支持一个标签转化为一个标签和一个分页标签)
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(m_TemplateContent.ToString());
                        foreach (Match match in matches)
                        {
                            string paras = match.Groups[1].Value;
                            string[] parameters = paras.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);


                            string replacementPattern = "{PE.Label id=\"" + labelConvertInfo.NewLabelName + "\" ";

                            string[] newNames = labelConvertInfo.NewParameterNames;

                            #region lab1菜单标签的转换处理方法
                            // Only as many arguments as there are configured names are handled.
                            int length = parameters.Length <= newNames.Length ? parameters.Length : newNames.Length;

                            // The label needs a ParameterFiltering element whenever it has
                            // arguments, because node is used below without a null check.
                            XmlNode node = xmlDoc.SelectSingleNode("Config/Label[@id='" + labelConvertInfo.Id + "']/ParameterFiltering");
                            for (int i = 0; i < length; i++)//遍历传进来的参数
                            {

                                if (!string.IsNullOrEmpty(parameters[i]))
                                {
                                    //参数类型（字符串或者ChannelID）
                                    string paraType = ConvertToParm(parameters[i].Trim());

                                    // A configured Parameter selects one of the cases below by its
                                    // Type attribute. With no Parameter, the argument passes
                                    // through.
                                    XmlNode paraNode = node.SelectSingleNode("Parameter[@Name='" + newNames[i] + "']");//相应的新名称的分类参数
                                    if (paraNode != null)
                                    {
                                        string filterType = GetXmlNodeAttributeValue(paraNode, "Type");

                                        //filterType表示的是新的参数类型,可以是ChannelID(栏目ID)，PageStyle（分页样式），NodeID（节点名称），UsePage（是否显示分页）

                                        //paraNode表示的是旧的参数类型节点
                                        XmlNode nowNode = node.SelectSingleNode("Parameter[@Name='" + newNames[i] + "']/Filter[@Value=" + XPathLiteral(paraType) + "]");
                                        switch (filterType)
                                        {
                                            // For ChannelID, only a matching Filter writes the
                                            // attribute; an unmatched argument is dropped from the
                                            // new label.
                                            case "ChannelID":   //栏目ID
                                                if (nowNode != null)
                                                {
                                                    replacementPattern += newNames[i] + "=\"" + XmlEncode(nowNode.Attributes["NewValue"].Value) + "\" ";
                                                }
                                                break;
                                            // PageStyle and NodeID arguments are consumed but
                                            // never written to the new label.
                                            case "PageStyle":   //分页样式
                                                break;
                                            case "NodeID":  //显示节点名称.
                                                break;
                                            case "UsePage":  //是否添加分页标签.目前不支持单个参数控制其他模块标签
                                                if (nowNode == null)//如果没找到对应的参数，则认为是单纯的栏目ID
                                                {
                                                    #region 栏目参数增量处理"
                                                    // Example: ClassMaxId 100 and argument 12 write the
                                                    // parameter as "112".
                                                    int cid = 0;
                                                    int.TryParse(paraType, out cid);
                                                    if (AppDomain.CurrentDomain.GetData("ClassMaxId") != null)
                                                    {
                                                        cid += (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
                                                    }

                                                    replacementPattern += newNames[i] + "=\"" + XmlEncode(cid.ToString()) + "\" ";
                                                    #endregion
                                                }
                                                else
                                                {
                                                    // The argument was normalised to lowercase, so
                                                    // "true" in any case enables paging. The parameter
                                                    // itself is not written. Instead every {$ShowPage}
                                                    // in the template becomes a PE.Page label built
                                                    // from the Filter's PagerLabelName,
                                                    // PageDataSourceId and UnitName, all of which must
                                                    // be present.
                                                    if (nowNode.Attributes["Value"].Value == "true")
                                                    {
                                                        m_TemplateContent.Replace("{$ShowPage}", "{PE.Page id=\"" + nowNode.Attributes["PagerLabelName"].Value + "\" datasource=\"" + nowNode.Attributes["PageDataSourceId"].Value + "\" unitname=\"" + nowNode.Attributes["UnitName"].Value + "\" /}");
                                                    }
                                                }
                                                break;
                                            default:
                                                // Other types map through the Filter's NewValue when
                                                // the argument matches one, and otherwise pass the
                                                // normalised argument through.
                                                if (nowNode == null)
                                                {
                                                    replacementPattern += newNames[i] + "=\"" + XmlEncode(paraType) + "\" ";
                                                }
                                                else
                                                {
                                                    replacementPattern += newNames[i] + "=\"" + XmlEncode(nowNode.Attributes["NewValue"].Value) + "\" ";
                                                }
                                                break;
                                        }

                                    }
                                    else
                                    {
                                        //在Config.xml中,如果不配置ParameterFiltering也默认参数不变的直通过去
                                        replacementPattern += newNames[i] + "=\"" + XmlEncode(paraType) + "\" ";
                                    }


                                }



                            }
                            replacementPattern += "/}";

                            #endregion

                            // Every occurrence of the matched old tag gets the same new label.
                            m_TemplateContent.Replace(match.Groups[0].Value, replacementPattern);


                        }
                        break;
                    }
                case "ChildClassList":  //12:循环子栏目标签，要求栏目参数必须设置为@RequestInt_id，且转换后的标签的后面标签块只能为Repeat，因此原来的标签中不可添加其他标签
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(Template);
                        int i = 0;
                        foreach (Match match in matches)
                        {
                            i++;
                            string sourceId = labelConvertInfo.Id + i.ToString();
                            // parentid is fixed to @RequestInt_id, so the converted list always
                            // follows the id in the request. The old tag's own arguments are never
                            // read.
                            string dataSource = "{PE.DataSource id=\"" + sourceId + "\" datasource=\"" + labelConvertInfo.NewLabelName + "\" parentid=\"@RequestInt_id\" ";
                            string replacement = "{PE.Repeat id=\"" + sourceId + "\" loop=\"10\"}" + match.Groups[1].Value;

                            // Field mappings apply only inside this block's body, and each
                            // FieldName text becomes a PE.Field bound to this block's source id. A
                            // Field with an empty or missing FieldName makes Replace throw
                            // ArgumentException.
                            XmlNodeList itemFieldNodeList = xmlDoc.SelectNodes("Config/Label[@id='" + labelConvertInfo.Id + "']//Field");
                            foreach (XmlNode itemFieldNode in itemFieldNodeList)
                            {
                                replacement = replacement.Replace(GetXmlNodeAttributeValue(itemFieldNode, "FieldName"), "{PE.Field id=\"" + sourceId + "\" fieldname=\"" + GetXmlNodeAttributeValue(itemFieldNode, "NewFieldName") + "\" /}");
                            }
                            dataSource += "  xslt=\"true\" /}";

                            // The output is the DataSource tag, then the Repeat that wraps the
                            // rewritten body.
                            dataSource = dataSource + replacement + "{/PE.Repeat}";
                            m_TemplateContent.Replace(match.Groups[0].Value, dataSource);
                        }
                        break;
                    }
                case "SkinCSS":
                    {
                        // The stylesheet comes from SkinDic by SkinId. When the dictionary is
                        // absent or has no entry for that id, DefaultSkin.css is linked instead.
                        if (m_SkinDic != null)
                        {
                            if (m_SkinDic.ContainsKey(m_SkinId))
                            {
                                m_TemplateContent.Replace(labelConvertInfo.Pattern, "<link href=\"{PE.SiteConfig.ApplicationPath/}Skin/" + m_SkinDic[m_SkinId] + "\" rel=\"stylesheet\" type=\"text/css\" />");
                            }
                            else
                            {
                                m_TemplateContent.Replace(labelConvertInfo.Pattern, "<link href=\"{PE.SiteConfig.ApplicationPath/}Skin/DefaultSkin.css\" rel=\"stylesheet\" type=\"text/css\" />");
                            }
                        }
                        else
                        {
                            m_TemplateContent.Replace(labelConvertInfo.Pattern, "<link href=\"{PE.SiteConfig.ApplicationPath/}Skin/DefaultSkin.css\" rel=\"stylesheet\" type=\"text/css\" />");
                        }
                        
                        break;
                    }
                case "InfoDataSource":
                    {
                        // Runs only for a channel content page (positive ChannelId, TemplateType
                        // 3).
                        if (m_ChannelId > 0 && m_TemplateType == 3)
                        {
                            XmlNode node = xmlDoc.SelectSingleNode("Config/Label[@id='" + labelConvertInfo.Id + "']");
                            // The rule element must have a numeric ModuleType attribute, or this
                            // line throws.
                            int moduleType = System.Convert.ToInt32(node.Attributes["ModuleType"].Value);
                            if (moduleType == this.ModuleType)
                            {
                                // BinarySearch needs the list sorted by ChannelIDComparer. When
                                // the channel is not found, a new ChannelModelRelation for the id
                                // is used, so its label name and HasCustomField are whatever that
                                // constructor sets.
                                int index = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(this.ChannelId), new ChannelIDComparer());
                                ChannelModelRelation channelInfo = null;
                                if (index < 0)
                                {
                                    channelInfo = new ChannelModelRelation(this.ChannelId);
                                }
                                else
                                {
                                    channelInfo = m_ChannelModelRelationList[index];
                                }
                                string DataSourcePattern = "{PE.DataSource id=\"" + labelConvertInfo.Id + "\" datasource=\"" + channelInfo.ItemContentLabelName + "\" ";
                                for (int i = 0; i < labelConvertInfo.NewParameterNames.Length; i++)
                                {
                                    DataSourcePattern += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(labelConvertInfo.NewParameterValues[i]) + "\" ";
                                }
                                DataSourcePattern += " xslt=\"true\" /}";
                                // The DataSource is prepended once. The Field and PatternField
                                // mappings below then apply across the whole template, not just
                                // one block.
                                m_TemplateContent.Insert(0, DataSourcePattern);
                                XmlNodeList itemFieldNodeList = xmlDoc.SelectNodes("Config/Label[@id='" + labelConvertInfo.Id + "']//Field");
                                foreach (XmlNode itemFieldNode in itemFieldNodeList)
                                {
                                    m_TemplateContent.Replace(GetXmlNodeAttributeValue(itemFieldNode, "FieldName"), "{PE.Field id=\"" + labelConvertInfo.Id + "\" fieldname=\"" + GetXmlNodeAttributeValue(itemFieldNode, "NewFieldName") + "\" /}");
                                }
                                XmlNodeList itemPatternFieldNodeList = xmlDoc.SelectNodes("Config/Label[@id='" + labelConvertInfo.Id + "']//PatternField");
                                foreach (XmlNode itemFieldNode in itemPatternFieldNodeList)
                                {
                                    // Each PatternField Pattern is a regex, and {SourceID} in
                                    // NewFieldName is replaced with the rule id before
                                    // substitution.
                                    Regex reg = new Regex(GetXmlNodeAttributeValue(itemFieldNode, "Pattern"));
                                    foreach (Match match in reg.Matches(m_TemplateContent.ToString()))
                                    {
                                        m_TemplateContent.Replace(match.Groups[0].Value, GetXmlNodeAttributeValue(itemFieldNode, "NewFieldName").Replace("{SourceID}", labelConvertInfo.Id));
                                    }
                                }
                                // The page title becomes the item's Title followed by the site
                                // name.
                                m_TemplateContent.Replace("{$PageTitle}", "{PE.Field id=\"" + labelConvertInfo.Id + "\" fieldname=\"Title\" /}-{PE.SiteConfig.sitename /}");
                                if (channelInfo.HasCustomField)
                                {
                                    // Custom fields come from PE_Field in FieldID order, and each
                                    // {$FieldName} in the template becomes a PE.Field with the
                                    // same name.
                                    DbCommand cmd = ConnSourceTemp.CreateCommand();
                                    cmd.CommandText = "SELECT * FROM PE_Field WHERE ChannelID=" + ChannelId + " ORDER BY FieldID ASC";
                                    using (NullableDataReader dr = new NullableDataReader(cmd.ExecuteReader()))
                                    {
                                        while (dr.Read())
                                        {
                                            m_TemplateContent.Replace("{$" + dr.GetString("FieldName") + "}", "{PE.Field id=\"" + labelConvertInfo.Id + "\" fieldname=\"" + dr.GetString("FieldName") + "\" /}");
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// 把true转化为布尔值
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ConvertToParm(string input)
        {
            // The comparison ignores case, so True or FALSE become lowercase. Any other text,
            // including null, is returned unchanged.
            if (string.Compare(input, "true", true) == 0)
                return "true";
            if (string.Compare(input, "false", true) == 0)
                return "false";
            return input;
        }

        /// <summary>
        /// Returns "" for a null node or a missing attribute, so callers cannot tell a missing
        /// attribute from an empty one.
        /// </summary>
        public static string GetXmlNodeAttributeValue(XmlNode xmlNode, string attributeName)
        {
            if (xmlNode != null && xmlNode.Attributes[attributeName] != null)
            {
                return xmlNode.Attributes[attributeName].Value;
            }
            return "";
        }

        /// <summary>
        /// Quotes a template argument as an XPath string literal; one holding both quote marks is
        /// joined with concat().
        /// </summary>
        private static string XPathLiteral(string value)
        {
            // Single quotes are used when the value has no apostrophe; otherwise double quotes are
            // used when it has no double quote.
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            // Each apostrophe becomes its own double-quoted piece between single-quoted parts.
            // Example: a'b"c becomes concat('a', "'", 'b"c').
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        /// <summary>
        /// 清理XML文件中的非法字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string XmlEncode(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                // "&" is escaped first so the entities added after it are not escaped again.
                // Double quotes are removed rather than escaped, so a value cannot end the
                // attribute it sits in. Example: a<b & "c" becomes a&lt;b &amp; c. Null or empty
                // input is returned as is.
                str = str.Replace("&", "&amp;");
                str = str.Replace("<", "&lt;");
                str = str.Replace(">", "&gt;");
                str = str.Replace("'", "&apos;");
                str = str.Replace("\"", "");
            }
            return str;
        }
    }
}
