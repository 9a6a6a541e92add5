using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Security.Cryptography;

namespace UpgradeDatabase
{
    public class TemplateTable : AbstractTable
    {
        public TemplateTable()
        {
            m_TemplateInfoList = new List<TemplateInfo>();
        }

        /// <summary>保存新建的表的表名称</summary>
        public override string NewTableName
        {
            get { return "PE_Template"; }
        }

        public const string DefaultTemplateProjectKey = "DefaultTemplateProject";
        protected List<TemplateInfo> m_TemplateInfoList;
        protected string m_DefaultTemplateProject;
        private int m_ClassMaxId = -1;//存储所有栏目ID最大值

        private LabelConverter m_LabelConverter;
        //取得表的记录总数目的sql语句
        protected override string CountCommandText
        {
            get
            {
                return @"SELECT COUNT(*) FROM PE_Template";
            }
        }

        //取得表中记录的sql语句
        protected override string SelectCommandText
        {
            get
            {
                return "SELECT PE_Template.*,PE_Channel.ModuleType FROM PE_Template " +
                    "LEFT JOIN PE_Channel ON PE_Template.ChannelID=PE_Channel.ChannelID " + 
                    " ORDER BY PE_Template.TemplateID";
            }
        }

        private List<ChannelModelRelation> m_ChannelModelRelationList;
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级模板....\r\n");
            m_LabelConverter = new LabelConverter();
            m_LabelConverter.ConnSourceTemp = this.ConnSourceTemp;

            // This must run before base.Upgrade. InsertRecord and the skin pass both compute
            // channel node IDs from m_ClassMaxId.
            InitClassMaxId();

            //初始化，升级
            InitUpgrade();
            //从公共的空间去数据
            m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");
            //通用转换模板
            base.Upgrade();

            //特殊处理皮肤相关的数据
            DealWithTheSkinCSS();

