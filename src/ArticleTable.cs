/*
 * Migrates article rows from the source PE_Article table into the target schema. Upgrade first
 * reads the highest GeneralId already in PE_CommonModel and the channel-to-model relation list
 * from AppDomain data, then hands over to the base upgrade. InsertRecord handles the current
 * source row and gives each accepted article the next GeneralId. That id is the shared key linking
 * its PE_CommonModel row to its model-table or redirect-link row, its sign-in rows and its keyword
 * entries. The Convert helpers turn source columns into quoted SQL literal text that is spliced
 * into those insert statements.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using DradeZo.Model.CommonModel;
using DradeZo.Enumerations;
using System.Collections.Generic;
using DradeZo.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 升级文章表
    /// </summary>
    /// <remarks>
    /// 
    /// 1.0  初始化（数据库升级）
    /// 
    /// </remarks>
    public class ArticleTable : AbstractTable
    {
        /// <summary>
        /// Maps source Status codes to target Status values: 3→99, 2→4, 1→2, 0→0, -1→-1, -2→-2.
        /// InsertRecord looks codes up by key, so a source code outside these six throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<int, int> m_StatusDic;
        /// <summary>
        /// Channel-to-model relations searched by ChannelID with BinarySearch, which only finds
        /// entries reliably when the list is sorted by ChannelID under ChannelIDComparer.
        /// </summary>
        private List<ChannelModelRelation> m_ChannelModelRelationList;
        /// <summary>
        /// Last GeneralId handed out. InsertRecord increments it before each accepted article and
        /// uses the new value as the key of every row written for that article.
        /// </summary>
        private int m_MaxGeneralId;

        #region Constructor

        public ArticleTable()
            : base()
        {
            m_StatusDic = new Dictionary<int, int>();
            m_StatusDic.Add(3, 99);   //精华
            m_StatusDic.Add(2, 4);    //推荐
            m_StatusDic.Add(1, 2);    //热点
            m_StatusDic.Add(0, 0);    //普通
            m_StatusDic.Add(-1, -1);  //未审核
            m_StatusDic.Add(-2, -2);  //退稿
        }

        #endregion

        #region override

        /// <summary>
        /// 新数据表名称
        /// </summary>
        public override string NewTableName { get { return "PE_Article"; } }

        /// <summary>
        /// 源数据库中数据获取Command
        /// </summary>
        protected override string CountCommandText { get { return "select count(*) from PE_Article"; } }
        protected override string SelectCommandText { get { return "select * from PE_Article order by ArticleID asc"; } }

        /// <summary>
        /// 升级
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级文章内容....\r\n");

            //读取最大GeneralId
            System.Data.Common.DbCommand cmdMax = ConnTarget.CreateCommand();
            // The highest GeneralId already in the target seeds the counter so new articles
            // continue after existing rows. For example, a max of 120 means the first article gets
            // 121.
            cmdMax.CommandText = "SELECT max(GeneralId) FROM PE_CommonModel";
            try
            {
                ConnTarget.Open();
                cmdMax.ExecuteNonQuery();
                m_MaxGeneralId = CLng(cmdMax.ExecuteScalar());
            }
            catch
            {
                // Any failure while opening or querying starts numbering from 0, so the first
                // article gets GeneralId 1.
                m_MaxGeneralId = 0;
            }
            finally
            {
                ConnTarget.Close();
            }

            //获取频道模型对应关系
            m_ChannelModelRelationList = (List<ChannelModelRelation>)System.AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");

            // Both fields InsertRecord depends on are set before the base upgrade runs. If the
            // AppDomain slot holds no list, the cast yields null and the BinarySearch in
            // InsertRecord throws NullReferenceException.
            return base.Upgrade();
        }

        #endregion

        #region private method

        /// <summary>
        /// 导入文章记录
        /// </summary>
        /// <remarks>
        /// 
        /// 1.0  初始化（数据库升级）
        /// 
        /// </remarks>
        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            #region 初始化数据

            // Channel and field definitions are looked up through ConnSourceTemp, and this one
            // command object is reused for both queries.
            System.Data.Common.DbCommand cmd = ConnSourceTemp.CreateCommand();

            //获得频道与模型关系
            int index = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(rdrSource.GetInt32("ChannelID")), new ChannelIDComparer());
            ChannelModelRelation relation = null;
            // A negative index means no relation exists for this channel. A fresh relation
            // carrying only the ChannelID is used instead, so its TableName and ModelId are
            // whatever its constructor leaves.
            if (index < 0)
            {
                relation = new ChannelModelRelation(rdrSource.GetInt32("ChannelID"));
            }
            else
            {
                relation = m_ChannelModelRelationList[index];
            }

            //读取频道信息
            cmd.CommandText = "SELECT * FROM PE_Channel WHERE ChannelID=" + rdrSource.GetInt32("ChannelID");
            // Serves both as the TableName value stored in PE_CommonModel and as the target table
            // of the detail insert.
            string tableName = relation.TableName;
            string channelDir = "", uploadDir = "";
            bool getChannel = false;
            // Only the first matching channel row is read. ChannelDir and UploadDir feed the path
            // rewriting done by the Convert helpers.
            using (NullableDataReader rs = new NullableDataReader(cmd.ExecuteReader()))
            {
                if (rs.Read())
                {
                    getChannel = true;
                    channelDir = rs.GetString("ChannelDir");
                    uploadDir = rs.GetString("UploadDir");
                }
            }

            #endregion

            // Articles whose channel is not found in PE_Channel are skipped completely, and the
            // GeneralId counter is not advanced for them.
            if (getChannel)
            {
                m_MaxGeneralId++;

                #region 初始化数据

                int nodeId = rdrSource.GetInt32("ClassID");
                // ClassID -1 places the article under a node derived from its channel: ChannelID
                // plus the ClassMaxId value from AppDomain data. For example, ChannelID 3 with
                // ClassMaxId 100 gives NodeId 103.
                if (nodeId == -1)
                {
                    nodeId = rdrSource.GetInt32("ChannelID") + (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
                }

                int status = 0;

                // Deleted takes precedence over Status, so a deleted article gets -4 whatever its
                // Status. Otherwise Status is mapped through m_StatusDic, so 2 becomes 4.
                if (rdrSource.GetBoolean("Deleted"))
                {
                    status = -4;
                }
                else {
                    status = m_StatusDic[rdrSource.GetInt32("Status")];
                } 

                #endregion

                #region 站内链接和单页面处理

                string linkUrl = rdrSource.GetString("LinkUrl");
                // An absolute http or https LinkUrl, matched case-insensitively, turns the article
                // into a redirect-link item. Any other value, including relative links, goes
                // through the normal article path.
                if (!string.IsNullOrEmpty(linkUrl) && (linkUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || linkUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                {
                    //为跳转链接
                    int redirectLinkModelId = (int)AppDomain.CurrentDomain.GetData("RedirectLinkModelId");
                    // The common row points at PE_U_RedirectLink with the model id from AppDomain
                    // data. UpdateTime fills UpdateTime, InputTime and PassedTime. The spell code
                    // is wrapped in quotes here because MakeSpellCode only doubles single quotes.
                    cmdTarget.CommandText = "INSERT INTO PE_CommonModel (GeneralId, NodeId, ModelId, ItemId, TableName, Title, Inputer, Hits, DayHits, WeekHits, MonthHits, LinkType, UpdateTime, CreateTime, TemplateFile, Status, EliteLevel, Priority, CommentAudited, CommentUnAudited,SigninType,InputTime,PassedTime,Editor,LastHitTime,DefaultPicUrl,UploadFiles,PinyinTitle) VALUES (" + m_MaxGeneralId + "," + nodeId + "," + redirectLinkModelId + "," + rdrSource.GetInt32("ArticleID") + ",'PE_U_RedirectLink'," + rdrSource.GetInsertString("Title") + "," + rdrSource.GetInsertString("Inputer") + "," + rdrSource.GetInt32("Hits") + ",0,0,0,0," + rdrSource.GetInsertDateTime("UpdateTime") + ",'',''," + status + ",0,0,0,0,0," + rdrSource.GetInsertDateTime("UpdateTime") + "," + rdrSource.GetInsertDateTime("UpdateTime") + "," + rdrSource.GetInsertString("Editor") + ",'','','','" + MakeSpellCode(rdrSource.GetString("Title")) + "')";
                    cmdTarget.ExecuteNonQuery();
                    System.Text.StringBuilder sql2 = new System.Text.StringBuilder();
                    // The redirect row's ID is the same GeneralId, which ties it to the common
                    // row. No model-table row, sign-in or keyword data is written for redirect
                    // articles.
                    sql2.Append("INSERT INTO PE_U_RedirectLink (ID, RedirectLink)VALUES(");
                    sql2.Append(m_MaxGeneralId);
                    sql2.Append("," + rdrSource.GetInsertString("LinkUrl") + ")");

                    cmdTarget.CommandText = sql2.ToString();
                    cmdTarget.ExecuteNonQuery();

                }
                else
                {
                    #region 初始化字段集合
                    List<FieldInfo> extendFields = new List<FieldInfo>();
                    // Custom fields are the channel's PE_Field rows in FieldID order. That order
                    // fixes both the column list and the value list of the detail insert, so the
                    // two loops below must walk extendFields in the same order.
                    cmd.CommandText = "SELECT * FROM PE_Field WHERE ChannelID=" + rdrSource.GetInt32("ChannelID") + " ORDER BY FieldID ASC";
                    using (NullableDataReader drFields = new NullableDataReader(cmd.ExecuteReader()))
                    {
                        while (drFields.Read())
                        {
                            FieldInfo fieldInfo = new FieldInfo();
                            fieldInfo.Id = drFields.GetString("FieldName"); //字段名就作为Id
                            fieldInfo.FieldName = drFields.GetString("FieldName");
                            fieldInfo.FieldAlias = drFields.GetString("Title");
                            fieldInfo.Tips = drFields.GetString("Tips");
                            fieldInfo.DefaultValue = drFields.GetString("DefaultValue");
                            fieldInfo.EnableNull = drFields.GetBoolean("EnableNull");
                            ConvertFieldType(fieldInfo, drFields);
                            fieldInfo.FieldLevel = FieldLevel.System;
                            // OrderId is the 1-based position of the field in FieldID order.
                            fieldInfo.OrderId = extendFields.Count + 1;
                            extendFields.Add(fieldInfo);
                        }
                    }
                    #endregion

                    // GetInsertString and GetInsertDateTime results are concatenated without added
                    // quotes, so they are expected to be complete SQL literals. The Convert
                    // helpers follow the same rule and return already-quoted text.
                    cmdTarget.CommandText = "INSERT INTO PE_CommonModel (GeneralId, NodeId, ModelId, ItemId, TableName, Title, Inputer, Hits, DayHits, WeekHits, MonthHits, LinkType, UpdateTime, CreateTime, TemplateFile, Status, EliteLevel, Priority, CommentAudited, CommentUnAudited,SigninType,InputTime,PassedTime,Editor,LastHitTime,DefaultPicUrl,UploadFiles,PinyinTitle) VALUES (" + m_MaxGeneralId + "," + nodeId + "," + relation.ModelId + "," + rdrSource.GetInt32("ArticleID") + ",'" + tableName + "'," + rdrSource.GetInsertString("Title") + "," + rdrSource.GetInsertString("Inputer") + "," + rdrSource.GetInt32("Hits") + ",0,0,0,0," + rdrSource.GetInsertDateTime("UpdateTime") + ",'',''," + status + ",0,0,0,0,0," + rdrSource.GetInsertDateTime("UpdateTime") + "," + rdrSource.GetInsertDateTime("UpdateTime") + "," + rdrSource.GetInsertString("Editor") + ",''," + ConvertDefaultPicUrl(channelDir, uploadDir, rdrSource) + "," + ConvertUploadFiles(channelDir, uploadDir, rdrSource) + ",'" + MakeSpellCode(rdrSource.GetString("Title")) + "')";
                    cmdTarget.ExecuteNonQuery();
                    System.Text.StringBuilder sql = new System.Text.StringBuilder();
                    // The fixed columns come first, followed by one column per custom field, named
                    // by its FieldName.
                    sql.Append("INSERT INTO " + tableName + " (ID, TitleIntact, Subheading, Author, CopyFrom, Keyword, IncludePic, [Content], TitleFontColor, Intro , Stars , PaginationType , MaxCharPerPage ");
                    //添加所有要插入的字段名
                    foreach (FieldInfo fieldInfo in extendFields)
                    {
                        // Closing brackets are doubled so the name forms a valid bracketed
                        // identifier; for example, a]b becomes [a]]b].
                        sql.Append(",[" + fieldInfo.Id.Replace("]", "]]") + "]");
                    }

                    sql.Append(") VALUES (");
                    // Values follow the same order as the column list above. Each custom field
                    // value is read from the source article row under its FieldName, so every
                    // custom field has to exist as a column of PE_Article.
                    sql.Append(m_MaxGeneralId + "," + rdrSource.GetInsertString("TitleIntact") + "," + rdrSource.GetInsertString("Subheading") + "," + rdrSource.GetInsertString("Author") + "," + rdrSource.GetInsertString("CopyFrom"));
                    sql.Append("," + rdrSource.GetInsertString("Keyword") + "," + rdrSource.GetInt32("IncludePic") + "," + ConvertContent(channelDir, uploadDir, rdrSource) + "," + rdrSource.GetInsertString("TitleFontColor") + "," + rdrSource.GetUnHtmlDecodeInsertString("Intro") + "," + ConvertStars(rdrSource) + "," + ConvertPaginationType(rdrSource) + "," + rdrSource.GetInt32("MaxCharPerPage"));
                    //添加所有要插入的字段值
                    foreach (FieldInfo fieldInfo in extendFields)
                    {
                        if (fieldInfo.FieldType == DradeZo.Enumerations.FieldType.DateTimeType)
                        {
                            sql.Append("," + rdrSource.GetInsertDateTime(fieldInfo.Id));
                        }
                        else
                        {
                            sql.Append("," + rdrSource.GetInsertString(fieldInfo.Id));
                        }

                    }
                    sql.Append(")");

                    cmdTarget.CommandText = sql.ToString();
                    cmdTarget.ExecuteNonQuery();

                    //签收处理
                    if (rdrSource.GetBoolean("Receive"))
                    {
                        #region 签收处理
                        string receiveUser = rdrSource.GetString("ReceiveUser");
                        // Received is split on | and ReceiveUser on ,, with empty entries dropped.
                        // The article counts as signed only when every listed receiver appears in
                        // Received; an empty ReceiveUser leaves isSigned true.
                        string received = rdrSource.GetString("Received");

                        List<string> receiveUserList = new List<string>();
                        List<string> receivedList = new List<string>();

                        if (!string.IsNullOrEmpty(received))
                        {
                            string[] receivedUsers = received.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string str in receivedUsers)
                            {
                                receivedList.Add(str);
                            }
                        }

                        bool isSigned = true;
                        if (!string.IsNullOrEmpty(receiveUser))
                        {
                            string[] users = receiveUser.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string str in users)
                            {
                                if (!receivedList.Contains(str))
                                {
                                    isSigned = false;
                                }
                                receiveUserList.Add(str);
                            }
                        }

                        // Writes one PE_SigninContent row per article. SigninType is ReceiveType
                        // plus one, Priority is 0, EndTime is DateTime.MaxValue as text in the
                        // current culture's format, and Status is 1 when signed, else 0.
                        StringBuilder sqlBuilder = new StringBuilder();
                        sqlBuilder.Append("INSERT INTO PE_SigninContent (GeneralID,Title,SigninType,Priority,EndTime,Status)VALUES(");
                        sqlBuilder.Append(m_MaxGeneralId);
                        sqlBuilder.Append(",");
                        sqlBuilder.Append(rdrSource.GetInsertString("Title"));
                        sqlBuilder.Append(",");
                        sqlBuilder.Append(rdrSource.GetInt32("ReceiveType") + 1);
                        sqlBuilder.Append(",");
                        sqlBuilder.Append("0,");
                        sqlBuilder.Append("'" + DateTime.MaxValue.ToString() + "',");
                        sqlBuilder.Append(isSigned ? "1" : "0");
                        sqlBuilder.Append(")");
                        cmdTarget.CommandText = sqlBuilder.ToString();
                        cmdTarget.ExecuteNonQuery();

                        // Writes one PE_SigninLog row per receiver, with IsSignin 1 when that name
                        // is in Received. For example, ReceiveUser "u1,u2" with Received "u1|"
                        // gives Status 0 and log rows u1=1, u2=0.
                        foreach (string str in receiveUserList)
                        {
                            cmdTarget.CommandText = "INSERT INTO PE_SigninLog (GeneralID,UserName,IsSignin,SigninTime,IP) VALUES(" + m_MaxGeneralId + ",'" + str.Replace("'", "''") + "'," + (receivedList.Contains(str) ? "1" : "0")
                                        + ",'','')";
                            cmdTarget.ExecuteNonQuery();
                        }
                        #endregion
                    }


                    //关键字
                    string keyword = rdrSource.GetString("Keyword");
                    if (!string.IsNullOrEmpty(keyword))
                    {
                        // Each |-separated keyword is matched against PE_Keywords by exact text.
                        // An existing entry gets this GeneralId appended and QuoteTimes raised by
                        // one; a new keyword is inserted with QuoteTimes 1. A keyword listed twice
                        // in one article is processed twice.
                        string[] keywords = keyword.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string str in keywords)
                        {
                            string keywordText = str.Replace("'", "''");
                            cmdTarget.CommandText = "SELECT COUNT(*) FROM PE_Keywords WHERE KeywordText='" + keywordText + "'";
                            int keywordCount = (int)cmdTarget.ExecuteScalar();
                            if (keywordCount > 0)
                            {
                                cmdTarget.CommandText = "SELECT arrGeneralID FROM PE_Keywords WHERE KeywordText='" + keywordText + "'";
                                string generalIDs = "";
                                using (NullableDataReader drGeneralId = new NullableDataReader(cmdTarget.ExecuteReader()))
                                {
                                    if (drGeneralId.Read())
                                    {
                                        string old = drGeneralId.GetString("arrGeneralID");
                                        if (string.IsNullOrEmpty(old))
                                        {
                                            generalIDs = m_MaxGeneralId.ToString();
                                        }
                                        else
                                        {
                                            // For example, a stored arrGeneralID of "5,9" with
                                            // GeneralId 12 gives "5,9,12", while an empty stored
                                            // list gives "12".
                                            generalIDs = old + "," + m_MaxGeneralId;
                                        }
                                    }
                                }

                                cmdTarget.CommandText = "UPDATE PE_Keywords SET arrGeneralID='" + generalIDs + "',QuoteTimes=QuoteTimes+1 WHERE KeywordText='" + keywordText + "'";
                                cmdTarget.ExecuteNonQuery();
                            }
                            else
                            {
                                cmdTarget.CommandText = "INSERT INTO PE_Keywords(KeywordText, KeywordType, Priority, Hits, LastUseTime, arrGeneralID, QuoteTimes)VALUES('" + keywordText + "',1,0,0,'1900-01-01','" + m_MaxGeneralId + "',1)";
                                cmdTarget.ExecuteNonQuery();
                            }
                        }
                    }
                } 
                #endregion
            }

        }
        #endregion

        #region 相关转换方法

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string QuoteText(string value)
        {
            // Doubles single quotes so the text can sit inside a SQL string literal. Null and
            // empty values are returned unchanged.
            return string.IsNullOrEmpty(value) ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 生成英文缩写
        /// </summary>
        private string MakeSpellCode(string input)
        {
            // Single quotes in the spell code are doubled because callers place the result inside
            // a quoted SQL literal.
            input = ChineseSpell.MakeSpellCode(input, SpellOptions.TranslateUnknowWordToInterrogation | SpellOptions.EnableUnicodeLetter);
            if (!string.IsNullOrEmpty(input))
            {
                input = input.Replace("'", "''");
            }
            return input;
        }

        /// <summary>
        /// 分页类型
        /// </summary>
        /// <remarks>
        /// 
        /// 1.0  初始化（数据库升级）
        /// 
        /// </remarks>
        protected string ConvertPaginationType(NullableDataReader rdrSource)
        {
            // Returns a quoted SQL literal: 1 gives '自动分页', 2 gives '手动分页', and any other value,
            // including 0, gives '不分页'.
            string  paginationType = "'不分页'";
            switch (rdrSource.GetInt32("PaginationType"))
            {
                case 1:
                    paginationType = "'自动分页'";
                    break;
                case 2:
                    paginationType = "'手动分页'";
                    break;
                default:
                    break;
            }
            return paginationType;
        }

        /// <summary>
        /// 星级
        /// </summary>
        /// <remarks>
        /// 
        /// 1.0  初始化（数据库升级）
        /// 
        /// </remarks>
        protected string ConvertStars(NullableDataReader rdrSource)
        {
            // Builds a quoted literal with one ★ per star, so Stars 3 gives '★★★'. Zero or a
            // negative count gives the empty literal ''.
            string Stars = "'";
            int s = rdrSource.GetInt32("Stars");
            for (int i = 1; i <= s; i++)
            {
                Stars += "★";
            }
            Stars += "'";
            return Stars;
        }

        /// <summary>
        /// 文章内容
        /// </summary>
        /// <remarks>
        /// 
        /// 1.0  初始化（数据库升级）
        /// 
        /// </remarks>
        protected string ConvertContent(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            // Only the two path placeholders are rewritten, and the longer token is replaced
            // first; replacing the shorter one first would consume its prefix and leave
            // {$UploadDir} behind. With channelDir Article and uploadDir UploadFiles,
            // [InstallDir_ChannelDir]{$UploadDir}/a.jpg becomes
            // {PE.SiteConfig.ApplicationPath/}{PE.SiteConfig.uploaddir/}/Article_UploadFiles/a.jpg.
            StringBuilder content = new StringBuilder(rdrSource.GetUnHtmlDecodeInsertString("Content"));
            if (content.Length > 0)
            {
                content.Replace("[InstallDir_ChannelDir]{$UploadDir}", "{PE.SiteConfig.ApplicationPath/}{PE.SiteConfig.uploaddir/}/" + QuoteText(channelDir + "_" + uploadDir));
                content.Replace("[InstallDir_ChannelDir]", "{PE.SiteConfig.ApplicationPath/}" + QuoteText(channelDir));
            }
            return content.ToString();
        }

        /// <summary>
        /// 缺省图片地址
        /// </summary>
        /// <remarks>
        /// 
        /// 1.0  初始化（数据库升级）
        /// 
        /// </remarks>
        protected string ConvertDefaultPicUrl(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            string defaultPicUrl = rdrSource.GetString("DefaultPicUrl");
            if (!string.IsNullOrEmpty(defaultPicUrl))
            {
                // The channel upload prefix is tested before the general leading-slash case, so
                // /Article/UploadFiles/a.jpg becomes 'Article_UploadFiles/a.jpg' rather than being
                // kept. Absolute URLs and other rooted paths are kept, and bare names get the
                // Article_UploadFiles/ prefix. An empty value yields ''. Prefix matching ignores
                // case under the current culture.
                if (defaultPicUrl.StartsWith(("/" + channelDir + "/" + uploadDir + "/"), StringComparison.CurrentCultureIgnoreCase))
                {
                    return "'" + QuoteText(channelDir + "_" + uploadDir + "/" + defaultPicUrl.Substring(("/" + channelDir + "/" + uploadDir + "/").Length)) + "'";
                }
                else if (defaultPicUrl.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || defaultPicUrl.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) || defaultPicUrl.StartsWith("/"))
                {
                    return "'" + QuoteText(defaultPicUrl) + "'";
                }
                else
                {
                    return "'" + QuoteText(channelDir + "_" + uploadDir + "/" + defaultPicUrl) + "'";
                }
            }
            return "''";
        }

        /// <summary>
        /// 相关文件
        /// </summary>
        /// <remarks>
        /// 
        /// 1.0  初始化（数据库升级）
        /// 
        /// </remarks>
        protected string ConvertUploadFiles(string channelDir, string uploadDir, NullableDataReader rdrSource)
        {
            // Applies the same three path rules as ConvertDefaultPicUrl to each |-separated entry,
            // rejoins them with |, and wraps the whole list in one quoted literal. Empty entries
            // are dropped, so x.jpg||/Article/UploadFiles/y.png gives
            // 'Article_UploadFiles/x.jpg|Article_UploadFiles/y.png'.
            string uploadFiles = rdrSource.GetString("UploadFiles");
            StringBuilder uploadFs = new StringBuilder("'");
            if (!string.IsNullOrEmpty(uploadFiles))
            {
                string[] files = uploadFiles.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in files)
                {
                    // The builder starts with the opening quote, so a length above one means an
                    // entry is already present and a separator is needed.
                    if (uploadFs.Length > 1)
                    {
                        uploadFs.Append("|");
                    }
                    if (str.StartsWith("/" + channelDir + "/" + uploadDir + "/", StringComparison.CurrentCultureIgnoreCase))
                    {
                        uploadFs.Append(QuoteText(channelDir + "_" + uploadDir + "/" + str.Substring(("/" + channelDir + "/" + uploadDir + "/").Length)));
                    }
                    else
                    {
                        if (str.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || str.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) || str.StartsWith("/"))
                        {
                            uploadFs.Append(QuoteText(str));
                        }
                        else
                        {
                            uploadFs.Append(QuoteText(channelDir + "_" + uploadDir + "/" + str));
                        }
                    }
                }
            }
            uploadFs.Append("'");
            return uploadFs.ToString();
        }

        /// <summary>
        /// 字段类型转换
        /// </summary>
        /// <remarks>
        /// 
        /// 1.0  初始化（数据库升级）
        /// 
        /// </remarks>
        protected void ConvertFieldType(FieldInfo fieldInfo, NullableDataReader dr)
        {
            DradeZo.Enumerations.FieldType fieldType;
            // Source codes 1 to 5 map to text, multi-line text, list box, picture and file. Code 6
            // and any unknown code fall back to TextType.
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
                    fieldType = DradeZo.Enumerations.FieldType.TextType;
                    break;
                default:
                    fieldType = DradeZo.Enumerations.FieldType.TextType;
                    break;
            }
            fieldInfo.FieldType = fieldType;
        }

        #endregion
    }
}
