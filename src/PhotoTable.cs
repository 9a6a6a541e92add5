/*
 * Migrates photo records from the source PE_Photo table into the common-model layout of the target
 * database. Upgrade first reads the largest GeneralId already in the target PE_CommonModel and the
 * channel-to-model list stored in AppDomain data, then hands off to the base class upgrade.
 * InsertRecord handles one source photo: it looks up the photo's channel and custom field
 * definitions, takes the next GeneralId, and writes a PE_CommonModel row, a row in the model's own
 * table and PE_Keywords entries that all share that id. The helper methods turn source values into
 * SQL literals with single quotes doubled, rewriting upload paths under the channel and upload
 * directories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace UpgradeDatabase
{
    public class PhotoTable : AbstractTable
    {
        /// <summary>
        /// Maps source Status to target Status for rows not flagged Deleted, e.g. source 2 becomes
        /// 4. A source value outside the six keys makes the lookup in InsertRecord throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<int, int> m_StatusDic;
        /// <summary>
        /// Searched with BinarySearch and ChannelIDComparer, so the stored list must already be
        /// sorted in that comparer's order.
        /// </summary>
        private List<ChannelModelRelation> m_ChannelModelRelationList;
        /// <summary>
        /// Last GeneralId handed out; InsertRecord increments it before each written photo, so new
        /// ids continue past whatever PE_CommonModel held when Upgrade started.
        /// </summary>
        private int m_MaxGeneralId;

        public PhotoTable()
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
            get
            {
                return "PE_Photo";
            }
        }

        protected override string CountCommandText
        {
            get
            {
                return "select count(*) from PE_Photo";
            }
        }

        protected override string SelectCommandText
        {
            get
            {
                return "select * from PE_Photo order by PhotoID asc";
            }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级图片内容....\r\n");

            System.Data.Common.DbCommand cmd = ConnTarget.CreateCommand();
            cmd.CommandText = "SELECT max(GeneralId) FROM PE_CommonModel";
            // Any exception while opening the connection or querying leaves the counter at 0, and
            // the finally block closes the connection either way.
            try
            {
                ConnTarget.Open();
                m_MaxGeneralId = CLng(cmd.ExecuteScalar());
            }
            catch
            {
                m_MaxGeneralId = 0;
            }
            finally
            {
                ConnTarget.Close();
            }
      // This list and the ClassMaxId slot read in InsertRecord must already be stored in the
      // AppDomain before this upgrade runs.
      m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");

      return base.Upgrade();
    }

        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            System.Data.Common.DbCommand cmd = ConnSourceTemp.CreateCommand();
            // The same command object is reused for the PE_Field query below, so the channel
            // reader is disposed before that second ExecuteReader.
            cmd.CommandText = "SELECT * FROM PE_Channel WHERE ChannelID=" + rdrSource.GetInt32("ChannelID");

            // A channel absent from the list gives BinarySearch a negative result, and indexing
            // the list with it throws, aborting this record.
            ChannelModelRelation channelModelRelation = m_ChannelModelRelationList[m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(rdrSource.GetInt32("ChannelID")), new ChannelIDComparer())];
            string tableName = channelModelRelation.TableName;

            string channelDir = "";
            string uploadDir = "";
            bool getChannel = false;
            using (NullableDataReader rdrChannel = new NullableDataReader(cmd.ExecuteReader()))
            {
                if (rdrChannel.Read())
                {
                    getChannel = true;
                    channelDir = rdrChannel.GetString("ChannelDir");
                    uploadDir = rdrChannel.GetString("UploadDir");
                }
            }

            // A photo whose channel row is missing writes nothing and does not consume a
            // GeneralId.
            if (getChannel)
            {
                List<DradeZo.Model.CommonModel.FieldInfo> oldFieldInfoList = new List<DradeZo.Model.CommonModel.FieldInfo>();
                cmd.CommandText = "SELECT * FROM PE_Field WHERE ChannelID=" + rdrSource.GetInt32("ChannelID") + " ORDER BY FieldID ASC";

                using (NullableDataReader rdrField = new NullableDataReader(cmd.ExecuteReader()))
                {
                    // Field definitions are read in FieldID order into oldFieldInfoList, which the
                    // extra-column loops below read.
                    while (rdrField.Read())
                    {
                        DradeZo.Model.CommonModel.FieldInfo fieldInfo = new DradeZo.Model.CommonModel.FieldInfo();
                        // Id and FieldName both take the old column name because Id later serves
                        // as the target column name and as the source column read from rdrSource;
                        // OrderId counts from 1 in read order.
                        fieldInfo.Id = rdrField.GetString("FieldName");
                        fieldInfo.FieldName = rdrField.GetString("FieldName");
                        fieldInfo.FieldAlias = rdrField.GetString("Title");
                        fieldInfo.Tips = rdrField.GetString("Tips");
                        fieldInfo.DefaultValue = rdrField.GetString("DefaultValue");
                        fieldInfo.EnableNull = rdrField.GetBoolean("EnableNull");
                        ConvertFieldType(fieldInfo, rdrField);
                        fieldInfo.FieldLevel = DradeZo.Enumerations.FieldLevel.System;
                        fieldInfo.OrderId = oldFieldInfoList.Count + 1;
                        oldFieldInfoList.Add(fieldInfo);
                    }
                }
                // One increment per written photo; the same value becomes GeneralId here, ID in
                // the model table and the entry appended to keyword arrGeneralID lists.
                m_MaxGeneralId++;
                int classId = rdrSource.GetInt32("ClassID");
                // Class -1 is turned into a node id past ClassMaxId by adding the channel id, e.g.
                // ChannelID 3 with ClassMaxId 100 gives NodeId 103.
                if (classId == -1)
                {
                  classId = rdrSource.GetInt32("ChannelID") + (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
                }

                int status = 0;
                // The Deleted flag overrides the status table and sets -4.
                if (rdrSource.GetBoolean("Deleted"))
                {
                    status = -4;
                }
                else
                {
                    status = m_StatusDic[rdrSource.GetInt32("Status")];
                }

                // Values are positional against the column list: the literal 0 fills LinkType, the
                // five zeros after status fill EliteLevel through SigninType, and the source
                // UpdateTime is written to UpdateTime, InputTime and PassedTime.
                cmdTarget.CommandText = "INSERT INTO PE_CommonModel (" +
                                                                "GeneralId, " +
                                                                "NodeId, " +
                                                                "ModelId, " +
                                                                "ItemId, " +
                                                                "TableName, " +
                                                                "Title, " +
                                                                "Inputer, " +
                                                                "Hits, " +
                                                                "DayHits, " +
                                                                "WeekHits, " +
                                                                "MonthHits, " +
                                                                "LinkType, " +
                                                                "UpdateTime, " +
                                                                "CreateTime, " +
                                                                "TemplateFile, " +
                                                                "Status, " +
                                                                "EliteLevel, " +
                                                                "Priority, " +
                                                                "CommentAudited, " +
                                                                "CommentUnAudited," +
                                                                "SigninType," +
                                                                "InputTime," +
                                                                "PassedTime," +
                                                                "Editor," +
                                                                "LastHitTime," +
                                                                "DefaultPicUrl," +
                                                                "UploadFiles," +
                                                                "PinyinTitle" +
                                                              ") VALUES (" +
                                                                m_MaxGeneralId + "," +
                                                                classId + "," +
                                                                channelModelRelation.ModelId + "," +
                                                                rdrSource.GetInt32("PhotoID") + "," +
                                                                "'" + tableName + "'," +
                                                                rdrSource.GetInsertString("PhotoName") + "," +
                                                                rdrSource.GetInsertString("Inputer") + "," +
                                                                rdrSource.GetInt32("Hits") + "," +
                                                                rdrSource.GetInt32("DayHits") + "," +
                                                                rdrSource.GetInt32("WeekHits") + "," +
                                                                rdrSource.GetInt32("MonthHits") + "," +
                                                                "0," +
                                                                rdrSource.GetInsertDateTime("UpdateTime") + "," +
                                                                "'','',"+
                                                                status + ",0,0,0,0,0," +
                                                                rdrSource.GetInsertDateTime("UpdateTime") + "," +
                                                                rdrSource.GetInsertDateTime("UpdateTime") + "," +
                                                                rdrSource.GetInsertString("Editor") + "," +
                                                                rdrSource.GetInsertDateTime("LastHitTime") + "," +
                                                                ConvertPhotoThumb(channelDir, uploadDir, rdrSource) + "," +
                                                                "''," +
                                                                "'" +
                                                                MakeSpellCode(rdrSource.GetString("PhotoName")) +
                                                                "')";
                cmdTarget.ExecuteNonQuery();

                StringBuilder fieldNameStr = new StringBuilder();
                // The column list and the value list both loop over oldFieldInfoList in the same
                // order, so each custom column lines up with its value.
                fieldNameStr.Append("INSERT INTO " + tableName + " (ID, Author, CopyFrom, Keyword, PhotoUrl, PhotoIntro, Stars");
                foreach (DradeZo.Model.CommonModel.FieldInfo fieldInfo in oldFieldInfoList)
                {
                    fieldNameStr.Append("," + fieldInfo.Id);
                }
                fieldNameStr.Append(") VALUES (" +
                                    m_MaxGeneralId + "," +
                                    rdrSource.GetInsertString("Author") + "," +
                                    rdrSource.GetInsertString("CopyFrom") + "," +
                                    rdrSource.GetInsertString("Keyword") + "," +
                                    ConvertPhotoUrl(channelDir, uploadDir, rdrSource) + "," +
                                    rdrSource.GetUnHtmlDecodeInsertString("PhotoIntro") + "," +
                                    ConvertStars(rdrSource));
                foreach (DradeZo.Model.CommonModel.FieldInfo fieldInfo in oldFieldInfoList)
                {
                    // Only DateTimeType fields go through GetInsertDateTime; every other field
                    // type, including list, picture and file fields, is written with
                    // GetInsertString.
                    if (fieldInfo.FieldType == DradeZo.Enumerations.FieldType.DateTimeType)
                    {
                        fieldNameStr.Append("," + rdrSource.GetInsertDateTime(fieldInfo.Id));
                    }
                    else
                    {
                        fieldNameStr.Append("," + rdrSource.GetInsertString(fieldInfo.Id));
                    }
                }
                fieldNameStr.Append(")");
                cmdTarget.CommandText = fieldNameStr.ToString();
                cmdTarget.ExecuteNonQuery();

                // Keyword holds words separated by |, with empty parts dropped; each occurrence is
                // processed on its own, so a word repeated in one photo appends the id twice and
                // raises QuoteTimes by two.
                string keyword = rdrSource.GetString("Keyword");
                if (!string.IsNullOrEmpty(keyword))
                {
                    string[] keywordList = keyword.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string key in keywordList)
                    {
                        string safeKey = key.Replace("'", "''");
                        cmdTarget.CommandText = "SELECT COUNT(*) FROM PE_Keywords WHERE KeywordText='" + safeKey + "'";
                        int count = (int)cmdTarget.ExecuteScalar();
                        // For an existing word the id is appended to its list, e.g. "5,9" becomes
                        // "5,9,12" for id 12, or just "12" when the list was empty.
                        if (count > 0)
                        {
                            cmdTarget.CommandText = "SELECT arrGeneralID FROM PE_Keywords WHERE KeywordText='" + safeKey + "'";
                            string arrGeneralId = "";
                            using (NullableDataReader rdrKeywordsTable = new NullableDataReader(cmdTarget.ExecuteReader()))
                            {
                                if (rdrKeywordsTable.Read())
                                {
                                    string temp = rdrKeywordsTable.GetString("arrGeneralID");
                                    if (string.IsNullOrEmpty(temp))
                                    {
                                        arrGeneralId = m_MaxGeneralId.ToString();
                                    }
                                    else
                                    {
                                        arrGeneralId = temp + "," + m_MaxGeneralId;
                                    }
                                }
                            }
                            cmdTarget.CommandText = "UPDATE PE_Keywords SET arrGeneralID='" + arrGeneralId.Replace("'", "''") + "',QuoteTimes=QuoteTimes+1 WHERE KeywordText='" + safeKey + "'";
                            cmdTarget.ExecuteNonQuery();
                        }
                        else
                        {
                            // A new word gets KeywordType 1, a quote count of 1 and an
                            // arrGeneralID holding only this id.
                            cmdTarget.CommandText = "INSERT INTO PE_Keywords(KeywordText, KeywordType, Priority, Hits, LastUseTime, arrGeneralID, QuoteTimes)VALUES('" + safeKey + "',1,0,0,'1900-01-01','" + m_MaxGeneralId + "',1)";
                            cmdTarget.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the PinyinTitle text, which InsertRecord wraps in single quotes itself, so
        /// quotes in the result are doubled; a null or empty result is returned unchanged.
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
        /// Turns the numeric Stars column into a quoted run of star characters, e.g. 3 gives '★★★';
        /// zero or a negative count gives ''.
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
        /// Returns a quoted SQL literal for DefaultPicUrl. With channelDir ch and uploadDir up,
        /// /ch/up/x/a.jpg becomes 'ch_up/x/a.jpg', a relative a.jpg becomes 'ch_up/a.jpg', and
        /// http, https or other rooted paths are kept as they are; the prefix match ignores case,
        /// and an empty value yields ''.
        /// </summary>
        protected string ConvertPhotoThumb(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            string photoThumb = rdrSource.GetString("PhotoThumb");
            if (!string.IsNullOrEmpty(photoThumb))
            {
                if (photoThumb.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
                {
                    return "'" + (channelDir + "_" + uploadDir + "/" + photoThumb.Substring(("/" + channelDir + "/" + uploadDir + "/").Length)).Replace("'", "''") + "'";
                }
                else if (photoThumb.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || photoThumb.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) || photoThumb.StartsWith("/"))
                {
                    return "'" + photoThumb.Replace("'", "''") + "'";
                }
                else
                {
                    return "'" + (channelDir + "_" + uploadDir + "/" + photoThumb).Replace("'", "''") + "'";
                }
            }
            else
            {
                return "''";
            }
        }


        /// <summary>
        /// PhotoUrl holds entries separated by $$$, each split on | with the path as the second
        /// part; entries with fewer than two parts are left alone. Paths are rewritten as in
        /// ConvertPhotoThumb, e.g. p1|/ch/up/a.jpg$$$p2|b.jpg becomes
        /// 'p1|ch_up/a.jpg$$$p2|ch_up/b.jpg'.
        /// </summary>
        protected string ConvertPhotoUrl(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            string photoDownUrl = rdrSource.GetString("PhotoUrl");
            StringBuilder downloadUrl = new StringBuilder("'" + photoDownUrl);
            if (!string.IsNullOrEmpty(photoDownUrl))
            {
                string[] downList = photoDownUrl.Split(new string[] { "$$$" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in downList)
                {
                    string[] fileInfo = str.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    if (fileInfo.Length >= 2)
                    {
                        string filePath = fileInfo[1];
                        if (filePath.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // StringBuilder.Replace changes every occurrence of the path in the
                            // whole text, not only this entry's.
                            downloadUrl.Replace(filePath, channelDir + "_" + uploadDir + "/" + filePath.Substring(("/" + channelDir + "/" + uploadDir + "/").Length));
                        }
                        else if (!filePath.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) && !filePath.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) && !filePath.StartsWith("/"))
                        {
                            downloadUrl.Replace(filePath, channelDir + "_" + uploadDir + "/" + filePath);
                        } 
                    }
                }
            }
            // Quotes are doubled from index 1 so the opening quote added at construction stays
            // single; an empty PhotoUrl still yields ''.
            downloadUrl.Replace("'", "''", 1, downloadUrl.Length - 1);
            downloadUrl.Append("'");
            return downloadUrl.ToString();
        }

        /// <summary>
        /// Maps old numeric field type codes 1 to 6 onto the new enumeration; any other code,
        /// including 0, becomes TextType. Only DateTimeType changes how InsertRecord writes the
        /// value.
        /// </summary>
        protected void ConvertFieldType(DradeZo.Model.CommonModel.FieldInfo fieldInfo, NullableDataReader dr)
        {
            DradeZo.Enumerations.FieldType FieldType;
            switch (dr.GetInt32("FieldType"))
            {
                case 1:
                    FieldType = DradeZo.Enumerations.FieldType.TextType;
                    break;
                case 2:
                    FieldType = DradeZo.Enumerations.FieldType.MultipleTextType;
                    break;
                case 3:
                    FieldType = DradeZo.Enumerations.FieldType.ListBoxType;
                    break;
                case 4:
                    FieldType = DradeZo.Enumerations.FieldType.PictureType;
                    break;
                case 5:
                    FieldType = DradeZo.Enumerations.FieldType.FileType;
                    break;
                case 6:
                    FieldType = DradeZo.Enumerations.FieldType.DateTimeType;
                    break;
                default:
                    FieldType = DradeZo.Enumerations.FieldType.TextType;
                    break;
            }
            fieldInfo.FieldType = FieldType;
        }
    }
}
