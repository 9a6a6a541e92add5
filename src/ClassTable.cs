/*
 * Converts each row of the old PE_Class table, joined to its channel's directory, into a PE_Nodes
 * row, building node identifiers, parent links, paths, depths and per-channel order numbers that
 * place every class under its channel node. Upgrade writes a timestamped start line, loads the
 * class maximum ID and the channel-to-root map from AppDomain data, then hands off to the
 * SimpleTable base run. InitRelation lists one Relation per new column: copied from a source
 * column, computed by a Convert method that reads the current row, or set to a fixed value. The
 * converters share the maximum ID, the root map and an order counter that relies on the query's
 * row order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace UpgradeDatabase
{
    public class ClassTable : SimpleTable
    {
        public override string NewTableName
        {
            get
            {
                return "PE_Nodes";
            }
        }

        protected override string CountCommandText
        {
            get
            {
                return "select count(*) from PE_Class";
            }
        }

        protected override string SelectCommandText
        {
            get
            {
                // The LEFT JOIN brings in ChannelDir, which the identifier and ParentDir
                // converters prepend, and keeps classes that have no matching channel row. Sorting
                // by ChannelID first is what lets ConvertOrderIDField restart its count for each
                // channel.
                return "select PE_Class.*,PE_Channel.ChannelDir from PE_Class LEFT JOIN PE_Channel ON PE_Class.ChannelID = PE_Channel.ChannelID order by PE_Class.ChannelID ASC,RootID,PE_Class.OrderID ASC";
            }
        }

        protected override bool IsClearTable
        {
            get
            {
                return false;
            }
        }
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级栏目....\r\n");
            // Both values are loaded before base.Upgrade because the converters use them on every
            // row; they must already be stored in the AppDomain, and a missing ClassMaxId makes
            // the int cast throw.
            InitClassMaxId();
            m_ChannelRootDic = (Dictionary<int, int>)AppDomain.CurrentDomain.GetData("ChannelRootIdDic");
            return base.Upgrade();
        }

        protected void InitClassMaxId()
        {
            m_ClassMaxId = (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
        }

        protected override string OldTableName
        {
            get
            {
                return "PE_Class";
            }
        }

        protected override string OldPrimaryKey
        {
            get
            {
                return "ClassID";
            }
        }
        protected override void InitRelation()
        {
            // Each Relation names the PE_Nodes column first; a second string, where given, names
            // the PE_Class source column. Converters taking an int get that source value, while
            // converters taking the reader compute from the whole row.
            Relation.Add(new Relation("NodeID", "ClassID" , FieldType.Int32));
            Relation.Add(new Relation("NodeIdentifier", FieldType.String, ConvertNodeIdentifierField));
            Relation.Add(new Relation("NodeType", "ClassType" , FieldType.Int32, ConvertNodeTypeField));
            Relation.Add(new Relation("ParentID", FieldType.Int32, ConvertParentIDField));
            Relation.Add(new Relation("ParentPath", FieldType.String, ConvertParentPathField));
            Relation.Add(new Relation("Depth", "Depth", FieldType.Int32, ConvertDepthField));
            Relation.Add(new Relation("RootID", FieldType.Int32, ConvertRootIDField)); 
            // Child, arrChildID, PrevID and NextID are given only a type, with no source name or
            // converter.
            Relation.Add(new Relation("Child", FieldType.Int32)); 
            Relation.Add(new Relation("arrChildID", FieldType.String));
            Relation.Add(new Relation("PrevID", FieldType.Int32)); 
            Relation.Add(new Relation("NextID", FieldType.Int32)); 
            Relation.Add(new Relation("OrderID", FieldType.Int32 , ConvertOrderIDField));
            Relation.Add(new Relation("NodeDir", "ClassDir", FieldType.String)); 
            Relation.Add(new Relation("ParentDir", FieldType.String, ConvertParentDirField));
            Relation.Add(new Relation("NodeName", "ClassName", FieldType.String)); 
            Relation.Add(new Relation("Tips", FieldType.String));
            Relation.Add(new Relation("Description", "ReadMe", FieldType.String));
            Relation.Add(new Relation("NodePicUrl", "ClassPicUrl", FieldType.String));
            Relation.Add(new Relation("Meta_Keywords", FieldType.UnHtmlDecodeString , ConvertMetaKeywords));
            Relation.Add(new Relation("Meta_Description", FieldType.UnHtmlDecodeString, ConvertMetaDescription));
            // From here most Relations pass constants, so every migrated node gets the same menu,
            // purview-inheritance, workflow and hot-hits settings whatever its source row holds.
            Relation.Add(new Relation("ShowOnMenu", true));
            Relation.Add(new Relation("ShowOnPath", true));
            Relation.Add(new Relation("ShowOnMap", true));
            Relation.Add(new Relation("ShowOnList_Index", true));
            Relation.Add(new Relation("ShowOnList_Parent", true));
            Relation.Add(new Relation("PurviewType", "ClassPurview", FieldType.Byte));
            Relation.Add(new Relation("Creater", ""));
            Relation.Add(new Relation("InheritPurviewFromParent", true));
            Relation.Add(new Relation("WorkFlowID", 1));
            Relation.Add(new Relation("HitsOfHot", 1000));
            //修改默认值为当前值
            Relation.Add(new Relation("OpenType", FieldType.Int32));    
            Relation.Add(new Relation("ItemCount", FieldType.Int32));
            Relation.Add(new Relation("ItemChecked", 0));			
            Relation.Add(new Relation("CommentCount", 0));		
            Relation.Add(new Relation("Custom_Content", FieldType.UnHtmlDecodeString));	

            // Static page generation is off, and the template, rule, relation and link fields
            // start empty for every node.
            Relation.Add(new Relation("IsCreateListPage", false));
            Relation.Add(new Relation("IsCreateContentPage", false));			
            Relation.Add(new Relation("AutoCreateHtmlType", 1));			
            Relation.Add(new Relation("ContentPageHtmlRule", ""));		
            Relation.Add(new Relation("ListPageHtmlRule", ""));			
            Relation.Add(new Relation("ItemAspxFileName", ""));			
            Relation.Add(new Relation("RelateNode", ""));				
            Relation.Add(new Relation("RelateSpecial", ""));			
            Relation.Add(new Relation("DefaultTemplateFile", ""));		
            Relation.Add(new Relation("ContainChildTemplateFile", ""));		
            Relation.Add(new Relation("ItemOpenType", 1));			
            Relation.Add(new Relation("ItemListOrderType", 1));			
            Relation.Add(new Relation("UpLoadDirRule", ""));			
            Relation.Add(new Relation("LinkUrl", ""));				
            Relation.Add(new Relation("ListPagePostFix", ""));			
            Relation.Add(new Relation("ListPageSavePathType", 1));
            Relation.Add(new Relation("Settings", FieldType.String, this.ConvertSettingsField));
        }
        /// <summary>
        /// 节点标识，形如：siteOne.sports.javascriptClass
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        protected string ConvertNodeIdentifierField(NullableDataReader rdrSource)
        {
            string parentDir = rdrSource.GetString("ParentDir");
            // For ChannelDir "Article", ParentDir "/news/" and ClassDir "sports" the path is
            // "/Article/news/sports", and the result is "Article.news.sports"; ParentDir "news/"
            // gives the same result through the else branch, and an empty ParentDir gives
            // "Article.sports".
            if (!string.IsNullOrEmpty(parentDir)
                && parentDir.StartsWith("/"))
            {
                parentDir = "/" + rdrSource.GetString("ChannelDir") + parentDir;
            }
            else
            {
                //老版本的数据库里有一些数据的ParentDir并没有以"/"开头
                parentDir = "/" + rdrSource.GetString("ChannelDir") + "/" + parentDir;
            }

            string nodeIdentifier = parentDir + rdrSource.GetString("ClassDir");
            //分级目录组成的，以"."分开。
            return nodeIdentifier.Replace("/", ".").TrimStart('.');
        }

        /// <summary>
        /// 根节点ID，Xml文件中
        ///频道对应着业务层的站点，频道ID对应着站点ID，因此根节点ID就是频道对应站点的根节点ID
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        protected string ConvertRootIDField(NullableDataReader rdrSource)
        {
            // The map is the one Upgrade loaded, so this converter needs Upgrade to have run
            // first; a channel missing from the map gives root ID "0".
            int channelId = rdrSource.GetInt32("ChannelID");
            int rootId = 0;
            if (m_ChannelRootDic.ContainsKey(channelId))
                rootId = m_ChannelRootDic[channelId];
           
            return rootId.ToString();
        }

        /// <summary>
        /// 父节点ID
        ///在Xml版本里面，一级栏目的父节点ID为频道ID,在站点栏目版本里
        //一级栏目的父节点ID为0,二级栏目的父节点ID才是频道ID
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        protected string ConvertParentIDField(NullableDataReader rdrSource)
        {
            // Top-level classes are placed under a node whose ID is offset by m_ClassMaxId: with
            // m_ClassMaxId 500 and ChannelID 3, a row with ParentID 0 gets "503", while any other
            // ParentID is kept unchanged.
            int defaultParentId = m_ClassMaxId + rdrSource.GetInt32("ChannelID");

            int parentId = rdrSource.GetInt32("ParentID");

            if (parentId == 0)
            {
                parentId = defaultParentId;
            }

            return parentId.ToString();
        }

        /// <summary>
        /// 栏目深度字段
        ///在Xml版本里的ClassLayer字段，在数据库栏目版本里可以通过new一个新列来保存它
        //记住数据库栏目版本里的Depth从0开始，而在Xml版本里第一层ClassLayer从1开始
        /// </summary>
        /// <param name="fieldValue"></param>
        protected string ConvertDepthField(int fieldValue)
        {
            // Depth 0 becomes "1" and depth 2 becomes "3".
            return (fieldValue+1).ToString();
        }

        /// <summary>
        /// 父节点路径字段，存储从根节点到当前节点的节点路径
        ///在Xml版本里其实是有的，但在数据库栏目版本中并没有使用，在数据库栏
        //目版本中父节点路径是通过节点标识字段 NodeIdentifier获得到的
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        protected string ConvertParentPathField(NullableDataReader rdrSource)
        {
            // This uses the same channel node ID as ConvertParentIDField, so the path and the
            // parent agree.
            int defaultParentId = m_ClassMaxId + rdrSource.GetInt32("ChannelID");

            int parentId = rdrSource.GetInt32("ParentID");

            string ParentPath = rdrSource.GetString("ParentPath");

            // With ParentID 0 and ParentPath "0" the result is "0,503"; with ParentPath "0,12" it
            // is "0,503,12", so the channel node always sits second. ParentPath needs at least one
            // character, or two when ParentID is non-zero, or Insert throws
            // ArgumentOutOfRangeException.
            if (parentId == 0)
                ParentPath = ParentPath.Insert(1, "," + defaultParentId.ToString());
            else
                //Xml里是父类ID1,父类id2,……
                ParentPath = ParentPath.Insert(2, defaultParentId.ToString() + ",");
            return ParentPath;
        }

        /// <summary>
        /// 如果节点类型是上传信息时，则为专题
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        protected string ConvertNodeTypeField(int fieldValue)
        {
            // Source type 2 maps to 4; every other value, including 0 and unknown types, maps to
            // 1.
            return ((fieldValue == 2) ? 4 : 1 ).ToString();
        }

        /// <summary>
        /// These fields hold the counter state for ConvertOrderIDField across the rows of one run;
        /// the channel ID starts at 0.
        /// </summary>
        int m_CurrentChannelId;
        int m_CurrentOrderId;
        protected string ConvertOrderIDField(NullableDataReader rdrSource)
        {            
            int channelId =rdrSource.GetInt32("ChannelID");
            // Rows arrive sorted by ChannelID, so a change of channel restarts the numbering:
            // channel 1 rows get 1, 2, 3 and the first channel 2 row gets 1 again. The source
            // OrderID is not read; the row's position in the sorted query is used instead.
            if (channelId != m_CurrentChannelId)
            {
                m_CurrentChannelId = channelId;
                m_CurrentOrderId = 0;
            }
            m_CurrentOrderId++;
            return m_CurrentOrderId.ToString();
        }

        protected string ConvertParentDirField(NullableDataReader rdrSource)
        {
            string parentDir = rdrSource.GetString("ParentDir");
            // As in ConvertNodeIdentifierField, a ParentDir without its leading slash gets one.
            if (string.IsNullOrEmpty(parentDir) || !parentDir.StartsWith("/"))
            {
                parentDir = "/" + parentDir;
            }
            // With ChannelDir "Article", a ParentDir of "news/" becomes "/Article/news/", and an
            // empty ParentDir becomes "/Article/".
            parentDir = "/" + rdrSource.GetString("ChannelDir") + parentDir;
            return parentDir;
        }

        /// <summary>
        /// 栏目属性
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        protected string ConvertSettingsField(NullableDataReader rdrSource)
        {
            // The source row is not read: every node gets the serialized form of a freshly
            // constructed NodeSettingInfo.
            NodeSettingInfo nodeSettingInfo = new NodeSettingInfo();
            Serialize<NodeSettingInfo> classSerialize = new Serialize<NodeSettingInfo>();
            return classSerialize.SerializeField(nodeSettingInfo);
        }
        protected string ConvertMetaKeywords(NullableDataReader rdrSource)
        {
            // The pattern accepts name before content or content before name, with optional
            // quotes, and the capture stops at the first quote or '>'. So `<meta name="keywords"
            // content="a,b">` yields "a,b", and when no tag matches, the group value is an empty
            // string.
            return m_KeyWordRegex.Match(rdrSource.GetUnHtmlDecodeString("Meta_Keywords")).Groups["KeyWords"].Value;
        }
        protected string ConvertMetaDescription(NullableDataReader rdrSource)
        {
            // This works like ConvertMetaKeywords but uses the description tag; an unmatched input
            // also yields "".
            return m_DescriptionRegex.Match(rdrSource.GetUnHtmlDecodeString("Meta_Description")).Groups["description"].Value;
        }
        /// <summary>
        /// 匹配标签中的关键字。
        /// </summary>
        private static readonly Regex m_KeyWordRegex
            = new Regex(@"<meta\s*name\s*=\s*['""]?keywords['""]?\s*content\s*=\s*['""]?(?<KeyWords>[^'"">]*)['""]?[^>]*>|<meta\s*content\s*=\s*['""]?(?<KeyWords>[^'"">]*)['""]?\s*name\s*=\s*['""]?keywords['""]?\s*[^>]*>", RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);

        /// <summary>
        /// description标签匹配正则，主要匹配description标签的内容。
        /// </summary>
        private static readonly Regex m_DescriptionRegex
            = new Regex(@"<meta\s*name\s*=\s*['""]?description['""]?\s*content\s*=\s*['""]?(?<description>[^'"">]*)['""]?[^>]*>|<meta\s*content\s*=\s*['""]?(?<description>[^'"">]*)['""]?\s*name\s*=\s*['""]?description['""]?\s*[^>]*>", RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);

        /// <summary>
        /// Maps channel ID to root node ID; Upgrade fills it from AppDomain data, and
        /// ConvertRootIDField reads it.
        /// </summary>
        private Dictionary<int, int> m_ChannelRootDic;
        /// <summary>
        /// The value is -1 only until InitClassMaxId overwrites it at the start of Upgrade.
        /// </summary>
        private int m_ClassMaxId = -1;
    }
}