            return true;
        }
        //皮肤，主要处理首页，栏目页，内容页的皮肤
        private void DealWithTheSkinCSS()
        {
            //模板生成，若已生成过，不再生成
            DataTable hasCreateTemplate = new DataTable();
            hasCreateTemplate.Columns.Add("TemplateID", typeof(int));
            hasCreateTemplate.Columns.Add("SkinID", typeof(int));


            // All three connections stay open for the whole pass. GetGeneralId opens new commands
            // on ConnSourceTemp and ConnTarget while a source reader is still open.
            ConnSource.Open();
            ConnTarget.Open();
            ConnSourceTemp.Open();
            DbCommand cmdSource = ConnSource.CreateCommand();
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            DataTable templateDataTable = new DataTable();
            templateDataTable.Columns.Add("TemplateID", typeof(int));
            templateDataTable.Columns.Add("ChannelID", typeof(int));
            templateDataTable.Columns.Add("TemplateName", typeof(string));
            templateDataTable.Columns.Add("TemplateType", typeof(int));
            templateDataTable.Columns.Add("TemplateContent", typeof(string));
            templateDataTable.Columns.Add("IsDefault", typeof(bool));
            templateDataTable.Columns.Add("ProjectName", typeof(string));
            templateDataTable.Columns.Add("IsDefaultInProject", typeof(bool));
            templateDataTable.Columns.Add("Deleted", typeof(bool));
            // 取得PE_Templete表中每行模板
            cmdSource.CommandText = "SELECT * FROM PE_Template";
            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    DataRow newRow = templateDataTable.NewRow();
                    newRow["TemplateID"]=rdrSource.GetInt32("TemplateID");
                    newRow["ChannelID"]=rdrSource.GetInt32("ChannelID");
                    newRow["TemplateName"]=rdrSource.GetString("TemplateName");
                    newRow["TemplateType"]=rdrSource.GetInt32("TemplateType");
                    // Every template is loaded into memory first, so the skin passes can look
                    // templates up with DataTable.Select without querying again for each row.
                    newRow["TemplateContent"] = rdrSource.GetUnHtmlDecodeString("TemplateContent");
                    newRow["IsDefault"]=rdrSource.GetBoolean("IsDefault");
                    newRow["ProjectName"]=rdrSource.GetString("ProjectName");
                    newRow["IsDefaultInProject"]=rdrSource.GetBoolean("IsDefaultInProject");
                    newRow["Deleted"]=rdrSource.GetBoolean("Deleted");
                    templateDataTable.Rows.Add(newRow);
                }
            }

            //首页皮肤
            // 取得源数据库PE_Channel表中首页皮肤
            //Template_Index表示的首页使用的模板ID，0表示使用默认的首页模板
            cmdSource.CommandText = "SELECT * FROM PE_Channel WHERE DefaultSkinID>0";
            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    DataRow[] templateRows = null;
                    //首页所用的模板为默认模板
                    if (rdrSource.GetInt32("Template_Index") == 0)
                    {
                        templateRows = templateDataTable.Select("ChannelID=" + rdrSource.GetInt32("ChannelID") + " AND TemplateType=1 AND IsDefault=true");
                    }
                    else//选择某个模板
                    {
                        templateRows = templateDataTable.Select("TemplateID=" + rdrSource.GetInt32("Template_Index"));
                    }
                    // Channels whose template cannot be found are skipped, so no file is written
                    // and the node path is left unchanged.
                    if (templateRows.Length > 0)
                    {
                        m_LabelConverter.Template = (string)templateRows[0]["TemplateContent"];
                        m_LabelConverter.ModuleType = rdrSource.GetInt32("ModuleType");
                        m_LabelConverter.TemplateType = 1;
                        m_LabelConverter.ChannelId = rdrSource.GetInt32("ChannelID");
                        m_LabelConverter.SkinId = rdrSource.GetInt32("DefaultSkinID");
                        m_LabelConverter.Convert();
                        string fileContent = m_LabelConverter.Template;
                        // Skin variants are named TemplateName_Skin_N.html in the same folder as
                        // the plain template, so they never overwrite the file InsertRecord wrote.
                        // The path stored in the node is relative to the project, without the
                        // project name.
                        string fileName = "/首页模板/" + (string)templateRows[0]["TemplateName"] + "_Skin_" + rdrSource.GetInt32("DefaultSkinID") + ".html";
                        WriterFile((string)templateRows[0]["ProjectName"] + fileName, fileContent);

                        // Channel nodes in PE_Nodes are numbered after all classes, so a channel's
                        // node ID is the largest source ClassID plus the ChannelID. For example,
                        // with a largest ClassID of 120, channel 3 becomes node 123.
                        // InitClassMaxId must run before this, or m_ClassMaxId is still -1.
                        int nodeId = m_ClassMaxId + rdrSource.GetInt32("ChannelID");
                        cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + SqlEncode(fileName) + "' WHERE NodeID=" + nodeId;
                        cmdTarget.ExecuteNonQuery();
                    }
                }
            }
            // 取得源数据库PE_Class表中栏目皮肤
            cmdSource.CommandText = "SELECT PE_Class.ClassID,PE_Class.TemplateID,PE_Channel.ChannelID,PE_Channel.ModuleType,PE_Channel.DefaultSkinID,PE_Class.SkinID "
               + "FROM PE_Class,PE_Channel WHERE PE_Channel.ChannelID=PE_Class.ChannelID AND (PE_Channel.DefaultSkinID>0 OR PE_Class.SkinID>0)";
            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    //先取自身的皮肤，再取频道皮肤
                    int skinId = 0;
                    if (rdrSource.GetInt32("SkinID") > 0)
                    {
                        skinId = rdrSource.GetInt32("SkinID");
                    }
                    else if (rdrSource.GetInt32("DefaultSkinID") > 0)
                    {
                        skinId = rdrSource.GetInt32("DefaultSkinID");
                    }
                    DataRow[] templateRows = null;
                    //栏目所用的模板为默认模板
                    if (rdrSource.GetInt32("TemplateID") == 0)
                    {
                        templateRows = templateDataTable.Select("ChannelID=" + rdrSource.GetInt32("ChannelID") + " AND TemplateType=2 AND IsDefault=true");
                    }
                    else//选择某个模板
                    {
                        templateRows = templateDataTable.Select("TemplateID=" + rdrSource.GetInt32("TemplateID"));
                    }
                    if (templateRows.Length > 0)
                    {
                        string fileName = "/栏目页模板/" + (string)templateRows[0]["TemplateName"] + "_Skin_" + skinId + ".html";
                        string fileName2 = "/栏目页模板/" + (string)templateRows[0]["TemplateName"] + "_Skin_" + skinId + "_List.html";

                        // One file is written per template and skin pair. Other sections and
                        // content items that use the same pair only get their database paths
                        // updated. This table is shared with ConvertContentSkin, so a content
                        // template and a section template with the same ID and skin are written
                        // only once between them.
                        if (hasCreateTemplate.Select("TemplateID=" + (int)templateRows[0]["TemplateID"] + " AND SkinID=" + skinId).Length == 0)
                        {
                            m_LabelConverter.Template = (string)templateRows[0]["TemplateContent"];
                            m_LabelConverter.ModuleType = rdrSource.GetInt32("ModuleType");
                            m_LabelConverter.TemplateType = 2;
                            m_LabelConverter.ChannelId = rdrSource.GetInt32("ChannelID");
                            m_LabelConverter.SkinId = skinId;
                            m_LabelConverter.Convert();
                            string fileContent = m_LabelConverter.Template;
                            // The converted section template holds two pages separated by "{$$$}".
                            // The part before the marker is the section page, and the part after
                            // it is the list page used when the section has child sections. With a
                            // limit of 2, any later markers stay inside the second part.
                            string[] splitFileString = fileContent.Split(new string[] { "{$$$}" }, 2, StringSplitOptions.None);

                            WriterFile((string)templateRows[0]["ProjectName"] + fileName, splitFileString[0]);
                            WriterFile((string)templateRows[0]["ProjectName"] + fileName2, splitFileString[1]);
                            DataRow newRow = hasCreateTemplate.NewRow();
                            newRow["TemplateID"] = (int)templateRows[0]["TemplateID"];
                            newRow["SkinID"] = skinId;
                            hasCreateTemplate.Rows.Add(newRow);
                        }

                        int classId = rdrSource.GetInt32("ClassID");
                        cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + SqlEncode(fileName) + "',ContainChildTemplateFile='" + SqlEncode(fileName2) + "' WHERE NodeID=" + classId;
                        cmdTarget.ExecuteNonQuery();
                    }
                }
            }

            //内容页
            ConvertContentSkin(cmdSource, cmdTarget, templateDataTable, hasCreateTemplate, "ArticleID", "PE_Article");
            ConvertContentSkin(cmdSource, cmdTarget, templateDataTable, hasCreateTemplate, "PhotoID", "PE_Photo");
            ConvertContentSkin(cmdSource, cmdTarget, templateDataTable, hasCreateTemplate, "SoftID", "PE_Soft");

            this.ConnSource.Close();
            this.ConnTarget.Close();
            this.ConnSourceTemp.Close();
        }

        private void ConvertContentSkin(DbCommand cmdSource, DbCommand cmdTarget, DataTable templateDataTable, DataTable hasCreateTemplate, string idFieldName, string tableName)
        {
            // Items are included only when some skin applies at the item, class or channel level.
            // Items with no skin keep the plain path written by InsertRecord.
            cmdSource.CommandText = @"SELECT A." + idFieldName + @",CH.DefaultSkinID,CL.DefaultItemSkin,A.SkinID,A.TemplateID,CH.ModuleType,A.ChannelID
 FROM " + tableName + @" A,PE_Class CL,PE_Channel CH
 WHERE A.ChannelID=CL.ChannelID AND CL.ChannelID=CH.ChannelID
 AND A.ClassID=CL.ClassID AND 
(CH.DefaultSkinID>0 OR CL.DefaultItemSkin>0 OR A.SkinID>0)";
            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    // Skin precedence is the item's own skin, then the class default item skin,
                    // then the channel default skin. The query guarantees that at least one of
                    // these is above zero.
                    int skinId = 0;
                    if (rdrSource.GetInt32("SkinID") > 0)
                    {
                        skinId = rdrSource.GetInt32("SkinID");
                    }
                    else if (rdrSource.GetInt32("DefaultItemSkin") > 0)
                    {
                        skinId = rdrSource.GetInt32("DefaultItemSkin");
                    }
                    else if (rdrSource.GetInt32("DefaultSkinID") > 0)
                    {
                        skinId = rdrSource.GetInt32("DefaultSkinID");
                    }
                    DataRow[] templateRows = null;
                    //内容所用的模板为默认模板
                    if (rdrSource.GetInt32("TemplateID") == 0)
                    {
                        templateRows = templateDataTable.Select("ChannelID=" + rdrSource.GetInt32("ChannelID") + " AND TemplateType=3 AND IsDefault=true");
                    }
                    else//选择某个模板
                    {
                        templateRows = templateDataTable.Select("TemplateID=" + rdrSource.GetInt32("TemplateID"));
                    }
                    if (templateRows.Length > 0)
                    {
                        string fileName = "/内容页模板/" + (string)templateRows[0]["TemplateName"] + "_Skin_" + skinId + ".html";
                        if (hasCreateTemplate.Select("TemplateID=" + (int)templateRows[0]["TemplateID"] + " AND SkinID=" + skinId).Length == 0)
                        {
                            m_LabelConverter.Template = (string)templateRows[0]["TemplateContent"];
                            m_LabelConverter.ModuleType = rdrSource.GetInt32("ModuleType");
                            m_LabelConverter.TemplateType = 2;
                            m_LabelConverter.ChannelId = rdrSource.GetInt32("ChannelID");
                            m_LabelConverter.SkinId = skinId;
                            m_LabelConverter.Convert();
                            string fileContent = m_LabelConverter.Template;

                            WriterFile((string)templateRows[0]["ProjectName"] + fileName, fileContent);
                            DataRow newRow = hasCreateTemplate.NewRow();
                            newRow["TemplateID"] = (int)templateRows[0]["TemplateID"];
                            newRow["SkinID"] = skinId;
                            hasCreateTemplate.Rows.Add(newRow);
                        }
                        int generalId = GetGeneralId(rdrSource.GetInt32(idFieldName), rdrSource.GetInt32("ModuleType"));

                        cmdTarget.CommandText = "Update PE_CommonModel SET TemplateFile='" + SqlEncode(fileName) + "' WHERE GeneralID=" + generalId;
                        cmdTarget.ExecuteNonQuery();
                    }
                }
            }
        }

        private int GetGeneralId(int infoId, int moduleType)
        {
            string[] tableNames = new string[] { "", "PE_Article", "PE_Soft", "PE_Photo", "PE_GuestBook", "PE_Product" };
            string[] idFieldNames = new string[] { "", "ArticleID", "SoftID", "PhotoID", "", "ProductID" };
            int generalId = 0;
            // Module types above 5 have no table here and keep a GeneralID of 0. Index 4 has an
            // empty ID field name, so its query text would have no column before "=".
            if (moduleType <= 5)
            {
                DbCommand cmdSourceTemp = ConnSourceTemp.CreateCommand();
                cmdSourceTemp.CommandText = "SELECT ChannelID FROM " + tableNames[moduleType] + " WHERE " + idFieldNames[moduleType] + "=" + infoId;
                object obj = cmdSourceTemp.ExecuteScalar();
                // The item is missing from the source copy, so 0 is returned and the later update
                // matches no GeneralID row.
                if (obj == null)
                {
                    return 0;
                }
                int channelId = (int)obj;

                // BinarySearch only gives correct results if the shared list is sorted by
                // ChannelID with the same comparer. When no match is found, a fresh relation for
                // that channel is used, carrying whatever ModelId its constructor gives.
                int modelIndex = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(channelId), new ChannelIDComparer());

                ChannelModelRelation channelModel = null;
                if (modelIndex < 0)
                {
                    channelModel = new ChannelModelRelation(channelId);
                }
                else
                {
                    channelModel = m_ChannelModelRelationList[modelIndex];
                }

                DbCommand cmdTarget = ConnTarget.CreateCommand();

                cmdTarget.CommandText = "SELECT GeneralId FROM PE_CommonModel WHERE ItemId=" + infoId
                    + " AND ModelId=" + channelModel.ModelId;
                try
                {
                    // A missing PE_CommonModel row or an unconvertible value gives 0, which makes
                    // the caller's update match nothing instead of stopping the run.
                    generalId = AbstractTable.CLng(cmdTarget.ExecuteScalar());
                }
                catch
                {
                    generalId = 0;
                }
            }

            return generalId;
        }


        #region 私有方法

        private static string SqlEncode(string value)
        {
            // Single quotes are doubled so that names containing quotes still form a valid literal
            // in the concatenated UPDATE statements.
            return value == null ? null : value.Replace("'", "''");
        }

        private void WriterFile(string fileName, string content)
        {
            // Writes go under website/Template/ in the base directory. fileName starts with the
            // project name followed by a relative path beginning with "/".
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "website/Template/" + fileName);
            FileInfo file = new FileInfo(filePath);
            //若上级目录不存在，那就创建
            if (!Directory.Exists(file.DirectoryName)) Directory.CreateDirectory(file.DirectoryName);
          
            FileStream fs = null;
            StreamWriter writer = null;
            try
            {
                // FileMode.Create truncates an existing file, so rerunning the upgrade replaces
                // earlier output. Any failure while writing is silently ignored.
                fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                writer = new StreamWriter(fs, System.Text.Encoding.GetEncoding("utf-8"));
                writer.AutoFlush = true;
                writer.Write(content);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 加载源数据库的统计信息
        /// </summary>
        private void InitClassMaxId()
        {
            
            DbCommand cmdSource = ConnSource.CreateCommand();
            cmdSource.CommandText = "SELECT max(ClassID) FROM PE_Class";

            ConnSource.Open();
            m_ClassMaxId = CLng(cmdSource.ExecuteScalar());
            // The value is published on the AppDomain so other table upgrades can apply the same
            // channel node offset. With an empty PE_Class table, CLng decides the value.
            AppDomain.CurrentDomain.SetData("ClassMaxId", m_ClassMaxId);
            ConnSource.Close();
        }

        protected void InitUpgrade()
        {
            ConnSource.Open();
            DbCommand cmdSource = ConnSource.CreateCommand();
            // SQL Server stores the flag as a bit compared with 1, while the other provider
            // compares with the literal true.
            if (SourceProvider == "System.Data.SqlClient")
            {
                cmdSource.CommandText = "SELECT TemplateProjectName FROM PE_TemplateProject WHERE IsDefault=1";
            }
            else
            {
                cmdSource.CommandText = "SELECT TemplateProjectName FROM PE_TemplateProject WHERE IsDefault=true";
            }
            // This cast is null when no project is marked default. In that case
            // UpdateTheTemplateFilePath never matches a project, and no default paths are
            // recorded.
            m_DefaultTemplateProject = (string)cmdSource.ExecuteScalar();
            AppDomain.CurrentDomain.SetData(DefaultTemplateProjectKey, m_DefaultTemplateProject);
            ConnSource.Close();
        }

        //插入记录
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            TemplateInfo templateInfo = new TemplateInfo();
            templateInfo.TemplateId = rdrSource.GetInt32("TemplateID");
            templateInfo.ChannelId = rdrSource.GetInt32("ChannelID");
            templateInfo.TemplateName = rdrSource.GetString("TemplateName");
            templateInfo.TemplateType = rdrSource.GetInt32("TemplateType");
            templateInfo.ProjectName = rdrSource.GetString("ProjectName");
            templateInfo.IsDefaultInProject = rdrSource.GetBoolean("IsDefaultInProject");
            templateInfo.IsDefault = rdrSource.GetBoolean("IsDefault");
            templateInfo.Deleted = rdrSource.GetBoolean("Deleted");
            templateInfo.ModuleType = rdrSource.GetInt32("ModuleType");

            m_TemplateInfoList.Add(templateInfo);


            //实际上要保存到文件夹中
            string templatePath = "Website/Template/" + rdrSource.GetString("ProjectName");

            string templateContent = rdrSource.GetUnHtmlDecodeString("TemplateContent");
            m_LabelConverter.Template = templateContent;
            m_LabelConverter.ModuleType = templateInfo.ModuleType;
            m_LabelConverter.TemplateType = templateInfo.TemplateType;
            m_LabelConverter.ChannelId = templateInfo.ChannelId;
            templateContent = m_LabelConverter.Convert();
            string templateTypeString = "";
            // Templates with ChannelID 0 are site-wide and use a different type-to-folder mapping.
            // For example, type 3 is the site search page here but the content page inside a
            // channel.
            if (templateInfo.ChannelId == 0)
            {
                switch (templateInfo.TemplateType)
                {
                    case 1:
                        templateTypeString = "首页模板/";
                        break;
                    case 3:
                        templateTypeString = "网站搜索页模板/";
                        break;
                    case 4:
                    case 22:
                        templateTypeString = "网站公告模板/";
                        break;
                    case 10:
                    case 11:
                        templateTypeString = "作者模板/";
                        break;
                    case 12:
                    case 13:
                        templateTypeString = "来源模板/";
                        break;
                    case 14:
                    case 15:
                        templateTypeString = "厂商模板/";
                        break;
                    case 16:
                    case 17:
                        templateTypeString = "品牌模板/";
                        break;
                    case 30:
                        templateTypeString = "全站专题页模板/";
                        break;
                    case 101:
                        templateTypeString = "自定义列表模板/";
                        break;
                    default:
                        templateTypeString = "其它模板/";
                        break;
                }
            }
            else
            {
                switch (templateInfo.TemplateType)
                {
                    case 1:
                        templateTypeString = "首页模板/";
                        break;
                    case 2:
                        templateTypeString = "栏目页模板/";
                        break;
                    case 3:
                        templateTypeString = "内容页模板/";
                        break;
                    case 4:
                    case 22:
                        templateTypeString = "专题页模板/";
                        break;
                    case 99:
                        templateTypeString = "问卷调查模板/";
                        break;
                    default:
                        templateTypeString = "其它模板/";
                        break;
                }
            }
            string templateFileName = "/" + templateTypeString + rdrSource.GetString("TemplateName") + ".html";
            string templateFileName2 = "";
            if (templateInfo.TemplateType == 2)
            {
                templateFileName2 = "/" + templateTypeString + rdrSource.GetString("TemplateName") + "_List.html";
                // Section templates store both file paths in one field, separated by "|". Readers
                // of TemplateFile must split on it.
                templateInfo.TemplateFile = templateFileName + "|" + templateFileName2;
            }
            else
            {
                templateInfo.TemplateFile = templateFileName;
            }

            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, templatePath + templateFileName);
            FileInfo file = new FileInfo(filePath);
            //若上级目录不存在，那就创建
            if (!Directory.Exists(file.DirectoryName)) Directory.CreateDirectory(file.DirectoryName);
          
            FileStream fs = null;
            StreamWriter writer = null;
            try
            {
                fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                writer = new StreamWriter(fs, System.Text.Encoding.GetEncoding("utf-8"));
                writer.AutoFlush = true;
                //若是栏目页
                if (templateInfo.TemplateType == 2)
                {
                    // The same "{$$$}" split as in the skin pass. The first part goes to the .html
                    // file and the second part goes to the _List.html file. The two file paths are
                    // recorded together in TemplateFile, joined by "|".
                    string[] splitFileString = templateContent.Split(new string[] { "{$$$}" }, 2, StringSplitOptions.None);
                    writer.Write(splitFileString[0]);

                    string filePath2 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, templatePath + templateFileName2);
                    fs = new FileStream(filePath2, FileMode.Create, FileAccess.Write);
                    writer = new StreamWriter(fs, System.Text.Encoding.GetEncoding("utf-8"));
                    writer.AutoFlush = true;
                    writer.Write(splitFileString[1]);

                }
                else
                {
                    writer.Write(templateContent);
                }
            }
            catch
            {
            }

            UpdateTheTemplateFilePath(cmdTarget, templateInfo, templateFileName, templateFileName2);
        }

        private void UpdateTheTemplateFilePath(DbCommand cmdTarget, TemplateInfo templateInfo, string fileName, string fileName2)
        {
            // Default paths are recorded only for templates in the default project, compared
            // without regard to case. Templates from other projects are written to disk only.
            if (string.Compare(m_DefaultTemplateProject, templateInfo.ProjectName, true) == 0)
            {
                int nodeId;
                switch (templateInfo.TemplateType)
                {
                    case 1:
                        //唯一的频道首页的模板要放到节点表中
                        if (templateInfo.IsDefault && templateInfo.ChannelId == 0)
                        {
                            // NodeID -2 holds the site home page, and it takes the default home
                            // template that belongs to no channel.
                            cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + SqlEncode(templateInfo.TemplateFile) + "' WHERE NodeID=-2";
                            cmdTarget.ExecuteNonQuery();
                        }
                        //频道的首页模板同样放到节点中
                        if (templateInfo.IsDefault && templateInfo.ChannelId != 0)
                        {
                            // Uses the same channel-node rule as the skin pass: largest ClassID
                            // plus ChannelID. Class nodes keep their own ClassID, so the offset
                            // keeps channel IDs from colliding with class IDs.
                            nodeId = m_ClassMaxId + templateInfo.ChannelId;
                            cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + SqlEncode(templateInfo.TemplateFile) + "' WHERE NodeID=" + nodeId;
                            cmdTarget.ExecuteNonQuery();
                        }
                        break;

                    case 2:
                        if (templateInfo.IsDefault)
                        {
                            nodeId = m_ClassMaxId + templateInfo.ChannelId;
                            cmdTarget.CommandText = "SELECT arrChildID FROM PE_Nodes WHERE NodeId=" + nodeId;
                            // arrChildID is a comma-separated list of node IDs that is placed
                            // directly into the IN clause. If it is empty or null, no update is
                            // made.
                            string arrChilId = (string)cmdTarget.ExecuteScalar();//取得节点集
                            if (!string.IsNullOrEmpty(arrChilId))
                            {
                                cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + SqlEncode(fileName) + "',ContainChildTemplateFile='" + SqlEncode(fileName2) + "' WHERE NodeID IN(" + arrChilId + ")";
                                cmdTarget.ExecuteNonQuery();
                            }
                        }
                        break;

                    case 3://设置该栏目下所有内容的默认模板相对路径
                        if (templateInfo.IsDefault)
                        {
                            if (templateInfo.ChannelId > 0)
                            {
                                int modelIndex = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(templateInfo.ChannelId), new ChannelIDComparer());
                                ChannelModelRelation channelModel = null;
                                if (modelIndex < 0)
                                {
                                    channelModel = new ChannelModelRelation(templateInfo.ChannelId);
                                }
                                else
                                {
                                    channelModel = m_ChannelModelRelationList[modelIndex];
                                }
                                nodeId = m_ClassMaxId + templateInfo.ChannelId;
                                cmdTarget.CommandText = "SELECT arrChildID FROM PE_Nodes WHERE NodeId=" + nodeId;
                                string arrChilId = (string)cmdTarget.ExecuteScalar();//取得节点集

                                // The channel's model takes the content template path even when
                                // the channel node has no child list.
                                cmdTarget.CommandText = "UPDATE PE_Model SET DefaultTemplateFile=N'"
                                    + SqlEncode(templateInfo.TemplateFile) + "' WHERE ModelID=" + channelModel.ModelId;
                                cmdTarget.ExecuteNonQuery();

                                if (!string.IsNullOrEmpty(arrChilId))
                                {
                                    // Empty entries are dropped, so trailing or doubled commas do
                                    // not produce an invalid NodeID.
                                    string[] nodeIdArray = arrChilId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string nId in nodeIdArray)
                                    {
                                        cmdTarget.CommandText = "UPDATE PE_Nodes_Model_Template SET DefaultTemplateFile=N'"
                                                    + SqlEncode(templateInfo.TemplateFile) + "' WHERE NodeID=" + nId + " AND ModelID=" + channelModel.ModelId;
                                        cmdTarget.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }



        #endregion
    }
}
