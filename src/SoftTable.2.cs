using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace UpgradeDatabase
{
    /// <summary>
    /// 表的辅助信息：软件表,FenleVik1.3
    /// </summary>
    public class SoftTable : AbstractTable
    {
        /// <summary>
        /// Maps an old Status value to the new status code; a source status that is not one of
        /// these six keys throws KeyNotFoundException in InsertRecord.
        /// </summary>
        private Dictionary<int, int> m_StatusDic;
        /// <summary>
        /// Last GeneralId handed out; each migrated row takes the next value, so it must be seeded
        /// from the current maximum before any rows are inserted.
        /// </summary>
        private int m_MaxGeneralId;
        /// <summary>
        /// Accumulates every download server as "$$$Name|Id", in OrderID order, so the string
        /// starts with "$$$". Example: servers A(1), B(2) give "$$$A|1$$$B|2".
        /// </summary>
        private string m_ArrDownServer = "";


        /// <summary>
        /// Deleted rows never use this table; they get status -4 instead.
        /// </summary>
        public SoftTable()
        {
            m_StatusDic = new Dictionary<int, int>();
            m_StatusDic.Add(3, 99); //发布
            m_StatusDic.Add(2, 4);  //已审核
            m_StatusDic.Add(1, 2);  //草稿（未审核未发布)
            m_StatusDic.Add(0, 0);  //退稿
            m_StatusDic.Add(-1, -1);//终审未通过
            m_StatusDic.Add(-2, -2);//初审未通过
        }

        public override string NewTableName
        {
            get { return "PE_Soft"; }
        }

        protected override string CountCommandText
        {
            get
            {
                return "select count(*) from PE_Soft";
            }
        }

        protected override string SelectCommandText
        {
            get
            {
                return "select * from PE_Soft order by SoftID asc";
            }
        }

        private List<ChannelModelRelation> m_ChannelModelRelationList;


        /// <summary>
        /// Seeds the GeneralId counter and the server list, then runs the base per-row copy. Both
        /// reads come from the target database, so they must happen before base.Upgrade() starts
        /// inserting.
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级软件内容....\r\n");
            DbCommand sourceCmd = ConnTarget.CreateCommand();
            sourceCmd.CommandText = "SELECT max(GeneralId) FROM PE_CommonModel";
            try
            {
                ConnTarget.Open();
                // If the read fails (for example an empty or missing table) the counter starts at
                // 0, so the first migrated row gets GeneralId 1.
                m_MaxGeneralId = CLng(sourceCmd.ExecuteScalar());
            }
            catch
            {
                m_MaxGeneralId = 0;
            }
            finally
            {
                ConnTarget.Close();
            }

            // The same command is reused, so CommandText is replaced and the connection is
            // reopened for this second read.
            sourceCmd.CommandText = "SELECT * FROM PE_DownServer ORDER BY OrderID ASC";
            try
            {
                ConnTarget.Open();
                using (NullableDataReader rdrSource = new NullableDataReader(sourceCmd.ExecuteReader()))
                {
                    while (rdrSource.Read())
                    {
                        // Appends to the field rather than resetting it, so calling Upgrade twice
                        // on one instance would double the server list.
                        m_ArrDownServer += "$$$" + rdrSource.GetString("ServerName") + "|" + rdrSource.GetInt32("ServerID");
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

            // The list comes from shared AppDomain data set by an earlier step. BinarySearch below
            // needs it sorted by ChannelID with the same comparer, and it is null if that step
            // never ran.
            m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");
            return base.Upgrade();            
        }

        

        /// <summary>
        /// Writes one software row as a PE_CommonModel row, a row in the channel's model table, and
        /// keyword links. A row whose channel no longer exists is skipped entirely and uses no
        /// GeneralId.
        /// </summary>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
                        
            //1.先增加公共模型
            DbCommand readChannelCmd = ConnSourceTemp.CreateCommand();
            readChannelCmd.CommandText = "SELECT * FROM PE_Channel WHERE ChannelID=" + rdrSource.GetInt32("ChannelID");
            int index = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(rdrSource.GetInt32("ChannelID")), new ChannelIDComparer());
            ChannelModelRelation channelModelRelation = null;
            // A channel not found in the relation list gets a fresh relation that is not added
            // back to the list, so it is searched for again on each row.
            if (index < 0)
            {//这是一个新发现的栏目 Id
                channelModelRelation = new ChannelModelRelation(rdrSource.GetInt32("ChannelID"));
            }
            else
            {
                channelModelRelation = m_ChannelModelRelationList[index];
            }
            string tableName = channelModelRelation.TableName;
            string channelDir = "";
            string uploadDir = "";
            bool existsChannel = false;
            using (NullableDataReader rdrChannel = new NullableDataReader(readChannelCmd.ExecuteReader()))
            {
                if (rdrChannel.Read())
                {
                    existsChannel = true;
                    channelDir = rdrChannel.GetString("ChannelDir");
                    uploadDir = rdrChannel.GetString("UploadDir");
                }
            }
            if (existsChannel)
            {
                //首先读取栏目的自定义字段
                List<DradeZo.Model.CommonModel.FieldInfo> filedList = new List<DradeZo.Model.CommonModel.FieldInfo>();

                readChannelCmd.CommandText = "SELECT * FROM PE_Field WHERE ChannelID=" + rdrSource.GetInt32("ChannelID") + " ORDER BY FieldID ASC";
                using (NullableDataReader rdrField = new NullableDataReader(readChannelCmd.ExecuteReader()))
                {
                    while (rdrField.Read())
                    {
                        DradeZo.Model.CommonModel.FieldInfo fieldInfo = new DradeZo.Model.CommonModel.FieldInfo();
                        fieldInfo.Id = rdrField.GetString("FieldName");
                        fieldInfo.FieldName = rdrField.GetString("FieldName");
                        fieldInfo.FieldAlias = rdrField.GetString("Title");
                        fieldInfo.Tips = rdrField.GetString("Tips");
                        fieldInfo.DefaultValue = rdrField.GetString("DefaultValue");
                        fieldInfo.EnableNull = rdrField.GetBoolean("EnableNull");
                        ConvertFieldType(fieldInfo, rdrField);
                        fieldInfo.FieldLevel = 1;
                        // The field object is never added to filedList, so the list stays empty
                        // and the custom-field loops below add no columns.
                        fieldInfo.OrderId = filedList.Count + 1;
                        
                    }
                }

                // Incremented only once the channel is known to exist, so GeneralIds stay
                // consecutive across the rows that are actually inserted.
                m_MaxGeneralId++;

                int classId = rdrSource.GetInt32("ClassID");
                // ClassID -1 is remapped past the highest old class id, by channel. Example:
                // ChannelID 3 with ClassMaxId 120 gives NodeId 123. This relies on "ClassMaxId"
                // already being stored in the AppDomain data.
                if (classId == -1)
                {
                    classId = rdrSource.GetInt32("ChannelID") + (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
                }

                int statusValue = 0;
                if (rdrSource.GetBoolean("Deleted"))
                {
                    statusValue = -4;
                }
                else
                {
                    statusValue = m_StatusDic[rdrSource.GetInt32("Status")];   
                }
                
                // UpdateTime is reused for UpdateTime, InputTime and PassedTime, and CreateTime is
                // left empty.
                cmdTarget.CommandText = "INSERT INTO PE_CommonModel (GeneralId, NodeId, ModelId, ItemId, TableName, Title, Inputer, Hits, DayHits, WeekHits, MonthHits, LinkType, UpdateTime, CreateTime, TemplateFile, Status, EliteLevel, Priority, CommentAudited, CommentUnAudited,SigninType,InputTime,PassedTime,Editor,LastHitTime,DefaultPicUrl,UploadFiles,PinyinTitle) VALUES ("
                    + m_MaxGeneralId + "," + classId + "," + channelModelRelation.ModelId + "," + rdrSource.GetInt32("SoftID") + ",'" + tableName + "'," + rdrSource.GetInsertString("SoftName") + "," + rdrSource.GetInsertString("Inputer") + "," + rdrSource.GetInt32("Hits") + "," + rdrSource.GetInt32("DayHits") + "," + rdrSource.GetInt32("WeekHits") + "," + rdrSource.GetInt32("MonthHits") + ",0,"
                    + rdrSource.GetInsertDateTime("UpdateTime") + ",'',''," + statusValue + ",0,0,0,0,0," + rdrSource.GetInsertDateTime("UpdateTime") + "," + rdrSource.GetInsertDateTime("UpdateTime") + "," + rdrSource.GetInsertString("Editor") + "," + rdrSource.GetInsertDateTime("LastHitTime") + "," + ConvertSoftPicUrl(channelDir, uploadDir, rdrSource) + ",'','" + MakeSpellCode(rdrSource.GetString("SoftName")) + "')";
                cmdTarget.ExecuteNonQuery();

                StringBuilder psql = new StringBuilder();
                psql.Append("INSERT INTO " + tableName + " (ID, SoftVersion, Author, CopyFrom, DemoUrl, Keyword, OperatingSystem, SoftType, SoftLanguage, CopyrightType, SoftSize, RegUrl, SoftIntro, DownloadUrl, DecompressPassword,arrServerName, Stars");                
                foreach (DradeZo.Model.CommonModel.FieldInfo fieldInfo in filedList)
                {
                    psql.Append("," + fieldInfo.Id);
                }
                // The values are listed in the same order as the column list built above, and each
                // custom column must stay paired with its value in the loop below.
                psql.Append(") VALUES (" + m_MaxGeneralId + ", " + rdrSource.GetInsertString("SoftVersion") + "," + rdrSource.GetInsertString("Author") + "," + rdrSource.GetInsertString("CopyFrom") + "," + rdrSource.GetInsertString("DemoUrl") + "," + rdrSource.GetInsertString("Keyword") + ", " + rdrSource.GetInsertString("OperatingSystem") + "," + rdrSource.GetInsertString("SoftType") + "," + rdrSource.GetInsertString("SoftLanguage") + "," + rdrSource.GetInsertString("CopyrightType") + ", " + rdrSource.GetInt32("SoftSize") + ", " + rdrSource.GetInsertString("RegUrl") + ", " + rdrSource.GetUnHtmlDecodeInsertString("SoftIntro") + "," + ConvertDownloadUrl(channelDir, uploadDir, rdrSource) + ", " + rdrSource.GetInsertString("DecompressPassword") + ", " + ConvertArrServerName(rdrSource) + "," + ConvertStars(rdrSource));
                foreach (DradeZo.Model.CommonModel.FieldInfo fieldInfo in filedList)
                {                                        
                    if (fieldInfo.FieldType == DradeZo.Enumerations.FieldType.DateTimeType)
                    {
                        psql.Append("," + rdrSource.GetInsertDateTime(fieldInfo.Id));
                    }
                    else
                    {
                        psql.Append("," + rdrSource.GetInsertString(fieldInfo.Id));
                    }
                }
                psql.Append(")");
                cmdTarget.CommandText = psql.ToString();
                cmdTarget.ExecuteNonQuery();


               

                //***************更新关键字表数据***********************
                string keyword = rdrSource.GetString("Keyword");
                if (!string.IsNullOrEmpty(keyword))
                {
                    // The keyword string is "|"-separated; empty pieces are dropped, so "a||b|"
                    // gives "a" and "b".
                    string[] arrKeyword = keyword.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string kw in arrKeyword)
                    {
                        // Quotes are doubled because the keyword is inlined into the SQL. The same
                        // escaped text is used both to look the keyword up and to store it.
                        string safeKeyword = kw.Replace("'", "''");
                        cmdTarget.CommandText = "SELECT COUNT(*) FROM PE_Keywords WHERE KeywordText='" + safeKeyword + "'";
                       
                        // The direct int cast relies on COUNT(*) returning Int32.
                        int count = (int)cmdTarget.ExecuteScalar();
                        if (count > 0)
                        {//这是一个已经存在的关键字
                            cmdTarget.CommandText = "SELECT arrGeneralID FROM PE_Keywords WHERE KeywordText='" + safeKeyword + "'";
                            string newarrGeneralId = "";

                            using (NullableDataReader rdrKeywords = new NullableDataReader(cmdTarget.ExecuteReader()))
                            {
                                if (rdrKeywords.Read())
                                {
                                    string arrGeneralId = rdrKeywords.GetString("arrGeneralID");

                                    if (string.IsNullOrEmpty(arrGeneralId))
                                    {
                                        newarrGeneralId = m_MaxGeneralId.ToString();
                                    }
                                    else
                                    {
                                        // The new GeneralId is appended to the comma list.
                                        // Example: "5,9" plus 12 becomes "5,9,12", and QuoteTimes
                                        // goes up by 1.
                                        newarrGeneralId = arrGeneralId + "," + m_MaxGeneralId;
                                    }
                                }
                            }

                            cmdTarget.CommandText = "UPDATE PE_Keywords SET arrGeneralID='" + newarrGeneralId.Replace("'", "''") + "',QuoteTimes=QuoteTimes+1 WHERE KeywordText='" + safeKeyword + "'";
                        }
                        else
                        {
                            cmdTarget.CommandText = "INSERT INTO PE_Keywords(KeywordText, KeywordType, Priority, Hits, LastUseTime, arrGeneralID, QuoteTimes)"
                                + "VALUES('" + safeKeyword + "',1,0,0,'1900-01-01','" + m_MaxGeneralId + "',1)";
                        }
                        cmdTarget.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Produces the pinyin title used in the insert; unknown characters become '?'. Quotes are
        /// doubled because the caller wraps the result in quotes itself.
        /// </summary>
        private string MakeSpellCode(string input)
        {
            input = DradeZo.Common.ChineseSpell.MakeSpellCode(input, DradeZo.Common.SpellOptions.TranslateUnknowWordToInterrogation | DradeZo.Common.SpellOptions.EnableUnicodeLetter);
            if (!string.IsNullOrEmpty(input))
            {
                input = input.Replace("'", "''");
            }
            return input;
        }

        /// <summary>
        /// Returns a quoted SQL literal with one star per rating point. Example: 3 gives '★★★'; 0
        /// or a negative value gives ''.
        /// </summary>
        protected string ConvertStars(NullableDataReader rdrSource)
        {
            int stars = rdrSource.GetInt32("Stars");
            string starsStr = "'";
            for (int i = 1; i <= stars; i++)
            {
                starsStr += "★";
            }
            starsStr += "'";
            return starsStr;
        }

        /// <summary>
        /// Only a DownloadUrl starting with "@@@" takes the whole server list; any other value, or
        /// an empty one, stores ''.
        /// </summary>
        protected string ConvertArrServerName(NullableDataReader rdrSource)
        {
            string dUrl = rdrSource.GetString("DownloadUrl");
            if (string.IsNullOrEmpty(dUrl))
            {
                return "''";
            }
            if (dUrl.StartsWith("@@@"))
            {
                return "'" + m_ArrDownServer.Replace("'", "''") + "'";
            }
            return "''";
        }

        /// <summary>
        /// Returns a quoted SQL literal. A path under "/channelDir/uploadDir/" is rewritten to
        /// "channelDir_uploadDir/...". Example: "/soft/up/a.jpg" becomes "soft_up/a.jpg". Absolute
        /// URLs are kept as they are; a bare relative name is prefixed with
        /// "channelDir_uploadDir/".
        /// </summary>
        protected string ConvertSoftPicUrl(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            string softPicUrl = rdrSource.GetString("SoftPicUrl");
            //软件图片地址
            if (!string.IsNullOrEmpty(softPicUrl))
            {
                if (softPicUrl.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
                {//绝对路径引用
                    return "'" + softPicUrl.Replace("/" + channelDir + "/" + uploadDir + "/", channelDir + "_" + uploadDir + "/").Replace("'", "''") + "'";
                }
                else if (softPicUrl.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || softPicUrl.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) || softPicUrl.StartsWith("/"))
                {//绝对路径引用
                    return "'" + softPicUrl.Replace("'", "''") + "'";
                }
                else
                {//相对路径引用                                                                   
                    return "'" + (channelDir + "_" + uploadDir + "/" + softPicUrl).Replace("'", "''") + "'";
                }
            }

            return "''";
        }

        /// <summary>
        /// Returns a quoted SQL literal. A non-"@@@" value is read as "$$$"-separated "name|url"
        /// entries, and each url is rewritten in place. Entries with fewer than two parts are left
        /// untouched.
        /// </summary>
        protected string ConvertDownloadUrl(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            string downloadUrl = rdrSource.GetString("DownloadUrl");
            StringBuilder text = new StringBuilder(downloadUrl);
            //替换DownloadUrl
            if (!string.IsNullOrEmpty(downloadUrl))
            {
                if (downloadUrl.StartsWith("@@@"))
                {
                    // This branch tests the full "@@@" value, so it starts with "@@@" and not "/";
                    // the first two path rewrites cannot match, and the value is only ever
                    // prefixed.
                    if (downloadUrl.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
                    {
                        text.Replace(downloadUrl, downloadUrl.Replace("/" + channelDir + "/" + uploadDir + "/", channelDir + "_" + uploadDir + "/"));
                    }
                    else if (downloadUrl.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || downloadUrl.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) || downloadUrl.StartsWith("/"))
                    {
                        //导入方案：不处理
                    }
                    else
                    {
                        text.Replace(downloadUrl, channelDir + "_" + uploadDir + "/" + downloadUrl);
                    }
                }
                else
                {
                    string[] imgStr = downloadUrl.Split(new string[] { "$$$" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string p in imgStr)
                    {
                        string[] arrP = p.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrP.Length < 2)
                        {
                            continue;
                        }
                        string url = arrP[1];
                        if (url.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // StringBuilder.Replace changes every occurrence of the url, including
                            // any match inside other entries.
                            text.Replace(url, url.Replace("/" + channelDir + "/" + uploadDir + "/", channelDir + "_" + uploadDir + "/"));
                        }
                        else if (url.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || url.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) || url.StartsWith("/"))
                        {
                        //导入方案：不处理
                        }
                        else
                        {
                            text.Replace(url, channelDir + "_" + uploadDir + "/" + url);
                        }
                    }
                }
            }
            return "'" + text.ToString().Replace("'", "''") + "'";
        }

        /// <summary>
        /// Maps old numeric field types 1 to 6 onto the new enum; any other value falls back to
        /// text.
        /// </summary>
        protected void ConvertFieldType(DradeZo.Model.CommonModel.FieldInfo fieldInfo, NullableDataReader dr)
        {
            DradeZo.Enumerations.FieldType fieldType;
            switch (dr.GetInt32("FieldType"))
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
