using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Data.Common;
using System.IO;
using System.Data;

namespace UpgradeDatabase
{
    /// <summary>
    /// Rewrites one old template into the new label syntax. Set ConnSourceTemp, the context
    /// properties and Template, then call Convert and read the result.
    /// </summary>
    public class LabelConverter
    {
        DbConnection m_ConnSourceTemp;
        Dictionary<string, LabelConvertInfo> m_LabelDic;
        List<LabelConvertInfo> m_MyLabelList;
        StringBuilder m_TemplateContent;
        int m_TemplateType;
        int m_ModuleType;

        /// <summary>
        /// Loads the mapping rules from the embedded LabelConvertConfig.xml. Skin and channel data
        /// are read from AppDomain slots, which must be filled beforehand. A missing SkinDic slot
        /// only falls back to the default skin, but a missing channel list fails in InfoDataSource.
        /// </summary>
        public LabelConverter()
        {
            this.m_LabelDic = new Dictionary<string, LabelConvertInfo>();
            xmlDoc = new XmlDocument();
            Stream xmlStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("UpgradeDatabase.UpgradeConfig.LabelConvertConfig.xml");
            xmlDoc.Load(xmlStream);
            XmlNodeList xmlLabelNodeList = xmlDoc.SelectNodes("/Config//Label");

            // The cast returns null when the slot is unset. SkinCSS checks for null, so a missing
            // slot gives DefaultSkin.css.
            this.m_SkinDic = (Dictionary<int, string>)AppDomain.CurrentDomain.GetData("SkinDic");
            this.m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");

            // Every Label element under Config becomes one rule keyed by its id attribute. A
            // duplicate id makes Add throw, so ids in the mapping file must be unique.
            foreach (XmlNode xmlLabelNode in xmlLabelNodeList)
            {
                string labelType = GetXmlNodeAttributeValue(xmlLabelNode, "LabelType");
                string id = GetXmlNodeAttributeValue(xmlLabelNode, "id");
                string newLabelName = GetXmlNodeAttributeValue(xmlLabelNode, "NewLabelName");
                string newParameterNames = GetXmlNodeAttributeValue(xmlLabelNode, "NewParameterNames");
                string newParameterValues = GetXmlNodeAttributeValue(xmlLabelNode, "NewParameterValues");
                string pattern = GetXmlNodeAttributeValue(xmlLabelNode, "Pattern");

                LabelConvertInfo labelConvertInfo = new LabelConvertInfo()
                {
                    Id = id,
                    LabelType = labelType,
                    NewLabelName = newLabelName,
                    Pattern = pattern,
                };

                // An empty attribute gives an empty array, so the parameter loops below skip it
                // without any null check. For example, "a,b" splits to ["a","b"]. Empty entries
                // are kept, so "a,,b" gives three names.
                labelConvertInfo.NewParameterNames = !string.IsNullOrEmpty(newParameterNames) ? newParameterNames.Split(new string[] { "," }, StringSplitOptions.None) : new string[0];
                labelConvertInfo.NewParameterValues = !string.IsNullOrEmpty(newParameterValues) ? newParameterValues.Split(new string[] { "," }, StringSplitOptions.None) : new string[0];
                // Dictionary key order is not guaranteed to follow file order. Rules should not
                // depend on running in the order they appear in the XML.
                this.m_LabelDic.Add(id, labelConvertInfo);
            }
        }


        public int TemplateType
        {
            get { return m_TemplateType; }
            set { m_TemplateType = value; }
        }

        public int ModuleType
        {
            get { return m_ModuleType; }
            set { m_ModuleType = value; }
        }

        int m_SkinId;
        public int SkinId
        {
            get { return m_SkinId; }
            set { m_SkinId = value; }
        }

        int m_ChannelId;
        public int ChannelId
        {
            get { return m_ChannelId; }
            set { m_ChannelId = value; }
        }

