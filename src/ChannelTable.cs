/*
 * Copies each row of the old PE_Channel table into PE_Nodes as a top-level node. Each node's ID is
 * placed after the largest ClassID in PE_Class, so channel IDs and class IDs cannot collide.
 * Upgrade first runs several read-only passes over the source database. Those passes fill
 * dictionaries keyed by ChannelID: child counts, child-ID lists, and previous/next neighbours. The
 * per-row converter methods registered in InitRelation then look these values up during
 * base.Upgrade. Afterwards the class-ID offset and the root-ID map are stored as AppDomain data,
 * where other code in the process can read them with GetData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.IO;

namespace UpgradeDatabase
{
    /// <summary>
    /// Relies on the SimpleTable base for connections, row copying and the Relation list; this
    /// class supplies the table names, the column mapping and the channel-specific precomputation.
    /// </summary>
    public class ChannelTable : SimpleTable
    {
        /// <summary>
        /// ChannelIDs in ascending order; it drives the per-channel queries in
        /// InitChannelChildInfo.
        /// </summary>
        List<int> m_ChannelIdList;
        /// <summary>
        /// Maps a ChannelID to a comma-separated list: the channel's own shifted node ID, then the
        /// ClassIDs that belong to it.
        /// </summary>
        Dictionary<int, string> m_ChannelArrChild;
        /// <summary>
        /// Maps a ChannelID to its number of PE_Class rows.
        /// </summary>
        Dictionary<int, int> m_ChannelChild;
        /// <summary>
        /// Maps a ChannelID to the shifted node ID of the previous channel in OrderId order, or 0
        /// for the first.
        /// </summary>
        Dictionary<int, int> m_ChannelPrevId;
        /// <summary>
        /// Maps a ChannelID to the shifted node ID of the next channel in OrderId order, or 0 for
        /// the last.
        /// </summary>
        Dictionary<int, int> m_ChannelNextId;
        /// <summary>
        /// Maps a ChannelID to its assigned RootID. It is filled row by row in ConvertRootIDField
        /// and is recreated at each Upgrade call.
        /// </summary>
        Dictionary<int, int> m_ChannelRootIdDic;
        /// <summary>
        /// Offset added to every ChannelID to form a node ID. It stays -1 until InitClassMaxId has
        /// run.
        /// </summary>
        int m_ClassMaxId = -1;
        /// <summary>
        /// Finds a meta keywords tag with the name and content attributes in either order; the two
        /// alternatives share one named group. ExplicitCapture keeps only the named groups, so
        /// Groups["KeyWords"] is the single capture of interest.
        /// </summary>
        static readonly System.Text.RegularExpressions.Regex m_KeyWordRegex = new System.Text.RegularExpressions.Regex("<meta\\s*name\\s*=\\s*['\"]?keywords['\"]?\\s*content\\s*=\\s*['\"]?(?<KeyWords>[^'\">]*)['\"]?[^>]*>|<meta\\s*content\\s*=\\s*['\"]?(?<KeyWords>[^'\">]*)['\"]?\\s*name\\s*=\\s*['\"]?keywords['\"]?\\s*[^>]*>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
        /// <summary>
        /// Same shape as the keywords pattern, but for the description meta tag.
        /// </summary>
        static readonly System.Text.RegularExpressions.Regex m_DescriptionRegex = new System.Text.RegularExpressions.Regex("<meta\\s*name\\s*=\\s*['\"]?description['\"]?\\s*content\\s*=\\s*['\"]?(?<description>[^'\">]*)['\"]?[^>]*>|<meta\\s*content\\s*=\\s*['\"]?(?<description>[^'\">]*)['\"]?\\s*name\\s*=\\s*['\"]?description['\"]?\\s*[^>]*>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
        #region SimpleTable members

        public override string NewTableName
        {
            get
            {
                return "PE_Nodes";
            }
        }

        protected override string OldTableName
        {
            get
            {
                return "PE_Channel";
            }
        }

        protected override string OldPrimaryKey
        {
            get
            {
                return "OrderID";
            }
        }

        protected override void ClearTable()
        {
            //清除NodeId非-2的节点
            ConnTarget.Open();
            DbCommand command = ConnTarget.CreateCommand();
            // Keeps the node whose NodeId is -2 and deletes every other row, so rerunning the
            // upgrade does not duplicate nodes.
            command.CommandText = "delete from " + NewTableName + " where NodeId<>-2";
            command.ExecuteNonQuery();
            ConnTarget.Close();
        }

        protected override void InitRelation()
        {
            
            // Each entry names a target column and then gives a source column, a literal default,
            // a field type alone, or a converter method. The converters below read the shared
            // dictionaries, so they need Upgrade's preparation steps to have run.
            this.Relation.Add(new Relation("NodeID", FieldType.Int32, ConvertNodeIdField));
            this.Relation.Add(new Relation("NodeIdentifier", "ChannelDir", FieldType.String));
            this.Relation.Add(new Relation("NodeType", "ChannelType", FieldType.Int32, ConvertNodeTypeField));
            this.Relation.Add(new Relation("ParentID", 0));
            this.Relation.Add(new Relation("ParentPath", "0"));
            this.Relation.Add(new Relation("Depth", 0));
            // RootID comes from a converter that records every value it hands out. Because of
            // this, each channel must pass through it exactly once per run.
            this.Relation.Add(new Relation("RootID", FieldType.Int32, ConvertRootIDField));
            this.Relation.Add(new Relation("Child", FieldType.Int32, ConvertChildField));
            this.Relation.Add(new Relation("arrChildID", FieldType.String, ConvertArrChildField));
            this.Relation.Add(new Relation("PrevID", FieldType.Int32, ConvertPrevIDField));
            this.Relation.Add(new Relation("NextID", FieldType.Int32, ConvertNextIDField));
            this.Relation.Add(new Relation("OrderID", 0));
            this.Relation.Add(new Relation("NodeDir", "ChannelDir", FieldType.String));
            this.Relation.Add(new Relation("ParentDir", "/"));
            this.Relation.Add(new Relation("NodeName", "ChannelName", FieldType.String));
            this.Relation.Add(new Relation("Tips", "ChannelName", FieldType.String));
            this.Relation.Add(new Relation("Description", "ReadMe", FieldType.String));
            this.Relation.Add(new Relation("NodePicUrl", "ChannelPicUrl", FieldType.String));  
            this.Relation.Add(new Relation("Meta_Keywords", FieldType.String, ConvertMetaKeywords));
            this.Relation.Add(new Relation("Meta_Description", FieldType.String, ConvertMetaDescription));
            this.Relation.Add(new Relation("ShowOnMenu", FieldType.Boolean, ConvertShowOnMenu));
            this.Relation.Add(new Relation("ShowOnPath", FieldType.Boolean, ConvertShowOnPath));
            this.Relation.Add(new Relation("ShowOnMap", true));
            this.Relation.Add(new Relation("ShowOnList_Index", true));
            this.Relation.Add(new Relation("ShowOnList_Parent", true));
            this.Relation.Add(new Relation("PurviewType", "ChannelPurview", FieldType.Int32));
            this.Relation.Add(new Relation("Creater", ""));            
            this.Relation.Add(new Relation("InheritPurviewFromParent", true));
            this.Relation.Add(new Relation("WorkFlowID", 1));
            this.Relation.Add(new Relation("HitsOfHot", 1000));
            this.Relation.Add(new Relation("OpenType", FieldType.Int32));            
            this.Relation.Add(new Relation("ItemCount", FieldType.Int32));            
            this.Relation.Add(new Relation("ItemChecked", FieldType.Int32));            
            this.Relation.Add(new Relation("CommentCount", FieldType.Int32));            
            this.Relation.Add(new Relation("Custom_Content", FieldType.UnHtmlDecodeString));            
            this.Relation.Add(new Relation("IsCreateListPage", FieldType.Boolean, ConvertIsCreateListPage));            
            this.Relation.Add(new Relation("IsCreateContentPage", FieldType.Boolean, ConvertIsCreateContentPage));            
            this.Relation.Add(new Relation("AutoCreateHtmlType", "AutoCreateType", FieldType.Int32));            
            this.Relation.Add(new Relation("ContentPageHtmlRule", ""));            
            this.Relation.Add(new Relation("ListPageHtmlRule", ""));            
            this.Relation.Add(new Relation("ItemAspxFileName", ""));            
            this.Relation.Add(new Relation("RelateNode",""));            
            this.Relation.Add(new Relation("RelateSpecial",""));            
            this.Relation.Add(new Relation("DefaultTemplateFile", ""));            
            this.Relation.Add(new Relation("ContainChildTemplateFile", ""));            
            this.Relation.Add(new Relation("ItemOpenType", 1));            
            this.Relation.Add(new Relation("ItemListOrderType", 1));            
            this.Relation.Add(new Relation("UpLoadDirRule", ""));            
            this.Relation.Add(new Relation("LinkUrl", FieldType.String));            
            this.Relation.Add(new Relation("ListPagePostFix", ""));            
            this.Relation.Add(new Relation("ListPageSavePathType", 1));            
            this.Relation.Add(new Relation("Settings",FieldType.String,ConvertSettingsField));            
        }
        #region 转换函数
        /// <summary>
        /// Channel type 2 becomes node type 4, and every other type becomes 1. For example, 2 gives
        /// "4" and 0 or 1 give "1".
        /// </summary>
        protected string ConvertNodeTypeField(int fieldValue)
        {
            return (fieldValue == 2 ? 4 : 1).ToString();
        }
        /// <summary>
        /// A disabled channel is never shown on the path, whatever ShowNameOnPath says.
        /// </summary>
        protected string ConvertShowOnPath(NullableDataReader rdrSource)
        {
            if ((!rdrSource.GetBoolean("Disabled")) && rdrSource.GetBoolean("ShowNameOnPath"))
                return "true";
            return "false";
        }
        /// <summary>
        /// UseCreateHTML 0 and 3 both turn off content pages. For example, 3 gives a list page (see
        /// ConvertIsCreateListPage) but no content page.
        /// </summary>
        protected string ConvertIsCreateContentPage(NullableDataReader rdrSource)
        {
            if ((rdrSource.GetInt32("UseCreateHTML") != 0) && (rdrSource.GetInt32("UseCreateHTML") != 3))
                return "true";
            return "false";
        }
        protected string ConvertIsCreateListPage(NullableDataReader rdrSource)
        {
            if (rdrSource.GetInt32("UseCreateHTML") != 0)
                return "true";
            return "false";
        }
        /// <summary>
        /// Type 2 channels are always shown on the menu, even when disabled or when ShowName is
        /// false.
        /// </summary>
        protected string ConvertShowOnMenu(NullableDataReader rdrSource)
        {
            if (((!rdrSource.GetBoolean("Disabled")) && rdrSource.GetBoolean("ShowName"))||(rdrSource.GetInt32("ChannelType")==2))
                return "true";
            return "false";
        }
        /// <summary>
        /// Ignores the source row and serializes a freshly constructed NodeSettingInfo, so every
        /// node gets the same default settings.
        /// </summary>
        protected string ConvertSettingsField(NullableDataReader rdrSource)
        {
            NodeSettingInfo setting = new NodeSettingInfo();
            Serialize<NodeSettingInfo> ser = new Serialize<NodeSettingInfo>();
            return ser.SerializeField(setting);
        }
        /// <summary>
        /// Starts from the channel's OrderID and increments until it reaches a value no earlier
        /// channel has been given. Duplicate OrderIDs therefore become distinct roots; for example,
        /// OrderIDs 1, 1, 2 processed in that order yield 1, 2, 3. ContainsValue scans every stored
        /// entry on each step. Add throws if the same ChannelID is converted twice in one run.
        /// </summary>
        protected string ConvertRootIDField(NullableDataReader rdrSource)
        {
            int i = rdrSource.GetInt32("OrderID");
            bool fl = true;
                while (fl)
                {
                    if (m_ChannelRootIdDic.ContainsValue(i))
                    {
                       i = i + 1;
                    }
                    else
                    {
                        fl = false;
                    }
                }
                m_ChannelRootIdDic.Add(rdrSource.GetInt32("ChannelID"), i);
                return i.ToString();
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a ChannelID that was not read
        /// during the preparation pass; the same holds for the next three converters.
        /// </summary>
        protected string ConvertPrevIDField(NullableDataReader rdrSource)
        {
            int channelId = rdrSource.GetInt32("ChannelID");
            return m_ChannelPrevId[channelId].ToString();
        }

        protected string ConvertNextIDField(NullableDataReader rdrSource)
        {
            int channelId = rdrSource.GetInt32("ChannelID");
            return m_ChannelNextId[channelId].ToString();
        }

        protected string ConvertArrChildField(NullableDataReader rdrSource)
        {
            int channelId = rdrSource.GetInt32("ChannelID");
            return m_ChannelArrChild[channelId].ToString();
        }


        protected string ConvertChildField(NullableDataReader rdrSource)
        {
            int channelId = rdrSource.GetInt32("ChannelID");
            return m_ChannelChild[channelId].ToString();
        }

        protected string ConvertNodeIdField(NullableDataReader rdrSource)
        {
            // Joins ChannelDir and UploadDir with an underscore; the result is "_" only when both
            // are empty.
            string sysDir = rdrSource.GetString("ChannelDir")+ "_" + rdrSource.GetString("UploadDir");
            
            #region 新建Website/UploadFiles目录下新的目录
            if (sysDir != "_")
            {
                // The folder is created under the application's base directory.
                // DirectoryInfo.Create does nothing if the folder already exists, so reruns do not
                // fail here.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Website/UploadFiles/" + sysDir);
                DirectoryInfo dir = new DirectoryInfo(path);
                dir.Create();
            }
            #endregion

            int channelId = rdrSource.GetInt32("ChannelID");
            // For example, with a largest ClassID of 120, ChannelID 3 becomes node 123.
            // InitChannelChildInfo and InitChannelPrevIdAndNextIdList use this same sum, so the
            // IDs they store match.
            return (m_ClassMaxId+channelId).ToString();
        }
        protected string ConvertMetaKeywords(NullableDataReader rdrSource)
        {

            // When the stored value has no keywords meta tag, the failed match yields an empty
            // string instead of the raw text.
            return m_KeyWordRegex.Match(rdrSource.GetUnHtmlDecodeString("Meta_Keywords")).Groups["KeyWords"].Value;
        }
        protected string ConvertMetaDescription(NullableDataReader rdrSource)
        {
            // As with keywords, no matching description tag yields an empty string.
            return m_DescriptionRegex.Match(rdrSource.GetUnHtmlDecodeString("Meta_Description")).Groups["description"].Value;
        }
        #endregion
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级频道为一级节点....\r\n");
            // Must run first, because every later step adds m_ClassMaxId to ChannelIDs.
            this.InitClassMaxId();
            InitChannelIdList();
            InitChannelChildInfo();
            InitChannelPrevIdAndNextIdList();
            // Reset before copying, since ConvertRootIDField adds to it during base.Upgrade and
            // would otherwise reject or skip values from an earlier run.
            m_ChannelRootIdDic = new Dictionary<int, int>();
            base.Upgrade();
            // Published only after all rows are converted, so readers see the complete
            // ChannelID-to-RootID map.
            AppDomain.CurrentDomain.SetData("ChannelRootIdDic", m_ChannelRootIdDic);
            // Returns true whatever base.Upgrade returned.
            return true;
        }
        #endregion

        private void InitClassMaxId()
        {
            DbCommand command = ConnSource.CreateCommand();
            command.CommandText = "SELECT max(ClassID) FROM PE_Class";
            ConnSource.Open();
            // Also published to the AppDomain, so code elsewhere in the process can apply the same
            // offset.
            m_ClassMaxId = CLng(command.ExecuteScalar());
            AppDomain.CurrentDomain.SetData("ClassMaxId", m_ClassMaxId);
            ConnSource.Close();
        }

        private void InitChannelIdList()
        {
            m_ChannelIdList = new List<int>();
            ConnSource.Open();
            DbCommand command = ConnSource.CreateCommand();
            command.CommandText = "select ChannelID from PE_Channel order by ChannelID asc";
            using (NullableDataReader rdr = new NullableDataReader(command.ExecuteReader()))
            {
                while (rdr.Read())
                {
                    m_ChannelIdList.Add(rdr.GetInt32("ChannelID"));
                }
            }
            ConnSource.Close();
        }

        private void InitChannelChildInfo()
        {
            ConnSource.Open();
            DbCommand command = ConnSource.CreateCommand();
            m_ChannelChild = new Dictionary<int, int>();
            m_ChannelArrChild = new Dictionary<int, string>();
            // Each channel costs two queries: one count and one ClassID read. The single command
            // object is reused because the reader is disposed before the next iteration changes
            // CommandText.
            foreach (int channelId in m_ChannelIdList)
            {
                int childCount = 0;
                command.CommandText = "SELECT COUNT(*) FROM PE_Class WHERE ChannelID=" + channelId.ToString();
                childCount = (int)command.ExecuteScalar();
                DictionaryAdd(m_ChannelChild, channelId, childCount);
                StringBuilder tempArrChild = new StringBuilder();
                // The list is seeded with the channel's own node ID. The buffer is therefore never
                // empty, so every ClassID gets a preceding comma; for example, offset 120, channel
                // 3, classes 5 and 9 give "123,5,9".
                tempArrChild.Append(channelId+m_ClassMaxId);
                command.CommandText = "SELECT ClassID FROM PE_Class WHERE ChannelID=" + channelId.ToString();
                using (NullableDataReader rdr = new NullableDataReader(command.ExecuteReader()))
                {
                    while (rdr.Read())
                    {
                        if (tempArrChild.Length > 0)
                        {
                            tempArrChild.Append(",");
                        }
                        tempArrChild.Append(rdr.GetInt32("ClassID"));
                    }
                }
                // A repeated ChannelID keeps its first list, matching DictionaryAdd's behaviour
                // for the count.
                if (!m_ChannelArrChild.ContainsKey(channelId))
                {
                    m_ChannelArrChild.Add(channelId, tempArrChild.ToString());
                }
            }
            ConnSource.Close();

        }

        /// <summary>
        /// Adds only when the key is absent, so the first value stored for a key wins and
        /// duplicates never throw.
        /// </summary>
        private void DictionaryAdd(Dictionary<int, int> dic, int key, int value)
        {
            if (!dic.ContainsKey(key))
            {
                dic.Add(key, value);
            }
        }

        private void InitChannelPrevIdAndNextIdList()
        {
            DbCommand command = ConnSource.CreateCommand();
            m_ChannelPrevId = new Dictionary<int, int>();
            m_ChannelNextId = new Dictionary<int, int>();
            List<int> tempList = new List<int>();
            // The neighbours follow OrderId, not ChannelID. A table with no rows leaves both
            // dictionaries empty.
            command.CommandText = "select ChannelID from PE_Channel order by OrderId asc";
            ConnSource.Open();
            using (NullableDataReader rdr = new NullableDataReader(command.ExecuteReader()))
            {
                while (rdr.Read())
                {
                    tempList.Add(rdr.GetInt32("ChannelID"));
                }
            }
            ConnSource.Close();
            // With order [4, 2, 7] and offset 120, channel 4 gets prev 0 and next 122; channel 2
            // gets prev 124 and next 127; channel 7 gets prev 122 and next 0.
            for (int i = 0; i < tempList.Count; i++)
            {
                if (i == 0)
                {
                    DictionaryAdd(m_ChannelPrevId, tempList[0], 0);
                    DictionaryAdd(m_ChannelNextId, tempList[0], tempList.Count > 1 ? tempList[1] + m_ClassMaxId : 0);
                }
                if (i > 0 && i < tempList.Count - 1)
                {
                    DictionaryAdd(m_ChannelPrevId, tempList[i], tempList[i - 1] + m_ClassMaxId);
                    DictionaryAdd(m_ChannelNextId, tempList[i], tempList[i + 1] + m_ClassMaxId);
                }
                // With a single channel, both this branch and the i == 0 branch run. Both store 0
                // for prev and next, so DictionaryAdd's skip of the second write changes nothing.
                if (i == tempList.Count - 1)
                {
                    DictionaryAdd(m_ChannelPrevId, tempList[i], i > 0 ? tempList[i - 1] + m_ClassMaxId : 0);
                    DictionaryAdd(m_ChannelNextId, tempList[i], 0);
                }
            }
        }
    }
}
