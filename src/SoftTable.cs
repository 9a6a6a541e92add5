/*
 * Migrates software items from the old PE_Soft table into the new content schema. For each source
 * row it writes one PE_CommonModel row, one row in the channel's model table and one
 * PE_ContentCharge row, and it updates PE_Keywords. Upgrade first reads the highest existing
 * GeneralId and the ordered download-server list from the target, and takes the channel-to-model
 * relation list from AppDomain data, before handing over to the base class. InsertRecord then
 * reads the source channel and its custom fields, takes the next GeneralId from the shared
 * counter, and builds each statement as a concatenated SQL string. The Convert helpers turn old
 * picture, download, star and server formats into literals ready for inlining.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using DradeZo.Common;
using DradeZo.Enumerations;
using DradeZo.Model.CommonModel;

namespace UpgradeDatabase
{
    /// <summary>
    /// Holds per-run state shared between Upgrade and InsertRecord: the GeneralId counter, the
    /// server list string and the relation list. InsertRecord relies on Upgrade having filled all
    /// three.
    /// </summary>
    public class SoftTable : AbstractTable
    {
        /// <summary>
        /// Maps old Status codes to new ones: keys 3, 2 and 1 become 99, 4 and 2, while 0, -1 and
        /// -2 keep their value. Any other source status makes the lookup in InsertRecord throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<int, int> m_StatusDic;
        private List<ChannelModelRelation> m_ChannelModelRelationList;
        /// <summary>
        /// Built in Upgrade as one '$$$Name|ID' segment per server in OrderID order, e.g. servers A
        /// (1) and B (2) give '$$$A|1$$$B|2'. It is copied whole into arrServerName for server-list
        /// downloads.
        /// </summary>
        private string m_ArrDownServer = "";
        /// <summary>
        /// Last GeneralId handed out. Each migrated item takes the next value and uses it as the
        /// key in every table it writes to.
        /// </summary>
        private int m_MaxGeneralId;

        public SoftTable()
        {
            m_StatusDic = new Dictionary<int, int>();
            m_StatusDic.Add(3, 99);
            m_StatusDic.Add(2, 4);
            m_StatusDic.Add(1, 2);
            m_StatusDic.Add(0, 0);
            m_StatusDic.Add(-1, -1);
            m_StatusDic.Add(-2, -2);
        }

        public override string NewTableName
        {
            get { return "PE_Soft"; }
        }

        protected override string CountCommandText
        {
            get { return "select count(*) from PE_Soft"; }
        }

        protected override string SelectCommandText
        {
            get { return "select * from PE_Soft order by SoftID asc"; }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级软件内容....\r\n");
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            // Starting from the target's current maximum keeps new GeneralIds above rows already
            // in PE_CommonModel. If the query throws, numbering starts from 0, so the first item
            // gets 1.
            cmdTarget.CommandText = "SELECT max(GeneralId) FROM PE_CommonModel";
            try
            {
                ConnTarget.Open();
                m_MaxGeneralId = CLng(cmdTarget.ExecuteScalar());
            }
            catch
            {
                m_MaxGeneralId = 0;
            }
            finally
            {
                ConnTarget.Close();
            }

            //填充下载服务器字符串
            cmdTarget.CommandText = "SELECT * FROM PE_DownServer ORDER BY OrderID ASC";
            // Errors while reading the servers are swallowed, leaving the list with whatever was
            // read so far, possibly nothing.
            try
            {
                ConnTarget.Open();
                using (NullableDataReader rdr = new NullableDataReader(cmdTarget.ExecuteReader()))
                {
                    while (rdr.Read())
                    {
                        m_ArrDownServer += "$$$" + rdr.GetString("ServerName") + "|" + rdr.GetInt32("ServerID");
                    }
                }
            }
            catch
            {
            }
            finally
            {
                ConnTarget.Close();
            }

            // The relation list comes from AppDomain data under this key. InsertRecord searches it
            // with BinarySearch, which only finds entries when the list is sorted in the order
            // ChannelIDComparer defines.
            m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");

            // The state filled above must be ready before this call, since the overridden
            // InsertRecord reads it.
            return base.Upgrade();
        }

        /// <summary>
        /// A row whose channel is not found in PE_Channel writes nothing and takes no GeneralId.
        /// </summary>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            DbCommand cmdSource = ConnSourceTemp.CreateCommand();
            cmdSource.CommandText = "SELECT * FROM PE_Channel WHERE ChannelID=" + rdrSource.GetInt32("ChannelID");
            int index = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(rdrSource.GetInt32("ChannelID")), new ChannelIDComparer());
            ChannelModelRelation relation = null;
            // A channel missing from the relation list gets a relation built from its ID alone,
            // and its TableName and ModelId are whatever that constructor sets.
            if (index < 0)
            {
                relation = new ChannelModelRelation(rdrSource.GetInt32("ChannelID"));
            }
            else
            {
                relation = m_ChannelModelRelationList[index];
            }
            string tableName = relation.TableName;
            string channelDir = "";
            string uploadDir = "";
            bool isChannelExist = false;
            using (NullableDataReader rdrChannel = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                if (rdrChannel.Read())
                {
                    isChannelExist = true;
                    channelDir = rdrChannel.GetString("ChannelDir");
                    uploadDir = rdrChannel.GetString("UploadDir");
                }
            }
            if (isChannelExist)
            {
                // Custom fields of the channel, in FieldID order. The same list later drives both
                // the extra column names and their values in the detail INSERT, so both loops must
                // walk it in the same order.
                List<FieldInfo> fList = new List<FieldInfo>();
                cmdSource.CommandText = "SELECT * FROM PE_Field WHERE ChannelID=" + rdrSource.GetInt32("ChannelID") + " ORDER BY FieldID ASC";
                using (NullableDataReader rdrField = new NullableDataReader(cmdSource.ExecuteReader()))
                {
                    while (rdrField.Read())
                    {
                        FieldInfo fieldInfo = new FieldInfo();
                        // Id and FieldName both take the source field name. Id later serves both
                        // as the target column name and as the source column that is read.
                        fieldInfo.Id = rdrField.GetString("FieldName");
                        fieldInfo.FieldName = rdrField.GetString("FieldName");
                        fieldInfo.FieldAlias = rdrField.GetString("Title");
                        fieldInfo.Tips = rdrField.GetString("Tips");
                        fieldInfo.DefaultValue = rdrField.GetString("DefaultValue");
                        fieldInfo.EnableNull = rdrField.GetBoolean("EnableNull");
                        ConvertFieldType(fieldInfo, rdrField);
                        fieldInfo.FieldLevel = FieldLevel.System;
                        // OrderId counts from 1 in read order, e.g. the third field gets 3.
                        fieldInfo.OrderId = fList.Count + 1;
                        fList.Add(fieldInfo);
                    }
                }

                // Incremented only once the channel is confirmed, so skipped rows leave no gap in
                // the numbering.
                m_MaxGeneralId += 1;

                //插入内容管理表的一条信息
                int softClassId = rdrSource.GetInt32("ClassID");
                // Class -1 means the item had no class. It moves to a transition node numbered
                // ChannelID plus the ClassMaxId held in AppDomain data, e.g. channel 2 with
                // ClassMaxId 500 gives node 502.
                if (softClassId == -1)
                {
                    //发布到非栏目过渡栏目
                    softClassId = rdrSource.GetInt32("ChannelID") + (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
                }
                int status = 0;
                // Deleted takes precedence over Status: a deleted item gets -4 whatever its status
                // was.
                if (rdrSource.GetBoolean("Deleted"))
                {
                    status = -4;
                }
                else
                {
                    status = m_StatusDic[rdrSource.GetInt32("Status")];
                }
                // Values from the GetInsert and Convert helpers are placed bare, while tableName
                // and the spell code get their quotes here. UpdateTime fills UpdateTime, InputTime
                // and PassedTime, and the literal zeros fill LinkType and the elite, priority,
                // comment and signin columns.
                cmdTarget.CommandText = "INSERT INTO PE_CommonModel (GeneralId, NodeId, ModelId, ItemId, TableName, Title, Inputer, Hits, DayHits, WeekHits, MonthHits, LinkType, UpdateTime, CreateTime, TemplateFile, Status, EliteLevel, Priority, CommentAudited, CommentUnAudited,SigninType,InputTime,PassedTime,Editor,LastHitTime,DefaultPicUrl,UploadFiles,PinyinTitle) VALUES ("
                                        + m_MaxGeneralId + ","
                                        + softClassId + ","
                                        + relation.ModelId + ","
                                        + rdrSource.GetInt32("SoftID") + ",'"
                                        + tableName + "',"
                                        + rdrSource.GetInsertString("SoftName") + ","
                                        + rdrSource.GetInsertString("Inputer") + ","
                                        + rdrSource.GetInt32("Hits") + ","
                                        + rdrSource.GetInt32("DayHits") + ","
                                        + rdrSource.GetInt32("WeekHits") + ","
                                        + rdrSource.GetInt32("MonthHits") + ",0,"
                                        + rdrSource.GetInsertDateTime("UpdateTime") + ",'','',"
                                        + status + ",0,0,0,0,0,"
                                        + rdrSource.GetInsertDateTime("UpdateTime") + ","
                                        + rdrSource.GetInsertDateTime("UpdateTime") + ","
                                        + rdrSource.GetInsertString("Editor") + ","
                                        + rdrSource.GetInsertDateTime("LastHitTime") + ","
                                        + ConvertSoftPicUrl(channelDir, uploadDir, rdrSource) + ",'','"
                                        + MakeSpellCode(rdrSource.GetString("SoftName")) + "')";
                cmdTarget.ExecuteNonQuery();

                //插入信息内容表的一条信息
                StringBuilder builder = new StringBuilder();
                // The column list ends with the custom field names, so their values must be
                // appended after ConvertStars in the same order.
                builder.Append("INSERT INTO " + tableName + " (ID, SoftVersion, Author, CopyFrom, DemoUrl, Keyword, OperatingSystem, SoftType, SoftLanguage, CopyrightType, SoftSize, RegUrl, SoftIntro, DownloadUrl, DecompressPassword,arrServerName, Stars");
                foreach (FieldInfo fieldInfo in fList)
                {
                    builder.Append("," + fieldInfo.Id);
                }
                builder.Append(") VALUES (" + m_MaxGeneralId + ", "
                                + rdrSource.GetInsertString("SoftVersion") + ","
                                + rdrSource.GetInsertString("Author") + ","
                                + rdrSource.GetInsertString("CopyFrom") + ","
                                + rdrSource.GetInsertString("DemoUrl") + ","
                                + rdrSource.GetInsertString("Keyword") + ", "
                                + rdrSource.GetInsertString("OperatingSystem") + ","
                                + rdrSource.GetInsertString("SoftType") + ","
                                + rdrSource.GetInsertString("SoftLanguage") + ","
                                + rdrSource.GetInsertString("CopyrightType") + ", "
                                + rdrSource.GetInt32("SoftSize") + ", "
                                + rdrSource.GetInsertString("RegUrl") + ", "
                                + rdrSource.GetUnHtmlDecodeInsertString("SoftIntro") + ","
                                + ConvertDownloadUrl(channelDir, uploadDir, rdrSource) + ", "
                                + rdrSource.GetInsertString("DecompressPassword") + ", "
                                + ConvertArrServerName(rdrSource) + ","
                                + ConvertStars(rdrSource));
                foreach (FieldInfo fieldInfo in fList)
                {
                    // Date fields go through GetInsertDateTime. Every other type, including
                    // pictures and files, goes through GetInsertString.
                    if (fieldInfo.FieldType == DradeZo.Enumerations.FieldType.DateTimeType)
                    {
                        builder.Append("," + rdrSource.GetInsertDateTime(fieldInfo.Id));
                    }
                    else
                    {
                        builder.Append("," + rdrSource.GetInsertString(fieldInfo.Id));
                    }
                }
                builder.Append(")");
                cmdTarget.CommandText = builder.ToString();
                cmdTarget.ExecuteNonQuery();

                //插入信息的收费选项
                cmdTarget.CommandText = "INSERT INTO PE_ContentCharge (GeneralID,ChargeType,InfoPoint,PitchTime,ReadTimes,DividePercent) VALUES(" + m_MaxGeneralId + "," + rdrSource.GetInt32("ChargeType") + "," + rdrSource.GetInt32("InfoPoint") + "," + rdrSource.GetInt32("PitchTime") + "," + rdrSource.GetInt32("ReadTimes") + "," + rdrSource.GetInt32("DividePercent") + ")";
                cmdTarget.ExecuteNonQuery();

                // Keywords are stored pipe-separated, and each one creates or updates a
                // PE_Keywords row listing the GeneralIds that use it. For 'a|b', where 'a' already
                // lists '5,7' and the new id is 9, 'a' becomes '5,7,9' with QuoteTimes raised by
                // one, and 'b' is inserted with '9' and QuoteTimes 1.
                string keyword = rdrSource.GetString("Keyword");
                if (!string.IsNullOrEmpty(keyword))
                {
                    string[] keywords = keyword.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in keywords)
                    {
                        // Quotes are doubled so the keyword can sit inside the single-quoted
                        // literals of the statements below.
                        string keywordText = item.Replace("'", "''");
                        cmdTarget.CommandText = "SELECT COUNT(*) FROM PE_Keywords WHERE KeywordText='" + keywordText + "'";
                        // The cast assumes COUNT(*) comes back as an Int32.
                        int count = (int)cmdTarget.ExecuteScalar();
                        if (count > 0)
                        {
                            cmdTarget.CommandText = "SELECT arrGeneralID FROM PE_Keywords WHERE KeywordText='" + keywordText + "'";
                            StringBuilder arrGeneralID = new StringBuilder("");
                            using (NullableDataReader rdr = new NullableDataReader(cmdTarget.ExecuteReader()))
                            {
                                if (rdr.Read())
                                {
                                    string generalIDList = rdr.GetString("arrGeneralID");
                                    // An empty stored list starts with just the new id, so no
                                    // leading comma appears.
                                    if (string.IsNullOrEmpty(generalIDList))
                                    {
                                        arrGeneralID.Append(m_MaxGeneralId);
                                    }
                                    else
                                    {
                                        arrGeneralID.Append(generalIDList + "," + m_MaxGeneralId);
                                    }
                                }
                            }

                            cmdTarget.CommandText = "UPDATE PE_Keywords SET arrGeneralID='" + arrGeneralID + "',QuoteTimes=QuoteTimes+1 WHERE KeywordText='" + keywordText + "'";
                            cmdTarget.ExecuteNonQuery();
                        }
                        else
                        {
                            // New keywords get a placeholder last-use date of 1900-01-01 and a
                            // QuoteTimes of 1.
                            cmdTarget.CommandText = "INSERT INTO PE_Keywords(KeywordText, KeywordType, Priority, Hits, LastUseTime, arrGeneralID, QuoteTimes)" + "VALUES('" + keywordText + "',1,0,0,'1900-01-01','" + m_MaxGeneralId + "',1)";
                            cmdTarget.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the pinyin title with ChineseSpell and the options shown, then doubles quotes
        /// because the caller wraps the result in single quotes itself. A null or empty result
        /// skips the replace.
        /// </summary>
        private string MakeSpellCode(string input)
        {
            input = ChineseSpell.MakeSpellCode(input, SpellOptions.TranslateUnknowWordToInterrogation | SpellOptions.EnableUnicodeLetter);
            if (!string.IsNullOrEmpty(input))
            {
                input = input.Replace("'", "''");
            }
            return input;
        }

        /// <summary>
        /// Turns the numeric rating into a quoted run of star characters, e.g. 3 gives '★★★'. Zero
        /// or a negative value gives ''.
        /// </summary>
        protected string ConvertStars(NullableDataReader rdrSource)
        {
            int stars = rdrSource.GetInt32("Stars");
            string Result = "'";
            for (int i = 1; i <= stars; i++)
            {
                Result += "★";
            }
            Result = Result + "'";
            return Result;
        }

        /// <summary>
        /// Only downloads in the '@@@' server-list form receive the full server list built in
        /// Upgrade, with its quotes doubled. Every other URL, or an empty one, gets an empty
        /// literal.
        /// </summary>
        protected string ConvertArrServerName(NullableDataReader rdrSource)
        {
            string downloadUrl = rdrSource.GetString("DownloadUrl");
            if (string.IsNullOrEmpty(downloadUrl))
            {
                return "''";
            }
            else
            {
                if (downloadUrl.StartsWith("@@@"))
                {
                    return "'" + m_ArrDownServer.Replace("'", "''") + "'";
                }
                else
                {
                    return "''";
                }
            }
        }

        /// <summary>
        /// 把3.1中的软件图片地址格式转化为4.0支持的格式
        /// </summary>
        protected string ConvertSoftPicUrl(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            string SoftPicUrl = "";
            SoftPicUrl = rdrSource.GetString("SoftPicUrl");
            if (!string.IsNullOrEmpty(SoftPicUrl))
            {
                SoftPicUrl = SoftPicUrl.Replace("'", "''");
                // The check runs after quote doubling and ignores case. A path under
                // /channelDir/uploadDir/ loses its leading slash and the two folders are joined
                // with an underscore, e.g. with Soft and UploadFiles, '/Soft/UploadFiles/a.jpg'
                // becomes 'Soft_UploadFiles/a.jpg'.
                if (SoftPicUrl.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
                {
                    return "'" + channelDir + "_" + uploadDir + "/" + SoftPicUrl.Substring(("/" + channelDir + "/" + uploadDir + "/").Length) + "'";
                }
                else if (SoftPicUrl.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || SoftPicUrl.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) || SoftPicUrl.StartsWith("/"))
                {
                    // Absolute URLs and other rooted paths pass unchanged.
                    return "'" + SoftPicUrl + "'";
                }
                else
                {
                    // A bare relative name is placed under the joined folder, e.g. 'b.jpg' becomes
                    // 'Soft_UploadFiles/b.jpg'.
                    return "'" + channelDir + "_" + uploadDir + "/" + SoftPicUrl + "'";
                }
            }
            // A missing picture gives an empty SQL literal.
            return "''";
        }

        /// <summary>
        /// 把3.1中的软件下载地址格式转化为4.0支持的格式
        /// </summary>
        protected string ConvertDownloadUrl(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            // Edits go into the result copy while the original string is inspected. The return
            // value is always a single-quoted literal with quotes doubled, and '' for an empty
            // URL.
            string DownloadUrl = rdrSource.GetString("DownloadUrl");
            string[] DownloadUrlArray;
            string[] CurrDownloadUrl;
            StringBuilder result = new StringBuilder(DownloadUrl);
            if (!string.IsNullOrEmpty(DownloadUrl))
            {
                if (DownloadUrl.StartsWith("@@@"))
                {
                    // The server-list form: the path after the "@@@" marker is rewritten, and the
                    // marker stays in front, e.g. "@@@a.zip" becomes "@@@S_U/a.zip".
                    string serverPath = DownloadUrl.Substring(3);
                    // Example: '@@@/Soft/UploadFiles/a.zip' becomes '@@@Soft_UploadFiles/a.zip'.
                    // The rooted prefix after the marker is removed and the joined folder is
                    // inserted at index 3.
                    if (serverPath.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
                    {
                        result.Remove(3, ("/" + channelDir + "/" + uploadDir + "/").Length).Insert(3, channelDir + "_" + uploadDir + "/");
                    }
                    else if (!serverPath.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) && !serverPath.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) && !serverPath.StartsWith("/"))
                    {
                        // Absolute and rooted paths are left as they are; only bare names get the
                        // folder inserted.
                        result.Insert(3, channelDir + "_" + uploadDir + "/");
                    }
                }
                else
                {
                    // The list form holds '$$$'-separated 'name|url' entries, e.g.
                    // '$$$Mirror|/Soft/UploadFiles/a.zip' becomes
                    // '$$$Mirror|Soft_UploadFiles/a.zip'. Entries without both parts are left
                    // untouched.
                    DownloadUrlArray = DownloadUrl.Split(new string[] { "$$$" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in DownloadUrlArray)
                    {
                        CurrDownloadUrl = item.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        if (CurrDownloadUrl.Length >= 2)
                        {
                            string Url = CurrDownloadUrl[1];
                            if (Url.StartsWith("/" + channelDir + "/" + uploadDir + "/", System.StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Replace acts on the whole builder, so every occurrence of the
                                // same URL text is rewritten, not only the one in this entry.
                                result.Replace(Url, channelDir + "_" + uploadDir + "/" + Url.Substring(("/" + channelDir + "/" + uploadDir + "/").Length));
                            }
                            else if (!Url.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) && !Url.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) && !Url.StartsWith("/"))
                            {
                                result.Replace(Url, channelDir + "_" + uploadDir + "/" + Url);
                            }
                        }
                    }
                }
            }
            return "'" + result.ToString().Replace("'", "''") + "'";
        }

        /// <summary>
        /// Maps old numeric field types 1 to 6 onto the new enumeration; any other code falls back
        /// to TextType.
        /// </summary>
        protected void ConvertFieldType(FieldInfo fieldInfo, NullableDataReader dr)
        {
            int fT = dr.GetInt32("FieldType");
            DradeZo.Enumerations.FieldType fieldType;
            switch (fT)
            {
                case 1:
                    fieldType = DradeZo.Enumerations.FieldType.TextType;
                    break;
                case 2:
                    fieldType = DradeZo.Enumerations.FieldType.MultipleTextType;
                    break;
                case 3:
                    fieldType = DradeZo.Enumerations.FieldType.ListBoxType;
                    break;
                case 4:
                    fieldType = DradeZo.Enumerations.FieldType.PictureType;
                    break;
                case 5:
                    fieldType = DradeZo.Enumerations.FieldType.FileType;
                    break;
                case 6:
                    fieldType = DradeZo.Enumerations.FieldType.DateTimeType;
                    break;
                default:
                    fieldType = DradeZo.Enumerations.FieldType.TextType;
                    break;
            }
            fieldInfo.FieldType = fieldType;
        }
    }
}