        XmlDocument xmlDoc;
        public string Template
        {
            // Throws NullReferenceException if Template has never been set.
            get { return this.m_TemplateContent.ToString(); }
            set
            {
                // The old engine wrapped labels in HTML comments. Removing the wrapper first means
                // every later pattern only has to match the bare {$...} form.
                this.m_TemplateContent = new StringBuilder(value);
                m_TemplateContent.Replace("<!--{$", "{$");
                // This removes every "}-->" in the template, not just the ones closing a label
                // wrapper.
                m_TemplateContent.Replace("}-->", "}");
            }
        }

        public DbConnection ConnSourceTemp
        {
            get { return m_ConnSourceTemp; }
            set { m_ConnSourceTemp = value; }
        }


        Dictionary<int, string> m_SkinDic;
        /// <summary>
        /// Custom labels from the database run before the file rules. Running them first keeps a
        /// generic file pattern from rewriting a custom label with the same name.
        /// </summary>
        public string Convert()
        {
            this.ConvertMyLabel();

            foreach (string key in this.m_LabelDic.Keys)
            {
                this.ConvertLabelInfo(this.m_LabelDic[key]);
            }

            return Template;
        }

        //初始化标签
        void ConvertMyLabel()
        {
            // The database query runs only once per instance, so one converter can be reused for
            // many templates with the same source database.
            if (this.m_MyLabelList == null)
            {
                this.m_MyLabelList = new List<LabelConvertInfo>();
                DbCommand cmd = this.ConnSourceTemp.CreateCommand();
                // Results are ordered by Priority, then LabelID, so higher-priority labels are
                // replaced first. Each label name yields two rules: the plain form and the form
                // with arguments in parentheses.
                cmd.CommandText = "select LabelName from PE_Label where LabelType=0 or LabelType=1 or LabelType=3 order by Priority asc,LabelID asc";

                using (NullableDataReader rs = new NullableDataReader(cmd.ExecuteReader()))
                {
                    while (rs.Read())
                    {
                        string labelName = rs.GetString("LabelName");

                        LabelConvertInfo labelConvertInfo = new LabelConvertInfo();
                        labelConvertInfo.Pattern = "{$" + labelName + "}";
                        labelConvertInfo.NewLabelName = labelName;
                        labelConvertInfo.LabelType = "NoParameters";

                        LabelConvertInfo labelConvertInfo2 = new LabelConvertInfo();
                        // The label name goes into the regex without escaping, so a name with
                        // regex metacharacters changes what this pattern matches. For Label(1,2)
                        // the lazy group captures "1,2".
                        labelConvertInfo2.Pattern = @"\{\$" + labelName + @"\((.*?)\)\}";
                        labelConvertInfo2.NewLabelName = labelName;
                        labelConvertInfo2.LabelType = "AutoParameters";

                        this.m_MyLabelList.Add(labelConvertInfo);
                        this.m_MyLabelList.Add(labelConvertInfo2);
                    }
                }
            }

            foreach (LabelConvertInfo labelConvertInfo in this.m_MyLabelList)
            {
                this.ConvertLabelInfo(labelConvertInfo);
            }
        }

