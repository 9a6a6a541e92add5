/*
 * Moves page templates from the source PE_Template table into template files: each template's
 * content goes through LabelConverter and is written as an HTML file under
 * Website/Template/<project>/. For templates of the default project, the matching node, model and
 * per-node-model rows in the target then get that file path. Upgrade first reads the highest
 * source ClassID and the default project name, takes the channel-to-model list from AppDomain
 * data, and then runs the base Upgrade, for which InsertRecord handles each source row. After
 * that, DealWithTheSkinCSS writes skin-specific copies for channels, classes and content items
 * that have a skin, and points their paths at those copies.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace UpgradeDatabase
{
    /// <summary>
    /// 模板升级
    /// </summary>
    public class TemplateTable : AbstractTable
    {
        /// <summary>
        /// 默认模板方案
        /// </summary>
        public const string DefaultTemplateProjectKey = "DefaultTemplateProject";
        /// <summary>
        /// 模板信息列表
        /// </summary>
        protected List<TemplateInfo> m_TemplateInfoList;
        /// <summary>
        /// 默认模板方案名
        /// </summary>
        protected string m_DefaultTemplateProject;

        /// <summary>
        /// 标签转换器
        /// </summary>
        private LabelConverter m_LabelConverter;

        /// <summary>
        /// 类级主元素的最大值
        /// </summary>
        private int m_ClassMaxId = -1;

        /// <summary>
        /// 模型与栏目关系列表
        /// </summary>
        List<ChannelModelRelation> m_ChannelModelRelationList;

        /// <summary>
        /// 构造方法
        /// </summary>
        public TemplateTable()
        {
            m_TemplateInfoList = new List<TemplateInfo>();
        }

        /// <summary>
        /// 新表名
        /// </summary>
        public override string NewTableName
        {
            get
            {
                return "PE_Template";
            }
        }

        /// <summary>
        /// 记录计数的命令文本
        /// </summary>
        protected override string CountCommandText
        {
            get
            {
                return "SELECT COUNT(*) FROM PE_Template";
            }
        }

        /// <summary>
        /// 查找记录的命令文本
        /// </summary>
        protected override string SelectCommandText
        {
            get
            {
                // The LEFT JOIN adds the channel's ModuleType, which InsertRecord reads, while
                // keeping templates that have no matching PE_Channel row. Ordering by TemplateID
                // fixes the sequence in which templates are handled.
                return "SELECT PE_Template.*,PE_Channel.ModuleType FROM PE_Template " +
                        "LEFT JOIN PE_Channel ON PE_Template.ChannelID=PE_Channel.ChannelID " +
                        " ORDER BY PE_Template.TemplateID";
            }
        }

        /// <summary>
        /// 执行升级
        /// </summary>
        /// <returns>成功返回true失败返回false</returns>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级模板....\r\n");

            // The converter gets the temporary source connection before any conversion runs.
            m_LabelConverter = new LabelConverter();
            m_LabelConverter.ConnSourceTemp = ConnSourceTemp;

            // Both initializers must run before base.Upgrade. InsertRecord's path updates need
            // m_ClassMaxId to compute channel node IDs, and m_DefaultTemplateProject to decide
            // which templates touch the target.
            InitClassMaxId();
            InitUpgrade();

            // GetData returns null when nothing was stored under this key, so the list has to be
            // placed there before this upgrade runs. UpdateTheTemplateFilePath and GetGeneralId
            // both search it.
            m_ChannelModelRelationList = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");

            base.Upgrade();

            // Skin handling comes after the base pass because it overwrites DefaultTemplateFile
            // and TemplateFile values written there with paths to the skin-specific copies.
            DealWithTheSkinCSS();

            // Returns true whenever it gets this far. An exception thrown by a database call above
            // leaves the method before this point.
            return true;
        }

        /// <summary>
        /// 处理模板的皮肤与CSS
        /// </summary>
        private void DealWithTheSkinCSS()
        {
            // Holds each (TemplateID, SkinID) pair whose copy has been written in the class and
            // content passes. A template shared by many classes or items with the same skin is
            // then converted and written once, while each class or item still gets its path
            // updated.
            DataTable hasCreateTemplate = new DataTable();
            hasCreateTemplate.Columns.Add("TemplateID", typeof(Int32));
            hasCreateTemplate.Columns.Add("SkinID", typeof(Int32));

            // All three connections stay open for the whole method: ConnSource feeds the readers,
            // ConnTarget runs the path updates, and ConnSourceTemp serves GetGeneralId while a
            // reader on ConnSource is still open.
            ConnSource.Open();
            ConnTarget.Open();
            ConnSourceTemp.Open();

            DbCommand cmdSource = ConnSource.CreateCommand();
            DbCommand cmdTarget = ConnTarget.CreateCommand();

            // Every source template is loaded into memory first. Later passes can then find
            // templates with DataTable.Select instead of querying the source while a reader on it
            // is open.
            DataTable templateDataTable = new DataTable();
            templateDataTable.Columns.Add("TemplateID", typeof(Int32));
            templateDataTable.Columns.Add("ChannelID", typeof(Int32));
            templateDataTable.Columns.Add("TemplateName", typeof(String));
            templateDataTable.Columns.Add("TemplateType", typeof(Int32));
            templateDataTable.Columns.Add("TemplateContent", typeof(String));
            templateDataTable.Columns.Add("IsDefault", typeof(Boolean));
            templateDataTable.Columns.Add("ProjectName", typeof(String));
            templateDataTable.Columns.Add("IsDefaultInProject", typeof(Boolean));
            templateDataTable.Columns.Add("Deleted", typeof(Boolean));
            cmdSource.CommandText = "SELECT * FROM PE_Template";

            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    DataRow newRow = templateDataTable.NewRow();
                    newRow["TemplateID"] = rdrSource.GetInt32("TemplateID");
                    newRow["ChannelID"] = rdrSource.GetInt32("ChannelID");
                    newRow["TemplateName"] = rdrSource.GetString("TemplateName");
                    newRow["TemplateType"] = rdrSource.GetInt32("TemplateType");
                    // Content is read with GetUnHtmlDecodeString, as in InsertRecord, so skin
                    // copies start from the same text as the base files.
                    newRow["TemplateContent"] = rdrSource.GetUnHtmlDecodeString("TemplateContent");
                    newRow["IsDefault"] = rdrSource.GetBoolean("IsDefault");
                    newRow["ProjectName"] = rdrSource.GetString("ProjectName");
                    newRow["IsDefaultInProject"] = rdrSource.GetBoolean("IsDefaultInProject");
                    newRow["Deleted"] = rdrSource.GetBoolean("Deleted");
                    templateDataTable.Rows.Add(newRow);
                }
            }

            String newFileName, fileName, listFileName, content;
            // Channel pass, limited to channels with a default skin. A Template_Index of 0 means
            // the channel's default home template (TemplateType 1 with IsDefault); any other value
            // is taken as a TemplateID.
            cmdSource.CommandText = "SELECT * FROM PE_Channel WHERE DefaultSkinID>0";
            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    DataRow[] rows;
                    if (rdrSource.GetInt32("Template_Index") == 0)
                    {
                        rows = templateDataTable.Select("ChannelID=" + rdrSource.GetInt32("ChannelID") + " AND TemplateType=1 AND IsDefault=true");
                    }
                    else
                    {
                        rows = templateDataTable.Select("TemplateID=" + rdrSource.GetInt32("Template_Index"));
                    }
                    // A channel whose template is not found is skipped and keeps whatever path the
                    // base pass wrote.
                    if (rows.Length > 0)
                    {
                        m_LabelConverter.Template = (String)rows[0]["TemplateContent"];
                        m_LabelConverter.ModuleType = rdrSource.GetInt32("ModuleType");
                        m_LabelConverter.TemplateType = 1;
                        m_LabelConverter.ChannelId = rdrSource.GetInt32("ChannelID");
                        m_LabelConverter.SkinId = rdrSource.GetInt32("DefaultSkinID");
                        m_LabelConverter.Convert();

                        content = m_LabelConverter.Template;
                        // The copy is named after the template and the skin. For example, template
                        // Index with skin 3 becomes /首页模板/Index_Skin_3.html inside the template's
                        // project folder.
                        newFileName = "/首页模板/" + (String)rows[0]["TemplateName"] + "_Skin_" + rdrSource.GetInt32("DefaultSkinID") + ".html";

                        WriterFile((String)rows[0]["ProjectName"] + newFileName, content);

                        // Channel node ID = m_ClassMaxId + ChannelID, the same numbering
                        // UpdateTheTemplateFilePath uses.
                        Int32 id = m_ClassMaxId + rdrSource.GetInt32("ChannelID");
                        cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + EscapeSqlString(newFileName) + "' WHERE NodeID=" + id.ToString();
                        cmdTarget.ExecuteNonQuery();
                    }
                }
            }

            // Class pass, for classes whose own SkinID or whose channel's DefaultSkinID is
            // positive. The class skin wins over the channel's, and the query's filter means one
            // of them is always positive.
            cmdSource.CommandText = "SELECT PE_Class.ClassID,PE_Class.TemplateID,PE_Channel.ChannelID,PE_Channel.ModuleType,PE_Channel.DefaultSkinID,PE_Class.SkinID FROM PE_Class,PE_Channel WHERE PE_Channel.ChannelID=PE_Class.ChannelID AND (PE_Channel.DefaultSkinID>0 OR PE_Class.SkinID>0)";
            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    Int32 skinId = 0;
                    if (rdrSource.GetInt32("SkinID") > 0)
                    {
                        skinId = rdrSource.GetInt32("SkinID");
                    }
                    else if (rdrSource.GetInt32("DefaultSkinID") > 0)
                    {
                        skinId = rdrSource.GetInt32("DefaultSkinID");
                    }

                    DataRow[] rows;
                    // A TemplateID of 0 selects the channel's default column template
                    // (TemplateType 2); any other value selects the class's own template.
                    if (rdrSource.GetInt32("TemplateID") == 0)
                    {
                        rows = templateDataTable.Select("ChannelID=" + rdrSource.GetInt32("ChannelID") + " AND TemplateType=2 AND IsDefault=true");
                    }
                    else
                    {
                        rows = templateDataTable.Select("TemplateID=" + rdrSource.GetInt32("TemplateID"));
                    }
                    if (rows.Length > 0)
                    {
                        // Both names are built before the duplicate check. Every matching class
                        // must have its node updated, even when the files were already written for
                        // an earlier class with the same template and skin.
                        fileName = "/栏目页模板/" + (String)rows[0]["TemplateName"] + "_Skin_" + skinId + ".html";
                        listFileName = "/栏目页模板/" + (String)rows[0]["TemplateName"] + "_Skin_" + skinId + "_List.html";

                        // Conversion and writing happen only for the first class with this
                        // (TemplateID, SkinID) pair.
                        if (hasCreateTemplate.Select("TemplateID=" + (Int32)rows[0]["TemplateID"] + " AND SkinID=" + skinId).Length <= 0)
                        {
                            m_LabelConverter.Template = (String)rows[0]["TemplateContent"];
                            m_LabelConverter.ModuleType = rdrSource.GetInt32("ModuleType");
                            m_LabelConverter.TemplateType = 2;
                            m_LabelConverter.ChannelId = rdrSource.GetInt32("ChannelID");
                            m_LabelConverter.SkinId = skinId;
                            m_LabelConverter.Convert();

                            content = m_LabelConverter.Template;

                            // Split at the first "{$$$}": the part before goes to the page file,
                            // everything after it to the _List file, which is left empty without
                            // the marker, as in InsertRecord.
                            String[] words = content.Split(new String[] { "{$$$}" }, 2, StringSplitOptions.None);

                            WriterFile((String)rows[0]["ProjectName"] + fileName, words[0]);
                            WriterFile((String)rows[0]["ProjectName"] + listFileName, words.Length > 1 ? words[1] : "");

                            DataRow newRow = hasCreateTemplate.NewRow();
                            newRow["TemplateID"] = (Int32)rows[0]["TemplateID"];
                            newRow["SkinID"] = skinId;
                            hasCreateTemplate.Rows.Add(newRow);
                        }

                        // Class nodes use their ClassID as NodeID, unlike channel nodes, and
                        // receive both the page file and the list file.
                        Int32 classID = rdrSource.GetInt32("ClassID");
                        cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + EscapeSqlString(fileName)
                                                                + "',ContainChildTemplateFile='" + EscapeSqlString(listFileName) + "' WHERE NodeID=" + classID.ToString();
                        cmdTarget.ExecuteNonQuery();
                    }
                }
            }

            // Content items in PE_Article, PE_Photo and PE_Soft, each passed with its ID column
            // name. These calls share hasCreateTemplate with the class pass.
            ConvertContentSkin(cmdSource, cmdTarget, templateDataTable, hasCreateTemplate, "ArticleID", "PE_Article");
            ConvertContentSkin(cmdSource, cmdTarget, templateDataTable, hasCreateTemplate, "PhotoID", "PE_Photo");
            ConvertContentSkin(cmdSource, cmdTarget, templateDataTable, hasCreateTemplate, "SoftID", "PE_Soft");

            ConnSource.Close();
            ConnTarget.Close();
            ConnSourceTemp.Close();
        }

        /// <summary>
        /// 转换内容页的皮肤
        /// </summary>
        /// <param name="cmdSource">源命令对象</param>
        /// <param name="cmdTarget">目标命令对象</param>
        /// <param name="templateDataTable">模板表</param>
        /// <param name="hasCreateTemplate">已经创建的模板文件的表</param>
        /// <param name="idFieldName">ID字段名</param>
        /// <param name="tableName">表名</param>
        private void ConvertContentSkin(DbCommand cmdSource, DbCommand cmdTarget, DataTable templateDataTable, DataTable hasCreateTemplate, String idFieldName, String tableName)
        {
            // Joins each item to its class and channel and keeps only items where the item, the
            // class or the channel has a skin. The channel's ModuleType and the item's ChannelID
            // are fetched for the template lookup and for GetGeneralId.
            cmdSource.CommandText = "SELECT A." + idFieldName + @",CH.DefaultSkinID,CL.DefaultItemSkin,A.SkinID,A.TemplateID,CH.ModuleType,A.ChannelID
 FROM " + tableName + @" A,PE_Class CL,PE_Channel CH
 WHERE A.ChannelID=CL.ChannelID AND CL.ChannelID=CH.ChannelID
 AND A.ClassID=CL.ClassID AND 
(CH.DefaultSkinID>0 OR CL.DefaultItemSkin>0 OR A.SkinID>0)";

            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                    // Skin precedence is the item's SkinID, then the class's DefaultItemSkin, then
                    // the channel's DefaultSkinID. For example, values 0, 4 and 2 give skin 4. The
                    // WHERE clause makes at least one of them positive.
                    Int32 skinId = 0;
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

                    DataRow[] rows;
                    // A TemplateID of 0 falls back to the channel's default content template
                    // (TemplateType 3).
                    if (rdrSource.GetInt32("TemplateID") == 0)
                    {
                        rows = templateDataTable.Select("ChannelID=" + rdrSource.GetInt32("ChannelID") + " AND TemplateType=3 AND IsDefault=true");
                    }
                    else
                    {
                        rows = templateDataTable.Select("TemplateID=" + rdrSource.GetInt32("TemplateID"));
                    }
                    if (rows.Length > 0)
                    {
                        // The file name is built outside the duplicate check so that every item's
                        // row is updated, including items whose copy was already written.
                        String content, fileName = "/内容页模板/" + (String)rows[0]["TemplateName"] + "_Skin_" + skinId + ".html";
                        if (hasCreateTemplate.Select("TemplateID=" + (Int32)rows[0]["TemplateID"] + " AND SkinID=" + skinId).Length <= 0)
                        {
                            m_LabelConverter.Template = (String)rows[0]["TemplateContent"];
                            m_LabelConverter.ModuleType = rdrSource.GetInt32("ModuleType");
                            m_LabelConverter.TemplateType = 3;
                            m_LabelConverter.ChannelId = rdrSource.GetInt32("ChannelID");
                            m_LabelConverter.SkinId = skinId;
                            m_LabelConverter.Convert();

                            content = m_LabelConverter.Template;

                            WriterFile((String)rows[0]["ProjectName"] + fileName, content);

                            DataRow newRow = hasCreateTemplate.NewRow();
                            newRow["TemplateID"] = (Int32)rows[0]["TemplateID"];
                            newRow["SkinID"] = skinId;
                            hasCreateTemplate.Rows.Add(newRow);
                        }

                        // Items are addressed in the target by GeneralID, looked up from the
                        // item's ID and the channel's ModuleType. When GetGeneralId returns 0, the
                        // UPDATE targets GeneralID=0.
                        Int32 id = GetGeneralId(rdrSource.GetInt32(idFieldName), rdrSource.GetInt32("ModuleType"));
                        cmdTarget.CommandText = "Update PE_CommonModel SET TemplateFile='" + EscapeSqlString(fileName) + "' WHERE GeneralID=" + id.ToString();
                        cmdTarget.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 获得独立ID
        /// </summary>
        /// <param name="infoId">信息ID</param>
        /// <param name="moduleType">模型类型</param>
        /// <returns>返回独立ID</returns>
        private Int32 GetGeneralId(Int32 infoId, Int32 moduleType)
        {
            // Both arrays are indexed by ModuleType: 1 article, 2 soft, 3 photo, 4 guestbook, 5
            // product. Each table is paired with its ID column at the same index.
            String[] tableNames = new String[6] { "", "PE_Article", "PE_Soft", "PE_Photo", "PE_GuestBook", "PE_Product" };
            String[] idNames = new String[6] { "", "ArticleID", "SoftID", "PhotoID", "", "ProductID" };
            Int32 generalId = 0;
            // Module types above 5 skip the lookups and return 0.
            if (moduleType <= 5)
            {
                // Reads through ConnSourceTemp, which the caller has opened, because ConnSource
                // already carries the caller's open reader.
                DbCommand cmd = ConnSourceTemp.CreateCommand();

                cmd.CommandText = "SELECT ChannelID FROM " + tableNames[moduleType] + " WHERE " + idNames[moduleType] + "=" + infoId;

                Object value = cmd.ExecuteScalar();

                // ExecuteScalar returns null when no item row matches, and the result is then 0.
                if (value == null)
                {
                    return 0;
                }

                // The cast expects ChannelID to come back boxed as an Int32.
                Int32 channelId = (Int32)value;

                // The channel determines the model. A channel absent from the list gets a relation
                // built from its ID alone.
                Int32 index = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(channelId), new ChannelIDComparer());
                ChannelModelRelation channelModelRelation = null;
                if (index < 0)
                {
                    channelModelRelation = new ChannelModelRelation(channelId);
                }
                else
                {
                    channelModelRelation = m_ChannelModelRelationList[index];
                }
                cmd = ConnTarget.CreateCommand();

                // PE_CommonModel rows are matched by the item's original ID plus its model. For
                // example, article 57 in a channel mapped to model 1 reads ItemId=57 AND
                // ModelId=1.
                cmd.CommandText = "SELECT GeneralId FROM PE_CommonModel WHERE ItemId=" + infoId + " AND ModelId=" + channelModelRelation.ModelId;

                // Any failure in this lookup or in its conversion yields 0 instead of an
                // exception.
                try
                {
                    generalId = CLng(cmd.ExecuteScalar());
                }
                catch
                {
                    generalId = 0;
                }
            }
            return generalId;
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="fileName">相对网站模板路径</param>
        /// <param name="content">内容</param>
        private void WriterFile(String fileName, String content)
        {
            // Resolved under "Website/Template/" in the application base directory; the caller's
            // name already starts with the project folder, e.g. "Proj" + "/首页模板/Main_Skin_3.html".
            String pathName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Website/Template/" + fileName);
            // Missing folders, such as a project's folder for skin copies, are created first,
            // because FileStream does not create directories.
            FileInfo thisFileInfo = new FileInfo(pathName);

            if (!Directory.Exists(thisFileInfo.DirectoryName))
            {
                Directory.CreateDirectory(thisFileInfo.DirectoryName);
            }

            FileStream thisStream = null;
            StreamWriter thisWriter = null;
            try
            {
                // FileMode.Create replaces an existing file, so running the upgrade again
                // overwrites earlier output. Errors are swallowed, which can leave the file
                // missing or partial while the caller carries on.
                thisStream = new FileStream(pathName, FileMode.Create, FileAccess.Write);

                thisWriter = new StreamWriter(thisStream, Encoding.GetEncoding("utf-8"));
                thisWriter.AutoFlush = true;
                thisWriter.Write(content);
            }
            catch { }
            finally
            {
                // Closing releases the file, which stays locked while its stream is open.
                if (thisWriter != null) thisWriter.Close();
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">原字符串</param>
        /// <returns>转义后的字符串</returns>
        private static String EscapeSqlString(String value)
        {
            // Doubling single quotes keeps a value inside its SQL literal, so Tom's_Skin_1.html
            // becomes Tom''s_Skin_1.html. Null stays null, which string concatenation then treats
            // as empty.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 初始化类级别ID
        /// </summary>
        private void InitClassMaxId()
        {
            // Opens and closes ConnSource itself, so it has to be called while that connection is
            // closed.
            DbCommand cmdSource = ConnSource.CreateCommand();
            cmdSource.CommandText = "SELECT max(ClassID) FROM PE_Class";

            ConnSource.Open();

            m_ClassMaxId = CLng(cmdSource.ExecuteScalar());

            // Published in AppDomain data under ClassMaxId, so other code in the process can use
            // the same channel node numbering.
            AppDomain.CurrentDomain.SetData("ClassMaxId", m_ClassMaxId);

            ConnSource.Close();
        }

        /// <summary>
        /// 执行升级前初始化
        /// </summary>
        protected void InitUpgrade()
        {
            ConnSource.Open();
            DbCommand cmdSource = ConnSource.CreateCommand();

            // The SQL Server provider compares the flag with 1; any other provider gets the
            // literal true.
            if (SourceProvider == "System.Data.SqlClient")
            {
                cmdSource.CommandText = "SELECT TemplateProjectName FROM PE_TemplateProject WHERE IsDefault=1";
            }
            else
            {
                cmdSource.CommandText = "SELECT TemplateProjectName FROM PE_TemplateProject WHERE IsDefault=true";
            }

            // If no project is marked as default, ExecuteScalar returns null and
            // m_DefaultTemplateProject is null.
            m_DefaultTemplateProject = (String)cmdSource.ExecuteScalar();
            AppDomain.CurrentDomain.SetData(TemplateTable.DefaultTemplateProjectKey, m_DefaultTemplateProject);
            ConnSource.Close();
        }

        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="cmdTarget">目标数据库命令对象</param>
        /// <param name="rdrSource">数据源读取器对象</param>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // Expects the reader to expose the columns of SelectCommandText, including ModuleType
            // from the joined PE_Channel row.
            TemplateInfo thisTemplateInfo = new TemplateInfo();
            thisTemplateInfo.TemplateId = rdrSource.GetInt32("TemplateID");
            thisTemplateInfo.ChannelId = rdrSource.GetInt32("ChannelID");
            thisTemplateInfo.TemplateName = rdrSource.GetString("TemplateName");
            thisTemplateInfo.TemplateType = rdrSource.GetInt32("TemplateType");
            thisTemplateInfo.ProjectName = rdrSource.GetString("ProjectName");
            thisTemplateInfo.IsDefaultInProject = rdrSource.GetBoolean("IsDefaultInProject");
            thisTemplateInfo.IsDefault = rdrSource.GetBoolean("IsDefault");
            thisTemplateInfo.Deleted = rdrSource.GetBoolean("Deleted");
            thisTemplateInfo.ModuleType = rdrSource.GetInt32("ModuleType");
            m_TemplateInfoList.Add(thisTemplateInfo);

            // rootPath is relative and is resolved later against the application base directory.
            String rootPath = @"Website/Template/" + rdrSource.GetString("ProjectName");
            String content = rdrSource.GetUnHtmlDecodeString("TemplateContent");

            // SkinId is not set here. Skin-specific copies are produced later by
            // DealWithTheSkinCSS.
            m_LabelConverter.Template = content;
            m_LabelConverter.ModuleType = thisTemplateInfo.ModuleType;
            m_LabelConverter.TemplateType = thisTemplateInfo.TemplateType;
            m_LabelConverter.ChannelId = thisTemplateInfo.ChannelId;
            content = m_LabelConverter.Convert();

            String prixPath = "", fileName, listFileName;

            // The folder depends on scope. ChannelId 0 means a site-wide template and uses the
            // first mapping of TemplateType values; any other channel uses the second. Types not
            // listed in either mapping go to the other-templates folder.
            if (thisTemplateInfo.ChannelId == 0)
            {
                switch (thisTemplateInfo.TemplateType)
                {
                    case 1:
                        prixPath = @"首页模板/";
                        break;
                    case 3:
                        prixPath = @"网站搜索页模板/";
                        break;
                    case 4:
                    case 22:
                        prixPath = @"网站公告模板/";
                        break;
                    case 10:
                    case 11:
                        prixPath = @"作者模板/";
                        break;
                    case 12:
                    case 13:
                        prixPath = @"来源模板/";
                        break;
                    case 14:
                    case 15:
                        prixPath = @"厂商模板/";
                        break;
                    case 16:
                    case 17:
                        prixPath = @"品牌模板/";
                        break;
                    case 30:
                        prixPath = @"全站专题页模板/";
                        break;
                    case 101:
                        prixPath = @"自定义列表模板/";
                        break;
                    default:
                        prixPath = @"其它模板/";
                        break;
                }
            }
            else
            {
                switch (thisTemplateInfo.TemplateType)
                {
                    case 1:
                        prixPath = @"首页模板/";
                        break;
                    case 2:
                        prixPath = @"栏目页模板/";
                        break;
                    case 3:
                        prixPath = @"内容页模板/";
                        break;
                    case 4:
                    case 22:
                        prixPath = @"专题页模板/";
                        break;
                    case 99:
                        prixPath = @"问卷调查模板/";
                        break;
                    default:
                        prixPath = @"其它模板/";
                        break;
                }
            }
            fileName = "/" + prixPath + rdrSource.GetString("TemplateName") + ".html";
            listFileName = "";
            if (thisTemplateInfo.TemplateType == 2)
            {
                listFileName = "/" + prixPath + rdrSource.GetString("TemplateName") + "_List.html";
                thisTemplateInfo.TemplateFile = fileName + "|" + listFileName;
            }
            else
            {
                thisTemplateInfo.TemplateFile = fileName;
            }

            // The full path is BaseDirectory + Website/Template/<ProjectName> + fileName, the same
            // layout WriterFile produces.
            String pathName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rootPath + fileName);
            FileInfo thisFileInfo = new FileInfo(pathName);

            if (!Directory.Exists(thisFileInfo.DirectoryName))
            {
                Directory.CreateDirectory(thisFileInfo.DirectoryName);
            }

            FileStream thisStream = null;
            StreamWriter thisWriter = null;
            try
            {
                thisStream = new FileStream(pathName, FileMode.Create, FileAccess.Write);

                thisWriter = new StreamWriter(thisStream, Encoding.GetEncoding("utf-8"));
                thisWriter.AutoFlush = true;
                // Column templates are split at the first "{$$$}" into page and list files;
                // without the marker, reading words[1] throws, the catch swallows it, and the list
                // file is left empty.
                if (thisTemplateInfo.TemplateType == 2)
                {
                    String[] words = content.Split(new String[] { "{$$$}" }, 2, StringSplitOptions.None);
                    thisWriter.Write(words[0]);
                    // The page writer is closed here because the finally block closes only the
                    // writer held at the end, which is the list file's.
                    thisWriter.Close();

                    String listPathName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rootPath + listFileName);
                    thisStream = new FileStream(listPathName, FileMode.Create, FileAccess.Write);

                    thisWriter = new StreamWriter(thisStream, Encoding.GetEncoding("utf-8"));
                    thisWriter.AutoFlush = true;
                    thisWriter.Write(words[1]);
                }
                else
                {
                    thisWriter.Write(content);
                }
            }
            catch { }
            finally
            {
                // Closing releases the file, which stays locked while its stream is open.
                if (thisWriter != null) thisWriter.Close();
            }

            // Runs even when the file write failed, because the catch above only swallows the
            // error.
            UpdateTheTemplateFilePath(cmdTarget, thisTemplateInfo, fileName, listFileName);
        }


        /// <summary>
        /// 更新模板文件路径
        /// </summary>
        /// <param name="cmdTarget">目标数据库命令对象</param>
        /// <param name="templateInfo">模板信息</param>
        /// <param name="fileName">模板文件名</param>
        /// <param name="listFileName">列表模板文件名</param>
        private void UpdateTheTemplateFilePath(DbCommand cmdTarget, TemplateInfo templateInfo, String fileName, String listFileName)
        {
            // Only templates of the default project touch the target. The match ignores case, so
            // Default equals default.
            if (String.Compare(m_DefaultTemplateProject, templateInfo.ProjectName, true) == 0)
            {
                switch (templateInfo.TemplateType)
                {
                    // Home templates: a default site-wide one goes to node -2, and a default
                    // channel one goes to the channel node m_ClassMaxId + ChannelId.
                    case 1:
                        if (templateInfo.IsDefault && templateInfo.ChannelId == 0)
                        {
                            cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + EscapeSqlString(templateInfo.TemplateFile) + "' WHERE NodeID=-2";
                            cmdTarget.ExecuteNonQuery();
                        }
                        if (templateInfo.IsDefault && templateInfo.ChannelId != 0)
                        {
                            Int32 id = m_ClassMaxId + templateInfo.ChannelId;
                            cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + EscapeSqlString(templateInfo.TemplateFile) + "' WHERE NodeID=" + id.ToString();
                            cmdTarget.ExecuteNonQuery();
                        }
                        break;
                    case 2:
                        // A default column template applies to every node listed in the channel
                        // node's arrChildID, a comma-separated ID list placed directly into
                        // IN(...). Both the page file and the list file are set.
                        if (templateInfo.IsDefault)
                        {
                            Int32 channelNodeId = m_ClassMaxId + templateInfo.ChannelId;
                            cmdTarget.CommandText = "SELECT arrChildID FROM PE_Nodes WHERE NodeId=" + channelNodeId.ToString();
                            String arrChildId = (String)cmdTarget.ExecuteScalar();

                            // A null or empty child list leaves all nodes unchanged.
                            if (!String.IsNullOrEmpty(arrChildId))
                            {
                                cmdTarget.CommandText = "Update PE_Nodes SET DefaultTemplateFile='" + EscapeSqlString(fileName)
                                                                + "',ContainChildTemplateFile='" + EscapeSqlString(listFileName) + "' WHERE NodeID IN(" + arrChildId + ")";
                                cmdTarget.ExecuteNonQuery();
                            }
                        }
                        break;
                    case 3:
                        // A default content template of a channel becomes its model's
                        // DefaultTemplateFile and is also set for each child node and model pair
                        // in PE_Nodes_Model_Template.
                        if (templateInfo.IsDefault && templateInfo.ChannelId > 0)
                        {
                            Int32 index = m_ChannelModelRelationList.BinarySearch(new ChannelModelRelation(templateInfo.ChannelId), new ChannelIDComparer());
                            ChannelModelRelation channelModelRelation = null;
                            if (index < 0)
                            {
                                channelModelRelation = new ChannelModelRelation(templateInfo.ChannelId);
                            }
                            else
                            {
                                channelModelRelation = m_ChannelModelRelationList[index];
                            }

                            Int32 channelNodeId = m_ClassMaxId + templateInfo.ChannelId;
                            cmdTarget.CommandText = "SELECT arrChildID FROM PE_Nodes WHERE NodeId=" + channelNodeId.ToString();
                            String arrChildId = (String)cmdTarget.ExecuteScalar();

                            cmdTarget.CommandText = "UPDATE PE_Model SET DefaultTemplateFile=N'" +
                                                     EscapeSqlString(templateInfo.TemplateFile) + "' WHERE ModelID=" + channelModelRelation.ModelId;

                            cmdTarget.ExecuteNonQuery();

                            if (!String.IsNullOrEmpty(arrChildId))
                            {
                                // For example, arrChildID 5,7,9 yields three updates; empty
                                // entries from stray commas are dropped.
                                String[] list = arrChildId.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (String s in list)
                                {
                                    cmdTarget.CommandText = "UPDATE PE_Nodes_Model_Template SET DefaultTemplateFile=N'" +
                                                             EscapeSqlString(templateInfo.TemplateFile) + "' WHERE NodeID=" + s + " AND ModelID=" + channelModelRelation.ModelId;

                                    cmdTarget.ExecuteNonQuery();
                                }
                            }
                        }
                        break;
                }
            }
        }
    }
}