        //转换每个标签信息
        void ConvertLabelInfo(LabelConvertInfo labelConvertInfo)
        {
            switch (labelConvertInfo.LabelType)
            {
                case "SysConfig":
                    {
                        this.m_TemplateContent.Replace(labelConvertInfo.Pattern, "{PE.SiteConfig." + labelConvertInfo.NewLabelName + " /}");
                        break;
                    }
                case "ToNew":
                    {
                        // Every matched text is replaced everywhere with StringBuilder.Replace,
                        // not only at the match position. Identical occurrences are therefore all
                        // rewritten by the first pass, and later passes find nothing left.
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(this.m_TemplateContent.ToString());
                        foreach (Match match in matches)
                        {
                            this.m_TemplateContent.Replace(match.Groups[0].Value, labelConvertInfo.NewLabelName);
                        }
                        break;
                    }
                case "Title":
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(this.m_TemplateContent.ToString());
                        foreach (Match match in matches)
                        {
                            // A title outside a channel is only rewritten for template type 1.
                            // Other types keep the old label as it was.
                            if (this.m_ChannelId == 0)
                            {
                                switch (m_TemplateType)
                                {
                                    case 1:
                                        this.m_TemplateContent.Replace(match.Groups[0].Value, "{PE.SiteConfig.sitetitle/}");
                                        break;
                                }
                            }
                            else
                            {
                                switch (m_TemplateType)
                                {
                                    case 1:
                                        {
                                            this.m_TemplateContent.Replace(match.Groups[0].Value, "{PE.Label id=\"取得节点名称\" nid=\"@RequestInt_id\"/}-{PE.SiteConfig.sitename /}");
                                            break;
                                        }
                                    case 2:
                                        {
                                            this.m_TemplateContent.Replace(match.Groups[0].Value, "{PE.Label id=\"取得节点名称\" nid=\"@RequestInt_id\"/}-{PE.SiteConfig.sitename /}");
                                            break;
                                        }
                                }
                            }
                        }
                        break;
                    }
                case "NoParameters":
                    {
                        StringBuilder paras = new StringBuilder();
                        // The name/value pairs are emitted only when both arrays have the same
                        // length. A mismatched config silently drops all parameters instead of
                        // misaligning them.
                        if (labelConvertInfo.NewParameterNames != null && labelConvertInfo.NewParameterValues != null)
                        {
                            if (labelConvertInfo.NewParameterNames.Length == labelConvertInfo.NewParameterValues.Length)
                            {
                                for (int i = 0; i < labelConvertInfo.NewParameterNames.Length; i++)
                                {
                                    paras.Append(" " + labelConvertInfo.NewParameterNames[i] + "=\"" + labelConvertInfo.NewParameterValues[i] + "\" ");
                                }
                            }
                        }
                        this.m_TemplateContent.Replace(labelConvertInfo.Pattern, "{PE.Label id=\"" + labelConvertInfo.NewLabelName + "\" " + paras.ToString() + "/}");

                        break;
                    }
                case "Parameters":
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(this.m_TemplateContent.ToString());
                        foreach (Match match in matches)
                        {
                            string newTagsAppendString = "{PE.Label id=\"" + labelConvertInfo.NewLabelName + "\" ";
                            {
                                string parasString = match.Groups[1].Value;
                                string[] parameterArr = parasString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                // Extra arguments beyond the configured parameter names are
                                // dropped. Missing ones are simply not emitted. For example, 3
                                // arguments and 2 names give 2 attributes.
                                int count = parameterArr.Length <= labelConvertInfo.NewParameterNames.Length ? parameterArr.Length : labelConvertInfo.NewParameterNames.Length;
                                for (int i = 0; i < count; i++)
                                {
                                    // Argument text is spliced straight into the XPath. A value
                                    // containing an apostrophe makes the expression invalid and
                                    // SelectSingleNode throws.
                                    XmlNode patternNode = xmlDoc.SelectSingleNode(@"Config/Label[@id='" + labelConvertInfo.Id + @"']/ParameterFiltering/Parameter[@Name='" + labelConvertInfo.NewParameterNames[i] + @"']/Filter[@Value='" + parameterArr[i] + @"']");
                                    XmlNode channelIDIdentityNode = xmlDoc.SelectSingleNode(@"Config/Label[@id='" + labelConvertInfo.Id + @"']/ParameterFiltering/Parameter[@Name='" + labelConvertInfo.NewParameterNames[i] + @"'][@Type='ChannelID']");

                                    // Lookup order is: an explicit Filter mapping for this value
                                    // wins, then a ChannelID parameter, then the value is passed
                                    // through.
                                    if (patternNode == null)
                                    {
                                        if (channelIDIdentityNode == null)
                                        {
                                            {
                                                newTagsAppendString += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(ConvertToParm(parameterArr[i])) + "\" ";
                                            }
                                        }
                                        else
                                        {
                                            int channelIDValue = 0;
                                            // A non-numeric channel argument becomes 0 before the
                                            // offset is added.
                                            int.TryParse(parameterArr[i], out channelIDValue);
                                            if (AppDomain.CurrentDomain.GetData("ClassMaxId") != null)
                                            {
                                                // Old channel ids are shifted by ClassMaxId so they
                                                // land after the new system's existing ids. For
                                                // example, 5 with ClassMaxId 100 becomes 105. With
                                                // no ClassMaxId the id is kept as it is.
                                                channelIDValue += ((int)AppDomain.CurrentDomain.GetData("ClassMaxId"));
                                            }
                                            newTagsAppendString += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(channelIDValue.ToString()) + "\" ";
                                        }
                                    }
                                    else
                                    {
                                        newTagsAppendString += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(GetXmlNodeAttributeValue(patternNode, "NewValue")) + "\" ";
                                    }
                                }
                            }

                            newTagsAppendString += "/}";

                            this.m_TemplateContent.Replace(match.Groups[0].Value, newTagsAppendString);
                        }
                        break;
                    }
                case "AutoParameters":
                    {
                        // This matches on a fresh snapshot of the template. Replacements made
                        // earlier in this call are not matched again, because the MatchCollection
                        // was taken before them.
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(Template);
                        foreach (Match match in matches)
                        {
                            string newTagsAppendString = "{PE.Label id=\"" + labelConvertInfo.NewLabelName + "\" ";
                            {
                                string parasString = match.Groups[1].Value;
                                string[] parameterArr = parasString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                // Arguments are numbered by position as input0, input1, and so on.
                                // RemoveEmptyEntries shifts the numbering when an argument is
                                // empty. For example, "a,,b" gives input0=a and input1=b.
                                for (int i = 0; i < parameterArr.Length; i++)
                                {
                                    newTagsAppendString += "input" + i + "=\"" + XmlEncode(ConvertToParm(parameterArr[i])) + "\" ";
                                }
                            }

                            newTagsAppendString += "/}";

                            this.m_TemplateContent.Replace(match.Groups[0].Value, newTagsAppendString);
                        }
                        break;
                    }
                case "Field":
                    {
                        // Field rules with no new name are skipped, which leaves the old label in
                        // the template.
                        if (!string.IsNullOrEmpty(labelConvertInfo.NewLabelName))
                        {
                            this.m_TemplateContent.Replace(labelConvertInfo.Pattern, "{PE.Field id=\"" + labelConvertInfo.Id + "\" fieldName=\"" + labelConvertInfo.NewLabelName + "\" /}");
                        }
                        break;
                    }
                case "Complex":
                    {
                        labelConvertInfo.ConvertLabelDefinition();
                        break;
                    }
                // Each match becomes its own data source with a numbered id, such as Id "news"
                // giving news1, news2, and so on, so repeated blocks do not share ids. Group 2 is
                // the loop body.
                case "Template":
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(Template);
                        int id = 0;
                        foreach (Match match in matches)
                        {
                            id++;
                            string newID = labelConvertInfo.Id + id.ToString();
                            string newTagsAppendString = "{PE.DataSource id=\"" + newID + "\" datasource=\"" + labelConvertInfo.NewLabelName + "\" ";
                            {
                                string parasString = match.Groups[1].Value;
                                string[] parameterArr = parasString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                int count = parameterArr.Length <= labelConvertInfo.NewParameterNames.Length ? parameterArr.Length : labelConvertInfo.NewParameterNames.Length;
                                for (int i = 0; i < count; i++)
                                {
                                    XmlNode patternNode = xmlDoc.SelectSingleNode(@"Config/Label[@id='" + labelConvertInfo.Id + @"']/ParameterFiltering/Parameter[@Name='" + labelConvertInfo.NewParameterNames[i] + @"']/Filter[@Value='" + parameterArr[i] + @"']");
                                    XmlNode channelIDIdentityNode = xmlDoc.SelectSingleNode(@"Config/Label[@id='" + labelConvertInfo.Id + @"']/ParameterFiltering/Parameter[@Name='" + labelConvertInfo.NewParameterNames[i] + @"'][@Type='ChannelID']");

                                    if (patternNode == null)
                                    {
                                        if (channelIDIdentityNode == null)
                                        {
                                            newTagsAppendString += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(ConvertToParm(parameterArr[i])) + "\" ";
                                        }
                                        else
                                        {
                                            int channelIDValue = 0;
                                            int.TryParse(parameterArr[i], out channelIDValue);
                                            if (AppDomain.CurrentDomain.GetData("ClassMaxId") != null)
                                            {
                                                channelIDValue += ((int)AppDomain.CurrentDomain.GetData("ClassMaxId"));
                                            }
                                            newTagsAppendString += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(channelIDValue.ToString()) + "\" ";
                                        }

                                    }
                                    else
                                    {
                                        // Unlike the Parameters branch, this reads NewValue
                                        // directly, so a Filter without a NewValue attribute
                                        // throws here.
                                        newTagsAppendString += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(patternNode.Attributes["NewValue"].Value) + "\" ";
                                    }
                                }
                            }

                            // The loop count is fixed at 10 whatever the old block specified.
                            string loopString = "{PE.Repeat id=\"" + newID + "\" loop=\"10\"}" + match.Groups[2].Value;
                            XmlNodeList fieldNodeList = xmlDoc.SelectNodes(@"Config/Label[@id='" + labelConvertInfo.Id + @"']//Field");
                            foreach (XmlNode fieldNode in fieldNodeList)
                            {
                                if (!string.IsNullOrEmpty(GetXmlNodeAttributeValue(fieldNode, "NewFieldName")))
                                {
                                    // Old field names are replaced as plain substrings inside the
                                    // loop body. A field name that is a prefix of another can
                                    // corrupt the longer one unless the config lists the longer
                                    // one first.
                                    loopString = loopString.Replace(GetXmlNodeAttributeValue(fieldNode, "FieldName"), "{PE.Field id=\"" + newID + "\" fieldname=\"" + GetXmlNodeAttributeValue(fieldNode, "NewFieldName") + "\" /}");
                                }
                            }

                            newTagsAppendString += " xslt=\"true\" /}" + loopString + "{/PE.Repeat}";

                            this.m_TemplateContent.Replace(match.Groups[0].Value, newTagsAppendString);
                        }
                        break;
                    }
                case "NoFunTemplate":
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(Template);
                        int id = 0;
                        foreach (Match match in matches)
                        {
                            id++;
                            string newID = labelConvertInfo.Id + id.ToString();
                            string newTagsAppendString = "{PE.DataSource id=\"" + newID + "\" datasource=\"" + labelConvertInfo.NewLabelName + "\"  xslt=\"true\" /}";
                            {
                                string loopString = "{PE.Repeat id=\"" + newID + "\" loop=\"10\"}" + match.Groups[1].Value;
                                XmlNodeList fieldNodeList = xmlDoc.SelectNodes(@"Config/Label[@id='" + labelConvertInfo.Id + @"']//Field");
                                foreach (XmlNode fieldNode in fieldNodeList)
                                {
                                    if (!string.IsNullOrEmpty(GetXmlNodeAttributeValue(fieldNode, "NewFieldName")))
                                    {
                                        loopString = loopString.Replace(GetXmlNodeAttributeValue(fieldNode, "FieldName"), "{PE.Field id=\"" + newID + "\" fieldname=\"" + GetXmlNodeAttributeValue(fieldNode, "NewFieldName") + "\" /}");
                                    }
                                }

                                newTagsAppendString += loopString + "{/PE.Repeat}";

                            }

                            this.m_TemplateContent.Replace(match.Groups[0].Value, newTagsAppendString);
                        }
                        break;
                    }
                case "AddNew":
                    {
                        string newTagsAppendString = "{PE.Label id=\"" + labelConvertInfo.Id + "\" datasource=\"" + labelConvertInfo.NewLabelName + "\" ";
                        {
                            for (int i = 0; i < labelConvertInfo.NewParameterNames.Length; i++)
                            {
                                newTagsAppendString += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(labelConvertInfo.NewParameterValues[i]) + "\" ";
                            }
                        }

                        newTagsAppendString += "/}";

                        // The tag is inserted at the start of the template on every call.
                        // Converting the same content twice adds a second copy.
                        this.m_TemplateContent.Insert(0, newTagsAppendString);
                        break;
                    }
                case "FilterToMultiLabel":
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(this.m_TemplateContent.ToString());
                        foreach (Match match in matches)
                        {
                            string parasString = match.Groups[1].Value;
                            string[] parameterArr = parasString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                            string newTagsAppendString = "{PE.Label id=\"" + labelConvertInfo.NewLabelName + "\" ";
                            {
                                string[] newParameterNames = labelConvertInfo.NewParameterNames;
                                int count = parameterArr.Length <= newParameterNames.Length ? parameterArr.Length : newParameterNames.Length;
                                // If the config has no ParameterFiltering element for this label,
                                // this is null and the first non-empty argument throws.
                                XmlNode parameterFilteringNode = xmlDoc.SelectSingleNode(@"Config/Label[@id='" + labelConvertInfo.Id + @"']/ParameterFiltering");
                                for (int i = 0; i < count; i++)
                                {
                                    if (!string.IsNullOrEmpty(parameterArr[i]))
                                    {
                                        string parameterValue = ConvertToParm(parameterArr[i].Trim());
                                        XmlNode parameterNode = parameterFilteringNode.SelectSingleNode("Parameter[@Name='" + newParameterNames[i] + "']");
                                        if (parameterNode != null)
                                        {
                                            string parameterType = GetXmlNodeAttributeValue(parameterNode, "Type");
                                            // The lookup uses the value after trimming and after
                                            // true/false normalisation, so Filter values in the
                                            // config must be written in that form.
                                            XmlNode patternNode = parameterFilteringNode.SelectSingleNode(@"Parameter[@Name='" + newParameterNames[i] + "']/Filter[@Value='" + parameterValue + "']");
                                            switch (parameterType)
                                            {
                                                case "ChannelID":
                                                    {
                                                        if (patternNode != null)
                                                        {
                                                            newTagsAppendString += newParameterNames[i] + "=\"" + XmlEncode(patternNode.Attributes["NewValue"].Value) + "\" ";
                                                        }
                                                        else
                                                        {
                                                            int channelIDValue = 0;
                                                            int.TryParse(parameterValue, out channelIDValue);
                                                            if (AppDomain.CurrentDomain.GetData("ClassMaxId") != null)
                                                            {
                                                                channelIDValue += ((int)AppDomain.CurrentDomain.GetData("ClassMaxId"));
                                                            }
                                                            newTagsAppendString += newParameterNames[i] + "=\"" + XmlEncode(channelIDValue.ToString()) + "\" ";
                                                        }
                                                        break;
                                                    }
                                                // When a filter maps this value, the parameter is
                                                // not emitted. Instead any {$ShowPage} in the
                                                // template becomes a pager tag; only Value "True"
                                                // triggers it and any other mapped value leaves
                                                // {$ShowPage} unchanged.
                                                case "UsePage":
                                                    {
                                                        if (patternNode != null)
                                                        {
                                                            if (patternNode.Attributes["Value"].Value == "True")
                                                            {
                                                                this.m_TemplateContent.Replace("{$ShowPage}", "{PE.Page id=\"" + patternNode.Attributes["PagerLabelName"].Value + "\" datasource=\"" + patternNode.Attributes["PageDataSourceId"].Value + "\" unitname=\"" + patternNode.Attributes["UnitName"].Value + "\" /}");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            newTagsAppendString += newParameterNames[i] + "=\"" + XmlEncode(parameterValue) + "\" ";
                                                        }
                                                        break;
                                                    }
                                                default:
                                                    {
                                                        if (patternNode == null)
                                                        {
                                                            newTagsAppendString += newParameterNames[i] + "=\"" + XmlEncode(parameterValue) + "\" ";
                                                        }
                                                        else
                                                        {
                                                            newTagsAppendString += newParameterNames[i] + "=\"" + XmlEncode(patternNode.Attributes["NewValue"].Value) + "\" ";
                                                        }
                                                        break;
                                                    }
                                            }
                                        }
                                        else
                                        {
                                            newTagsAppendString += newParameterNames[i] + "=\"" + XmlEncode(parameterValue) + "\" ";
                                        }
                                    }
                                }
                            }

                            newTagsAppendString += "/}";

                            this.m_TemplateContent.Replace(match.Groups[0].Value, newTagsAppendString);
                        }

                        break;
                    }
                case "ChildClassList":
                    {
                        MatchCollection matches = labelConvertInfo.MatchRegx.Matches(Template);
                        int id = 0;
                        foreach (Match match in matches)
                        {
                            id++;
                            string newID = labelConvertInfo.Id + id.ToString();

                            // The parent is taken from the request's id at render time, not from a
                            // fixed channel.
                            string newTagsAppendString = "{PE.DataSource id=\"" + newID + "\" datasource=\"" + labelConvertInfo.NewLabelName + "\" parentid=\"@RequestInt_id\" ";

                            string loopString = "{PE.Repeat id=\"" + newID + "\" loop=\"10\"}" + match.Groups[1].Value;
                            XmlNodeList fieldNodeList = xmlDoc.SelectNodes(@"Config/Label[@id='" + labelConvertInfo.Id + @"']//Field");
                            foreach (XmlNode fieldNode in fieldNodeList)
                            {
                                if (!string.IsNullOrEmpty(GetXmlNodeAttributeValue(fieldNode, "NewFieldName")))
                                {
                                    loopString = loopString.Replace(GetXmlNodeAttributeValue(fieldNode, "FieldName"), "{PE.Field id=\"" + newID + "\" fieldname=\"" + GetXmlNodeAttributeValue(fieldNode, "NewFieldName") + "\" /}");
                                }
                            }

                            newTagsAppendString += "  xslt=\"true\" /}" + loopString + "{/PE.Repeat}";
                            this.m_TemplateContent.Replace(match.Groups[0].Value, newTagsAppendString);
                        }
                        break;
                    }
                case "SkinCSS":
                    {
                        if (this.m_SkinDic != null)
                        {
                            if (this.m_SkinDic.ContainsKey(this.m_SkinId))
                            {
                                this.m_TemplateContent.Replace(labelConvertInfo.Pattern, "<link href=\"{PE.SiteConfig.ApplicationPath/}Skin/" + m_SkinDic[this.m_SkinId] + "\" rel=\"stylesheet\" type=\"text/css\" />");
                            }
                            else
                            {
                                this.m_TemplateContent.Replace(labelConvertInfo.Pattern, "<link href=\"{PE.SiteConfig.ApplicationPath/}Skin/DefaultSkin.css\" rel=\"stylesheet\" type=\"text/css\" />");
                            }
                        }
                        else
                        {
                            this.m_TemplateContent.Replace(labelConvertInfo.Pattern, "<link href=\"{PE.SiteConfig.ApplicationPath/}Skin/DefaultSkin.css\" rel=\"stylesheet\" type=\"text/css\" />");
                        }
                        break;
                    }
                case "InfoDataSource":
                    {
                        // Runs only for template type 3 with a channel set, and only when the
                        // rule's ModuleType attribute equals ModuleType. A rule without that
                        // attribute throws on the lookup or the conversion.
                        if (this.m_ChannelId > 0 && this.m_TemplateType == 3)
                        {
                            //ModuleType
                            XmlNode xmlNode = xmlDoc.SelectSingleNode(@"Config/Label[@id='" + labelConvertInfo.Id + @"']");
                            int nodeModuleType = System.Convert.ToInt32(xmlNode.Attributes["ModuleType"].Value);
                            if (nodeModuleType == this.ModuleType)
                            {
                                // BinarySearch assumes the list is sorted by channel id with the
                                // same comparer. A missing channel falls back to a new relation
                                // built from just the id.
                                int index = this.m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(this.ChannelId), new ChannelIDComparer());

                                ChannelModelRelation channelModelRelation = null;
                                if (index < 0)
                                {
                                    channelModelRelation = new ChannelModelRelation(this.ChannelId);
                                }
                                else
                                {
                                    channelModelRelation = this.m_ChannelModelRelationList[index];
                                }

                                string newTagsAppendString = "{PE.DataSource id=\"" + labelConvertInfo.Id + "\" datasource=\"" + channelModelRelation.ItemContentLabelName + "\" ";

                                for (int i = 0; i < labelConvertInfo.NewParameterNames.Length; i++)
                                {
                                    newTagsAppendString += labelConvertInfo.NewParameterNames[i] + "=\"" + XmlEncode(labelConvertInfo.NewParameterValues[i]) + "\" ";
                                }
                                newTagsAppendString += " xslt=\"true\" /}";

                                // Inserted at the start, so field tags later in the template can
                                // refer to this data source id.
                                this.m_TemplateContent.Insert(0, newTagsAppendString);

                                XmlNodeList fieldNodeList = xmlDoc.SelectNodes(@"Config/Label[@id='" + labelConvertInfo.Id + @"']//Field");
                                foreach (XmlNode fieldNode in fieldNodeList)
                                {
                                    if (!string.IsNullOrEmpty(GetXmlNodeAttributeValue(fieldNode, "NewFieldName")))
                                    {
                                        this.m_TemplateContent.Replace(GetXmlNodeAttributeValue(fieldNode, "FieldName"), "{PE.Field id=\"" + labelConvertInfo.Id + "\" fieldname=\"" + GetXmlNodeAttributeValue(fieldNode, "NewFieldName") + "\" /}");
                                    }
                                }

                                XmlNodeList patternFieldNodeList = xmlDoc.SelectNodes(@"Config/Label[@id='" + labelConvertInfo.Id + @"']//PatternField");
                                foreach (XmlNode patternFieldNode in patternFieldNodeList)
                                {
                                    // Each PatternField is a regex from the config, and each of
                                    // its matches is swapped for NewFieldName with {SourceID} set
                                    // to this rule's id.
                                    Regex fieldRegex = new Regex(GetXmlNodeAttributeValue(patternFieldNode, "Pattern"));
                                    MatchCollection fieldCollection = fieldRegex.Matches(this.m_TemplateContent.ToString());
                                    foreach (Match fieldMatch in fieldCollection)
                                    {
                                        this.m_TemplateContent.Replace(fieldMatch.Groups[0].Value, GetXmlNodeAttributeValue(patternFieldNode, "NewFieldName").Replace("{SourceID}", labelConvertInfo.Id));
                                    }
                                }

                                m_TemplateContent.Replace("{$PageTitle}", "{PE.Field id=\"" + labelConvertInfo.Id + "\" fieldname=\"Title\" /}-{PE.SiteConfig.sitename /}");

                                if (channelModelRelation.HasCustomField)
                                {
                                    DbCommand cmd = this.ConnSourceTemp.CreateCommand();
                                    // The channel id is an int, so joining it into the SQL cannot
                                    // change the query's structure. Custom fields are replaced
                                    // only when the relation marks the channel as having them.
                                    cmd.CommandText = "SELECT * FROM PE_Field WHERE ChannelID=" + this.ChannelId + " ORDER BY FieldID ASC";
                                    using (NullableDataReader rs = new NullableDataReader(cmd.ExecuteReader()))
                                    {
                                        while (rs.Read())
                                        {
                                            this.m_TemplateContent.Replace("{$" + rs.GetString("FieldName") + "}", "{PE.Field id=\"" + labelConvertInfo.Id + "\" fieldname=\"" + rs.GetString("FieldName") + "\" /}");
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
        /// Normalises boolean text in any letter case to lowercase. For example, "TRUE" becomes
        /// "true". Anything else, including null, is returned unchanged.
        /// </summary>
        public static string ConvertToParm(string input)
        {
            if (string.Compare(input, "true", true) == 0)
            {
                return "true";
            }
            else if (string.Compare(input, "false", true) == 0)
            {
                return "false";
            }
            else
            {
                return input;
            }
        }

        /// <summary>
        /// Returns "" for a missing node or attribute, so callers can use IsNullOrEmpty instead of
        /// null checks.
        /// </summary>
        public static string GetXmlNodeAttributeValue(XmlNode xmlNode, string attributeName)
        {
            if (xmlNode != null && xmlNode.Attributes[attributeName] != null)
            {
                return xmlNode.Attributes[attributeName].Value;
            }
            else
            {
                return "";
            }
        }

        List<ChannelModelRelation> m_ChannelModelRelationList;
        /// <summary>
        /// Escapes values for attribute output. "&amp;" is escaped first so the other entities are
        /// not double-escaped. Double quotes are removed, not escaped, so a value like a"b becomes
        /// ab.
        /// </summary>
        public static string XmlEncode(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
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
