/*
 * Converts each legacy channel in the source database into a content model in the target PE_Model
 * table. For each new model it also creates a content table and writes a content-page label
 * configuration file to disk, and it records which model every channel maps to. Upgrade runs the
 * steps in order: clear the target, read the default template project, run the base upgrade pass
 * over PE_Channel rows (which reach this class through InsertRecord), then run the embedded model
 * script, add shop-channel relations and rebuild node-to-model links. Instance fields carry state
 * between InsertRecord calls: the running model ID, the relation list, the shop channel IDs, and
 * the current module type and name that PredicateItemName reads. The final relation list is sorted
 * by channel ID and stored in AppDomain data under ChannelModelRelationListKey.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Collections.ObjectModel;

using DradeZo.Enumerations;
using DradeZo.Model.CommonModel;
using DradeZo.SqlServerDal.Contents;
using FieldInfo = DradeZo.Model.CommonModel.FieldInfo;

namespace UpgradeDatabase
{
    /// <summary>
    /// 频道表升级类，根据旧频道升级为新的模型
    /// </summary>
    /// <remarks>结果保存在AppDomain数据集中
    /// key为ChannelModelRelationListKey
    /// </remarks>
    public class ChannelFieldToModelTable : AbstractTable
    {
        #region 成员
        /// <summary>
        /// AppDomain data key under which Upgrade publishes the sorted
        /// List&lt;ChannelModelRelation&gt;. Later steps must read it with this exact string.
        /// </summary>
        public const string ChannelModelRelationListKey = "ChannelModelRelationList_Key";

        /// <summary>
        /// One entry per migrated channel. A channel without custom fields can share the ModelId of
        /// an earlier entry. Shop channels are appended only after the base pass, in
        /// UpdateShopModel.
        /// </summary>
        private List<ChannelModelRelation> m_ChannelModelRelationList;

        /// <summary>
        /// 原商城频道ID列表
        /// </summary>
        private List<int> m_ShopChannel;

        /// <summary>
        /// 默认模板方案名
        /// </summary>
        private string m_DefaultTemplateProject;

        /// <summary>
        /// 用来生成模型的内容页标签名
        /// </summary>
        private string m_CurrentItemName = "";

        /// <summary>
        /// Module type of the row InsertRecord is handling. It is set before List.Find so that
        /// PredicateItemName can compare against it.
        /// </summary>
        private int m_CurrentModuleType = 0;

        /// <summary>
        /// Last model ID handed out in InsertRecord. PE_Model is emptied in ClearTable, so channel
        /// models get 1, 2, 3 and so on. ExecuteSqlText later continues numbering from the table's
        /// Max(ModelID).
        /// </summary>
        private int m_MaxModelId = 0;

        /// <summary>
        /// 自定义字段标志
        /// </summary>
        private bool m_HasCustomField = false;

        /// <summary>
        /// Both lists start empty. InsertRecord fills them during the base pass, and
        /// UpdateShopModel consumes m_ShopChannel afterwards.
        /// </summary>
        public ChannelFieldToModelTable()
        {
            m_ShopChannel = new List<int>();
            m_ChannelModelRelationList = new List<ChannelModelRelation>();
        }

        /// <summary>
        /// 根据模块类型取出具有相同名称的
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool PredicateItemName(ChannelModelRelation obj)
        {
            // Match test passed to List.Find in InsertRecord. It reads m_CurrentModuleType and
            // m_CurrentItemName, so those must be set for the current row before Find runs. Only
            // entries created without custom fields qualify, so a customised channel's model is
            // never shared.
            return
                m_CurrentModuleType == obj.ModuleType
                && m_CurrentItemName == obj.ItemName
                && !obj.HasCustomField;
        }

        #endregion

        #region AbstractTable 成员

        /// <summary>
        /// Target table for this step. ClearTable also uses this name to empty it before any
        /// channel is converted.
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_Model"; }
        }

        protected override string CountCommandText
        {
            // Counts every channel row, including the ChannelType 2 rows that InsertRecord skips.
            get { return "SELECT count(*) FROM PE_Channel "; }
        }

        protected override string SelectCommandText
        {
            // Ascending ChannelID order makes models get IDs in channel order. It also decides
            // which of two same-named channels creates the shared model: the lower ID wins.
            get { return "SELECT * FROM PE_Channel ORDER BY ChannelID ASC"; }
        }

        /// <summary>
        /// 使用特定的SQL语句进行升级
        /// </summary>
        /// <returns></returns>
        public override bool Upgrade()
        {
            // Order matters here. Clearing must precede the inserts. The template project name
            // must be known before InsertRecord builds label file paths. InitOthorModel must run
            // after the base pass, because it reads Max(ModelID) and walks the relations collected
            // there.
            LogMessage.Append(
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***将原频道升级为内容模型....\r\n"
                );

            // Empties PE_Model and drops the three fixed content tables, so the fixed names can be
            // created again in InsertRecord.
            ClearTable();

            // Fills m_DefaultTemplateProject, which InsertRecord uses as a folder name in the
            // label file path.
            InitDefaultTemplateProject();
            
            // Base class pass over the channel rows. Each row arrives through the InsertRecord
            // override below.
            base.Upgrade();

            // Runs the model init script, then appends shop relations, then links nodes to models
            // using the full relation list.
            InitOthorModel();

            // This publishes the relation list for later upgrade steps, which read it with the
            // ChannelModelRelationListKey key and binary-search it, so it is sorted by channel ID
            // first (the shop channels were appended last).
            m_ChannelModelRelationList.Sort(new ChannelIDComparer());
            AppDomain.CurrentDomain.SetData(ChannelModelRelationListKey, m_ChannelModelRelationList);

            // The count is taken after shop channels were added, so it includes channels that
            // share a model and shop relations.
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 共升级频道" + m_ChannelModelRelationList.Count + "个\r\n");

            
            // Always reports success. Failures surface as exceptions from the database or file
            // calls instead.
            return true;
        }

        /// <summary>
        /// 从源数据库读取默认模板方案名
        /// </summary>
        protected void InitDefaultTemplateProject()
        {
            // Opens and closes ConnSource around a single scalar query, so the connection is
            // closed again before the base pass runs.
            ConnSource.Open();
            DbCommand cmdSource = ConnSource.CreateCommand();
            // The boolean literal depends on the provider: SqlClient gets 1, every other provider
            // gets true.
            if (SourceProvider == "System.Data.SqlClient")
            {
                cmdSource.CommandText = "SELECT TemplateProjectName FROM PE_TemplateProject WHERE IsDefault=1";
            }
            else
            {
                cmdSource.CommandText = "SELECT TemplateProjectName FROM PE_TemplateProject WHERE IsDefault=true";
            }
            // If no project is flagged default, ExecuteScalar yields null and the cast keeps null.
            // The path built in InsertRecord then contains an empty folder segment, because
            // concatenating null adds nothing.
            m_DefaultTemplateProject = (string)cmdSource.ExecuteScalar();
            ConnSource.Close();
        }

        /// <summary>
        /// 清空目标表
        /// </summary>
        protected virtual void ClearTable()
        {
            // Virtual so that a derived step can clear differently. It runs before any model is
            // inserted.
            ConnTarget.Open();
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            // Removes every existing model row, so m_MaxModelId starting at 0 gives IDs that do
            // not collide.
            cmdTarget.CommandText = "delete from " + NewTableName;
            cmdTarget.ExecuteNonQuery();

            // Each DROP expects its table to exist in the target. Dropping these frees
            // PE_U_Article, PE_U_Photo and PE_U_Soft for the channels mapped to those fixed names.
            cmdTarget.CommandText = "DROP TABLE [PE_U_Article]";
            cmdTarget.ExecuteNonQuery();
            cmdTarget.CommandText = "DROP TABLE [PE_U_Photo]";
            cmdTarget.ExecuteNonQuery();
            cmdTarget.CommandText = "DROP TABLE [PE_U_Soft]";
            cmdTarget.ExecuteNonQuery();

            ConnTarget.Close();
        }

        /// <summary>
        /// 初始化目标数据库中原有的模型
        /// </summary>
        protected void InitOthorModel()
        {
            // One target connection is shared by the three steps below, in this order:
            // UpdateNodesModelTemplate needs the shop relations that UpdateShopModel adds.
            ConnTarget.Open();
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            //插入一堆ModelID。
            ExecuteSqlText(cmdTarget);

            //将原有的商品和商家升级
            UpdateShopModel(cmdTarget);

            //更改节点关系
            UpdateNodesModelTemplate(cmdTarget);



            // Closed here only after all three steps succeed.
            ConnTarget.Close();
        }

        /// <summary>
        /// 执行sql语句，并取得结果
        /// </summary>
        /// <param name="cmdTarget"></param>
        protected void ExecuteSqlText(DbCommand cmdTarget)
        {
            //得到当前最大的ModelID（下面脚本导入时可能已经加了）
            cmdTarget.CommandText = "SELECT Max(ModelID) FROM PE_Model";
            // The maximum includes every channel model just inserted. For example, if channels
            // created models 1 to 3, the value is 3 and script placeholders get 4, 5, and so on.
            // The int cast needs at least one row in PE_Model.
            int modelID = (int)cmdTarget.ExecuteScalar();

            // The script is an embedded resource. The stream is read in batches separated by lines
            // that contain only GO.
            Stream sqlStream = Assembly.GetExecutingAssembly().
                GetManifestResourceStream("UpgradeDatabase.UpgradeConfig.InitModel.sql");

            using (StreamReader sr = new StreamReader(sqlStream))
            {
                // The outer loop runs one batch per pass. The inner loop collects lines until a GO
                // line or the end of the stream, so the last batch needs no trailing GO.
                while (!sr.EndOfStream)
                {
                    StringBuilder sbSql = new StringBuilder();
                    while (!sr.EndOfStream)
                    {
                        string lineString = sr.ReadLine();
                        // The comparison is trimmed and case-insensitive, so "go" or " GO " also
                        // split batches. The GO line itself is never sent to the server.
                        if (lineString != null && lineString.ToUpper().Trim().Equals("GO"))
                        {
                            break;
                        }
                        // The accumulated text is checked before the current line is appended.
                        // Replace then swaps every occurrence present at that moment, so a batch
                        // that uses the placeholder normally consumes one new ID.
                        if (sbSql.ToString().IndexOf("@ModelID") > 0)
                        {
                            modelID++;
                            sbSql.Replace("@ModelID", modelID.ToString());
                        }
                        sbSql.AppendLine(lineString);
                    }
                    // A batch is executed even if it is empty, for example when two GO lines are
                    // adjacent.
                    cmdTarget.CommandText = sbSql.ToString();
                    cmdTarget.ExecuteNonQuery();
                }
            }
        }


        /// <summary>
        /// 将原来的商城频道升级为商品模型
        /// </summary>
        /// <param name="cmdTarget"></param>
        protected void UpdateShopModel(DbCommand cmdTarget)
        {
            // Looks up the product model that the init script creates, by table name. If no row is
            // found, ExecuteScalar returns null and the ID stays 0.
            cmdTarget.CommandText = "SELECT ModelID FROM PE_Model WHERE [TableName]='PE_U_Product'";
            object returnObj = cmdTarget.ExecuteScalar();
            int productModelID = 0;
            if (returnObj != null) productModelID = (int)returnObj;
            
            // Every shop channel found during the base pass maps to the same product model, with
            // module type 5 and no custom-field flag.
            foreach (int shopID in m_ShopChannel)
            {
                m_ChannelModelRelationList.Add(new ChannelModelRelation(shopID, 5, productModelID, "PE_U_Product", "商品", "商品_内容页", false
                    ));
            }
        }

        /// <summary>
        /// 更改节点关系
        /// </summary>
        /// <param name="cmdTarget"></param>
        protected void UpdateNodesModelTemplate(DbCommand cmdTarget)
        {
            // All node-to-model links are rebuilt from scratch from the relation list.
            cmdTarget.CommandText = "delete from PE_Nodes_Model_Template";
            cmdTarget.ExecuteNonQuery();

            // The redirect model ID is published to AppDomain data only when the model exists.
            // Otherwise article links below use ModelID 0.
            cmdTarget.CommandText = "SELECT ModelID FROM PE_Model WHERE [TableName]='PE_U_RedirectLink'";
            object returnObj = cmdTarget.ExecuteScalar();
            int redirectModelID = 0;
            if (returnObj != null)
            {
                redirectModelID = (int)returnObj;
                AppDomain.CurrentDomain.SetData("RedirectLinkModelId", redirectModelID);
            }
            // ClassMaxId must already be in AppDomain data from an earlier step. Unboxing a
            // missing value throws.
            int classMaxId = (int)System.AppDomain.CurrentDomain.GetData("ClassMaxId");
            string arrParentID;
            foreach (ChannelModelRelation channelModelRelation in m_ChannelModelRelationList)
            {
                // Channel nodes sit after class nodes. For example, with ClassMaxId 120, channel 3
                // is node 123.
                int nodeId = classMaxId + channelModelRelation.ChannelId;
                cmdTarget.CommandText = "SELECT arrChildID FROM PE_Nodes WHERE NodeId=" + nodeId;
                // Reads the node's comma-separated arrChildID list. Each listed ID gets the
                // channel's model. A null or empty list adds no links.
                arrParentID = (string)cmdTarget.ExecuteScalar();

                if (!string.IsNullOrEmpty(arrParentID))
                {
                    string[] node = arrParentID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string itemNodeId in node)
                    {
                        int childNodeId;
                        // Entries that are not integers are skipped, so stray spaces or text in
                        // the list do not stop the loop.
                        if (!int.TryParse(itemNodeId.Trim(), out childNodeId))
                            continue;

                        //增加频道节点到模型
                        cmdTarget.CommandText =
                            "INSERT INTO PE_Nodes_Model_Template (NodeID,ModelID,DefaultTemplateFile) VALUES(" + childNodeId + "," + channelModelRelation.ModelId + ",N'')";
                        cmdTarget.ExecuteNonQuery();
                        //如果是文章模块要加上转向到模型
                        if (channelModelRelation.ModuleType == 1)
                        {
                            cmdTarget.CommandText =
                                "INSERT INTO PE_Nodes_Model_Template (NodeID,ModelID,DefaultTemplateFile) VALUES(" + childNodeId + "," + redirectModelID + ",N'')";
                            cmdTarget.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 插入实体行至数据库
        /// </summary>
        /// <param name="cmdTarget">用于插入数据的DbCommand</param>
        /// <param name="rdrSource">要插入的数据的实体</param>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // ChannelType 2 rows produce no model and no relation.
            if (rdrSource.GetInt32("ChannelType") == 2)
                return;

            // Reset for every row. ConvertFieldField sets it to true when the channel has any
            // PE_Field rows.
            m_HasCustomField = false;
            List<int> ChannelModuleTypeList = new List<int>();
            ChannelModuleTypeList.Add(1);
            ChannelModuleTypeList.Add(2);
            ChannelModuleTypeList.Add(3);

            //当前的模块类型
            int currentModuleType = rdrSource.GetInt32("ModuleType");

            m_CurrentModuleType = currentModuleType;

            int currentChannelId = rdrSource.GetInt32("ChannelID");
            if (currentModuleType == 5)
            {
                // The shop model is not known yet, so these IDs wait for UpdateShopModel after the
                // init script has run.
                m_ShopChannel.Add(currentChannelId);
            }

            if (ChannelModuleTypeList.Contains(currentModuleType))
            {
                string currentChannelName = rdrSource.GetString("ChannelShortName");
                // Must be set before the Find call below, because PredicateItemName reads it.
                m_CurrentItemName = currentChannelName;
                StringBuilder labelCustomFieldBuilder = new StringBuilder();
                Serialize<FieldInfo> fieldSerialize = new Serialize<FieldInfo>();

                //根据频道转换字典类型
                List<FieldInfo> fieldDictionList = ConvertFieldField(
                    rdrSource,
                    labelCustomFieldBuilder
                    );

                //根据判断条件用来生成用来取得ModelId的频道名集合
                if (!m_HasCustomField)
                {
                    // Reuse case: an earlier uncustomised channel with the same module type and
                    // short name already created a model. This channel shares its ModelId, table
                    // and label name, and no table or file is created.
                    ChannelModelRelation channelModelRelation = m_ChannelModelRelationList.Find(PredicateItemName);

                    if (channelModelRelation != null)
                    {
                        m_ChannelModelRelationList.Add(new ChannelModelRelation(
                             currentChannelId,
                             currentModuleType,
                             channelModelRelation.ModelId,
                             channelModelRelation.TableName,
                             channelModelRelation.ItemName,
                             channelModelRelation.ItemContentLabelName,
                             m_HasCustomField
                             ));

                        return;
                    }
                }

                
                // From here on a new model is created, taking the next ID.
                m_MaxModelId++;
                string sourceTableName = rdrSource.GetString("ChannelDir");
                // The default name comes from the channel directory. For example, ChannelDir News
                // gives PE_U_News, unless one of the rules below changes it.
                string newTableName = "PE_U_" + sourceTableName;

                if (m_HasCustomField)
                {
                    // Customised channels whose directory is Article, Photo or Soft get a PE_U_C_
                    // prefix, which keeps them apart from the fixed names.
                    if (sourceTableName == "Article" || sourceTableName == "Photo" || sourceTableName == "Soft")
                    {
                        newTableName = "PE_U_C_" + sourceTableName;
                    }
                }
                else
                {
                    // Uncustomised channels with these three short names use the fixed table names
                    // that ClearTable dropped.
                    switch (currentChannelName)
                    {
                        case "文章": newTableName = "PE_U_Article"; break;
                        case "图片": newTableName = "PE_U_Photo"; break;
                        case "软件": newTableName = "PE_U_Soft"; break;
                    }
                }

                //如果表名已存在，则临时增加个100-1000间的随机数
                try
                {
                    // Probes for an existing table. If the query succeeds, the table exists and a
                    // random suffix from 100 to 999 is added. If it throws, the empty catch keeps
                    // the name. For example, a second customised Article channel becomes
                    // PE_U_C_Article_ plus a number.
                    cmdTarget.CommandText = "SELECT COUNT(*) FROM " + newTableName;

                    cmdTarget.ExecuteNonQuery();

                    Random rd = new Random();
                    newTableName = newTableName + "_" + rd.Next(100, 1000);
                }
                catch
                { }


                // The comparison is case-insensitive against the exact name, so a suffixed name
                // does not match. In the photo table, non-zero-level fields with id intro are
                // renamed to photointro.
                if (String.Compare(newTableName, "pe_u_photo", true)==0)
                {
                    foreach (FieldInfo field in fieldDictionList)
                    {
                        if (field.FieldLevel != 0)
                            if (field.Id == "intro")
                            {
                                field.Id = "photointro";
                                field.FieldName = "PhotoIntro";
                            }
                    }
                }
                // The same rule for the soft table: intro becomes softintro.
                if (String.Compare(newTableName, "pe_u_soft", true) == 0)
                {
                    foreach (FieldInfo field in fieldDictionList)
                    {
                        if (field.FieldLevel != 0)
                            if (field.Id == "intro")
                            {
                                field.Id = "softintro";
                                field.FieldName = "SoftIntro";
                            }
                    }
                }

                //插入数据

                StringBuilder buildAddModel = new StringBuilder(@"INSERT INTO PE_Model
(
ModelID, 
ModelName, 
IsEshop, 
Description, 
TableName, 
ItemName, 
ItemUnit, 
ItemIcon,
IsCountHits, 
Disabled, 
Field, 
DefaultTemplateFile, 
EnableCharge, 
EnableSignin, 
AddInfoFilePath, 
ManageInfoFilePath, 
PreviewInfoFilePath, 
BatchInfoFilePath, 
Character, 
MaxPerUser, 
PrintTemplate,
CommentManageTemplate
)
VALUES
(
@ModelID, 
@ModelName, 
@IsEshop, 
@Description, 
@TableName, 
@ItemName, 
@ItemUnit, 
@ItemIcon,
@IsCountHits, 
@Disabled, 
@Field, 
@DefaultTemplateFile, 
@EnableCharge, 
@EnableSignin, 
@AddInfoFilePath, 
@ManageInfoFilePath, 
@PreviewInfoFilePath, 
@BatchInfoFilePath, 
@Character, 
@MaxPerUser, 
@PrintTemplate,
@CommentManageTemplate
)");

                //ModelID
                buildAddModel.Replace("@ModelID", m_MaxModelId.ToString());
                //ModelName
                buildAddModel.Replace("@ModelName", "'" + EscapeSqlText(currentChannelName) + "模型'");
                //IsEshop
                buildAddModel.Replace("@IsEshop", ConvertIsEshopField(rdrSource));
                //Description
                buildAddModel.Replace("@Description", "'从频道升级过来的" + EscapeSqlText(currentChannelName) + "模型'");
                //TableName
                buildAddModel.Replace("@TableName", "'" + EscapeSqlText(newTableName) + "'");
                //ItemName
                buildAddModel.Replace("@ItemName", "'" + EscapeSqlText(rdrSource.GetString("ChannelShortName")) + "'");
                // Each text value has its single quotes doubled by EscapeSqlText before it is
                // placed between quotes. A null value becomes '' because concatenating null adds
                // nothing.
                buildAddModel.Replace("@ItemUnit", "'" + EscapeSqlText(rdrSource.GetString("ChannelItemUnit")) + "'");

                // Module types 1 to 3 give Article.gif, Soft.gif or Photo.gif.
                buildAddModel.Replace("@ItemIcon", "'" + ConvertItemIcon(currentModuleType) + "'");

                //Field
                buildAddModel.Replace("@IsCountHits", "1");
                buildAddModel.Replace("@Disabled", "0");
                // The full field list, including custom fields, is serialized and quote-escaped
                // into the Field column.
                buildAddModel.Replace("@Field", "'" + fieldSerialize.SerializeFieldList(fieldDictionList).Replace("'", "''") + "'");

                //DefaultTemplateFile
                buildAddModel.Replace("@DefaultTemplateFile", "''");
                //EnableCharge
                buildAddModel.Replace("@EnableCharge", ConvertArrEnabledTabsField(rdrSource, "Charge"));
                //EnableSignin
                buildAddModel.Replace("@EnableSignin", ConvertArrEnabledTabsField(rdrSource, "Recieve"));
                //DefaultTemplateFile
                buildAddModel.Replace("@DefaultTemplateFile", "''");
                //AddInfoFilePath
                buildAddModel.Replace("@AddInfoFilePath", "'" + ConvertFilePath(currentModuleType, "AddInfoFilePath") + "'");
                //ManageInfoFilePath
                buildAddModel.Replace("@ManageInfoFilePath", "'" + ConvertFilePath(currentModuleType, "ManageInfoFilePath") + "'");
                //PreviewInfoFilePath
                buildAddModel.Replace("@PreviewInfoFilePath", "'" + ConvertFilePath(currentModuleType, "PreviewInfoFilePath") + "'");
                //BatchInfoFilePath
                buildAddModel.Replace("@BatchInfoFilePath", "'" + ConvertFilePath(currentModuleType, "BatchInfoFilePath") + "'");
                //Character
                buildAddModel.Replace("@Character", "0");
                //MaxPerUser
                buildAddModel.Replace("@MaxPerUser", "0");
                //PrintTemplate
                buildAddModel.Replace("@PrintTemplate", "''");
                //CommentManageTemplate
                buildAddModel.Replace("@CommentManageTemplate", "'/评论页模板/查看评论页模板.html'");

                //执行插入模型操作
                cmdTarget.CommandText = buildAddModel.ToString();
                // The model row is inserted before its table is created. If a later step throws,
                // the model row stays in PE_Model.
                cmdTarget.ExecuteNonQuery();

                //创建内容表
                cmdTarget.CommandText =
                    "CREATE TABLE [dbo].[" + newTableName + @"](
 [ID] [int] NOT NULL,
 CONSTRAINT [PK_" + newTableName + @"_ID] PRIMARY KEY CLUSTERED 
(
	[ID] ASC
)
)";
                // The table starts with only the ID primary key. Field columns are added one at a
                // time below.
                cmdTarget.ExecuteNonQuery();

                foreach (FieldInfo field in fieldDictionList)
                {
                    // Only fields whose FieldLevel is not 0 get a physical column, and the SQL
                    // comes from Query.GetAddColumnToTableSql.
                    if (field.FieldLevel != 0)
                    {
                        cmdTarget.CommandText = Query.GetAddColumnToTableSql(field, newTableName);
                        cmdTarget.ExecuteNonQuery();
                    }
                }

                //开始创建内容页的标签配置文件
                StringBuilder sbLabelConfig = new StringBuilder();
                // This stays empty only for module types outside 1 to 3, which never reach this
                // code.
                string contentLabelNameTemplate = "";
                //自定义内容标签
                switch (currentModuleType)
                {
                    case 1: contentLabelNameTemplate = "文章_内容页"; break;
                    case 2: contentLabelNameTemplate = "软件_内容页"; break;
                    case 3: contentLabelNameTemplate = "图片_内容页"; break;
                }
                Stream labelConfigStream = Assembly.GetExecutingAssembly().
                    GetManifestResourceStream("UpgradeDatabase.UpgradeConfig."+ contentLabelNameTemplate + ".config");
                using (StreamReader sr = new StreamReader(labelConfigStream))
                {
                    sbLabelConfig.Append(sr.ReadToEnd());
                }
                // Fills the template's three placeholders. The custom-field fragment was built by
                // ConvertFieldField, and the item name is filled in after a free file name is
                // found.
                sbLabelConfig.Replace("{$$$$CustomFields}", labelCustomFieldBuilder.ToString());
                sbLabelConfig.Replace("{$$$$TableName}", newTableName);

                // The file goes under the application's base directory, in the default template
                // project's label folder.
                string templatePath = "Website/Template/" + m_DefaultTemplateProject +"/标签库/";
                string itemName = currentChannelName + "_内容页";
                string labelConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, templatePath + itemName + ".config");

                //如果文件存在，则在文件名后加编号。
                bool filenameExits = true;
                // If the file exists, a counter is inserted after the channel name and the check
                // repeats. For example, if the name plus _内容页 is taken, the name plus 1 is tried,
                // then 2, until a file is free.
                int filenameExitsItemIndex = 0;
                while (filenameExits)
                {
                    FileInfo fi = new FileInfo(labelConfigFilename);
                    if (fi.Exists)
                    {
                        filenameExitsItemIndex++;
                        itemName = currentChannelName + filenameExitsItemIndex + "_内容页";
                        labelConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, templatePath + itemName + ".config");
                    }
                    else
                    {
                        filenameExits = false;
                    }
                }
                //为模型内容标签名赋值
                sbLabelConfig.Replace("{$$$$ItemName}", itemName);

                // The missing directory chain is created before writing.
                FileInfo labelConfigFile = new FileInfo(labelConfigFilename);

                //检测目录
                if (!Directory.Exists(labelConfigFile.DirectoryName)) Directory.CreateDirectory(labelConfigFile.DirectoryName);


                // FileMode.Create would overwrite, but the loop above has already chosen a name
                // that does not exist.
                FileStream fs = new FileStream(labelConfigFilename, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("utf-8"));

                // Write errors are swallowed so the upgrade continues. The finally block closes
                // the writer and stream either way, and the relation below is still added.
                try
                {
                    sw.Write(sbLabelConfig.ToString());
                }
                catch { }
                finally
                {
                    sw.Close();
                    fs.Close();
                }
                
                // ItemContentLabelName records the label name actually used, including any number
                // added to it, and later same-named channels reuse it.
                m_ChannelModelRelationList.Add(new ChannelModelRelation(
                    currentChannelId,
                    currentModuleType,
                    m_MaxModelId,
                    newTableName,
                    currentChannelName,
                    itemName,
                    m_HasCustomField
                    ));

                //日志记录
                LogMessage.Append(
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
                    " 将原 " + rdrSource.GetString("ChannelShortName") + "频道升级为" + currentChannelName + "模型，自定义表名："
                    + newTableName + "\r\n"
                    );
            }
        }

        /// <summary>
        /// 转义SQL文本中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlText(string value)
        {
            // Doubling quotes is what lets channel names containing an apostrophe fit inside the
            // literal SQL text. Null passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 根据频道模型类型取得模型的默认图标
        /// </summary>
        /// <param name="moduleType"></param>
        /// <returns></returns>
        private string ConvertItemIcon(int moduleType)
        {
            // Any module type other than 1, 2, 3 or 5 falls back to Default.gif.
            string icon = "Default.gif";
            switch (moduleType)
            {
                case 1:
                    icon = "Article.gif";
                    break;
                case 2:
                    icon = "Soft.gif";
                    break;
                case 3:
                    icon = "Photo.gif";
                    break;
                case 5:
                    icon = "Product.gif";
                    break;
            }

            return icon;
        }

        /// <summary>
        /// 根据模块类型取得模型的页面文件路径
        /// </summary>
        /// <param name="moduleType"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected string ConvertFilePath(int moduleType, string type)
        {
            // Returns an empty string for any type key other than the four page-path names,
            // whatever the module.
            string readPath = "";
            // Types 1 to 3 share the add, manage and batch pages and differ only in the preview
            // page. Type 5 uses product pages, and every other type uses the generic content
            // pages.
            switch (moduleType)
            {
                //文章
                case 1:
                    switch (type)
                    {
                        case "AddInfoFilePath":
                            readPath = "Content.aspx";
                            break;
                        case "ManageInfoFilePath":
                            readPath = "ContentManage.aspx";
                            break;
                        case "PreviewInfoFilePath":
                            readPath = "ArticlePreview.aspx";
                            break;
                        case "BatchInfoFilePath":
                            readPath = "ContentBatchSet.aspx";
                            break;
                    }
                    break;
                //软件
                case 2:
                    switch (type)
                    {
                        case "AddInfoFilePath":
                            readPath = "Content.aspx";
                            break;
                        case "ManageInfoFilePath":
                            readPath = "ContentManage.aspx";
                            break;
                        case "PreviewInfoFilePath":
                            readPath = "SoftPreview.aspx";
                            break;
                        case "BatchInfoFilePath":
                            readPath = "ContentBatchSet.aspx";
                            break;
                    }
                    break;
                //图片
                case 3:
                    switch (type)
                    {
                        case "AddInfoFilePath":
                            readPath = "Content.aspx";
                            break;
                        case "ManageInfoFilePath":
                            readPath = "ContentManage.aspx";
                            break;
                        case "PreviewInfoFilePath":
                            readPath = "PhotoPreview.aspx";
                            break;
                        case "BatchInfoFilePath":
                            readPath = "ContentBatchSet.aspx";
                            break;
                    }
                    break;
                //商品
                case 5:
                    switch (type)
                    {
                        case "AddInfoFilePath":
                            readPath = "Product.aspx";
                            break;
                        case "ManageInfoFilePath":
                            readPath = "ProductManage.aspx";
                            break;
                        case "PreviewInfoFilePath":
                            readPath = "ProductPreview.aspx";
                            break;
                        case "BatchInfoFilePath":
                            readPath = "ProductBatchSet.aspx";
                            break;

                    }
                    break;
                default:
                    switch (type)
                    {
                        case "AddInfoFilePath":
                            readPath = "Content.aspx";
                            break;
                        case "ManageInfoFilePath":
                            readPath = "ContentManage.aspx";
                            break;
                        case "PreviewInfoFilePath":
                            readPath = "ContentView.aspx";
                            break;
                        case "BatchInfoFilePath":
                            readPath = "ContentBatchSet.aspx";
                            break;
                    }
                    break;
            }

            return readPath;
        }

        /// <summary>
        /// 根据原ArrEnabledTabs字段确定启用支付、签收标签
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected string ConvertArrEnabledTabsField(NullableDataReader rdrSource, string type)
        {
            // Returns the SQL literal text "1" or "0" for the matching INSERT column. A null or
            // empty tab list means the feature is off.
            string arrEnabledTabs = rdrSource.GetString("arrEnabledTabs");
            //如果Tab标签为空，则表前是不启用的。
            if (String.IsNullOrEmpty(arrEnabledTabs)) return "0";
            else
            {
                arrEnabledTabs = arrEnabledTabs.Trim();
                // Only the whole string is trimmed. For example, "Charge, Recieve" splits into
                // Charge and " Recieve", so only Charge matches, because entries are compared
                // exactly.
                string[] arrTabsName = arrEnabledTabs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (FoundInArr(arrTabsName,type))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// 在一个数组中找一个字符串，然后进行比较
        /// </summary>
        /// <param name="arr">数组</param>
        /// <param name="findStr">文本</param>
        /// <returns>返回值为bool 如果找到返回true 如果没找到返回false</returns>
        public static bool FoundInArr(string[] arr, string findStr)
        {
            // Linear scan that stops at the first match. The comparison is case-sensitive, and an
            // empty array returns false.
            bool isExit = false;
            foreach (string str in arr)
            {
                if (string.Compare(str, findStr) == 0)
                {
                    isExit = true;
                    break;
                }
            }
            return isExit;
        }
        /// <summary>
        /// 根据原频道转换自定义字段
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <param name="labelCustomFieldBuilder">用来存储自定义字段的标签名</param>
        /// <returns></returns>
        protected List<FieldInfo> ConvertFieldField(NullableDataReader rdrSource, StringBuilder labelCustomFieldBuilder)
        {
            //存放模型字段的字典
            //将频道类型转为模型类型
            Dictionary<int, string> configDic = new Dictionary<int, string>();
            // Base field definitions per module type. A module type outside 1 to 3 would throw on
            // the dictionary lookup, and InsertRecord calls this only for those three.
            configDic.Add(1, "Article.xml");
            configDic.Add(2, "Soft.xml");
            configDic.Add(3, "Photo.xml");

            int moduleType = rdrSource.GetInt32("ModuleType");

            Stream configStream = Assembly.GetExecutingAssembly().
                    GetManifestResourceStream("UpgradeDatabase.UpgradeConfig." + configDic[moduleType]);
            string strFieldList = "";
            using (StreamReader sr = new StreamReader(configStream))
            {
                strFieldList = sr.ReadToEnd();
            }

            Serialize<FieldInfo> fieldFSerialize = new Serialize<FieldInfo>();
            // The deserialized base fields come first. Custom fields are appended after them.
            List<FieldInfo> oldFieldList = fieldFSerialize.DeserializeFieldList(strFieldList);

            //读取自定义字段
            DbCommand cmdCustomField = ConnSourceTemp.CreateCommand();
            cmdCustomField.CommandText = "SELECT * FROM PE_Field WHERE ChannelID=" + rdrSource.GetInt32("ChannelID") + " ORDER BY FieldID ASC";
            using (NullableDataReader rdrCustomField = new NullableDataReader(cmdCustomField.ExecuteReader()))
            {
                // Any row at all marks the channel as customised. That prevents model sharing in
                // InsertRecord and changes the table-name rule.
                while (rdrCustomField.Read())
                {
                    m_HasCustomField = true;

                    FieldInfo fieldInfo = new FieldInfo();
                    // The source FieldName serves as both the field's Id and its column name.
                    fieldInfo.Id = rdrCustomField.GetString("FieldName");
                    fieldInfo.FieldName = rdrCustomField.GetString("FieldName");
                    fieldInfo.FieldAlias = rdrCustomField.GetString("Title");
                    fieldInfo.Tips = rdrCustomField.GetString("Tips");
                    fieldInfo.DefaultValue = rdrCustomField.GetString("DefaultValue");
                    fieldInfo.EnableNull = rdrCustomField.GetBoolean("EnableNull");
                    ConvertFieldType(fieldInfo, rdrCustomField);     //获取字段的类型和设置
                    fieldInfo.FieldLevel = FieldLevel.System;
                    // Order continues after the base fields. For example, with 12 base fields the
                    // first custom field gets 13 and the next 14.
                    fieldInfo.OrderId = oldFieldList.Count + 1;
                    oldFieldList.Add(fieldInfo);

                    // Appends an XSL element per field. For a field named MyField it yields
                    // <MyField>, then <xsl:value-of select="/NewDataSet/Table/MyField"/>, then
                    // </MyField>, each on its own line.
                    labelCustomFieldBuilder.Append("<");
                    labelCustomFieldBuilder.Append(fieldInfo.Id);
                    labelCustomFieldBuilder.Append(">\r\n<xsl:value-of select=\"/NewDataSet/Table/");
                    labelCustomFieldBuilder.Append(fieldInfo.Id);
                    labelCustomFieldBuilder.Append("\"/>\r\n</");
                    labelCustomFieldBuilder.Append(fieldInfo.Id);
                    labelCustomFieldBuilder.Append(">\r\n");
                }
            }

            return oldFieldList;
        }

        /// <summary>
        /// 通过原自定义字段的FieldType值，转化为自定义字段的设置类中的值
        /// </summary>
        /// <param name="fieldInfo"></param>
        /// <param name="dr"></param>
        protected void ConvertFieldType(FieldInfo fieldInfo, NullableDataReader dr)
        {
            // Maps the legacy numeric field type to a FieldType and a settings list, which is
            // passed to CopyToSettings in the order added.
            int fieldType = dr.GetInt32("FieldType");
            DradeZo.Enumerations.FieldType type;
            Collection<string> field = new Collection<string>();

            switch (fieldType)
            {
                // Types 1 and 6 and any unrecognised value all get the same single-line text
                // settings.
                case 1://文本


                    type = DradeZo.Enumerations.FieldType.TextType;
                    field.Add("255"); //最大字符数
                    field.Add("50"); //宽度
                    field.Add("False");//使用HTML
                    field.Add("0");//行数
                    field.Add("False");//HTML编辑器类型
                    field.Add("False");//关键字替换
                    field.Add("False");//应用原格式


                    break;
                case 2://多行文本

                    type = DradeZo.Enumerations.FieldType.MultipleTextType;
                    field.Add("500"); //最大字符数
                    field.Add("300"); //宽度
                    field.Add("False");//使用HTML
                    field.Add("False");//关键字替换
                    field.Add("False");//应用原格式

                    break;
                case 3://选项


                    //选项需要拆分
                    type = DradeZo.Enumerations.FieldType.ListBoxType;
                    string strOptions = dr.GetString("Options");
                    if (!string.IsNullOrEmpty(strOptions))
                    {
                        // Line breaks in the options become the $$$ separator. For example,
                        // "A\r\nB" becomes "A$$$B". A null or empty value is added unchanged.
                        strOptions = strOptions.Replace("\r", "");
                        strOptions = strOptions.Replace("\n", "$$$");
                    }


                    field.Add(strOptions);//选项值
                    field.Add("1");//选项样式
                    field.Add("False");//应用原格式
                    break;
                case 4://图片


                    type = DradeZo.Enumerations.FieldType.PictureType;


                    field.Add("30");//显示宽度
                    field.Add("1024");//最大字符数
                    field.Add("jpg|gif|bmp|png");//支持扩展名
                    field.Add("True");//上传文件
                    field.Add("False");//应用原格式
                    field.Add("False");//关键字替换
                    break;
                case 5://附件


                    type = DradeZo.Enumerations.FieldType.FileType;

                    field.Add("1024");//最大字符数
                    field.Add("rar|zip");//支持扩展名
                    field.Add("True");
                    field.Add("False");//关键字替换
                    field.Add("");//主题
                    break;
                case 6://连接地址


                    type = DradeZo.Enumerations.FieldType.TextType; // 之前的程序中，这种类型的字段和普通的文本类型的字段处理是相同的
                    field.Add("255"); //最大字符数
                    field.Add("50"); //宽度
                    field.Add("False"); //是否使用HTML
                    field.Add("0"); //行数
                    field.Add("False"); //HTML编辑器类型
                    field.Add("False"); //关键字替换
                    field.Add("False"); //应用原格式


                    break;
                default:
                    // 如果出现无法识别的字段类型，就使用默认的文本类型字段定义
                    type = DradeZo.Enumerations.FieldType.TextType;
                    field.Add("255"); //最大字符数
                    field.Add("50"); //宽度
                    field.Add("False");//使用HTML
                    field.Add("0");//行数
                    field.Add("False");//HTML编辑器类型
                    field.Add("False");//关键字替换
                    field.Add("False");//应用原格式

                    break;
            }

            // Settings are copied before the type is assigned. Every switch branch sets type, so
            // the assignment always has a value.
            fieldInfo.CopyToSettings(field);
            fieldInfo.FieldType = type;

        }

        /// <summary>
        /// 是否允许在电子商城中被使用
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        protected string ConvertIsEshopField(NullableDataReader rdrSource)
        {
            // Only module type 5 gives "1". InsertRecord calls this only for module types 1 to 3,
            // so the models it builds always get "0".
            if (rdrSource.GetInt32("ModuleType") == 5)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        #endregion
    }

    /// <summary>
    /// Orders relations by ascending ChannelId. This is the order later steps rely on when they
    /// search the published list.
    /// </summary>
    public class ChannelIDComparer : System.Collections.Generic.IComparer<ChannelModelRelation>
    {

        #region IComparer<ChannelModelRelation> 成员

        public int Compare(ChannelModelRelation x, ChannelModelRelation y)
        {
            // The sign of the difference gives the order. For example, channel 3 against channel
            // 10 returns -7, so 3 sorts first.
            return x.ChannelId - y.ChannelId;
        }

        #endregion
    }

    /// <summary>
    /// 用来记录原有频道和新模型的关系
    /// </summary>
    public class ChannelModelRelation
    {
        /// <summary>
        /// Sets only the channel ID and leaves the other values at their defaults. This is enough
        /// for a key compared by ChannelIDComparer.
        /// </summary>
        public ChannelModelRelation(int channelId)
        {
            m_ChannelId = channelId;
        }
        /// <summary>
        /// All values are fixed at construction. The class exposes getters only, so a relation
        /// cannot change after it is added to the list.
        /// </summary>
        public ChannelModelRelation(int channelId, int moduleType, int modelId, string tableName, string itemName, string itemContentLabelName,bool hasCustomField)
        {
            m_ChannelId = channelId;
            m_ModuleType = moduleType;
            m_ModelId = modelId;
            m_TableName = tableName;
            m_ItemName = itemName;
            m_HasCustomField = hasCustomField;
            m_ItemContentLabelName = itemContentLabelName;
        }
        #region Property
        private int m_ChannelId;
        private int m_ModuleType;
        private int m_ModelId;
        private string m_TableName;
        private string m_ItemName;
        private string m_ItemContentLabelName;
        /// <summary>
        /// True when the channel had its own PE_Field rows. PredicateItemName excludes such entries
        /// from model sharing.
        /// </summary>
        private bool m_HasCustomField;
        /// <summary>
        /// 原数据主键
        /// </summary>
        public int ChannelId
        {
            get { return m_ChannelId; }
        }
        /// <summary>
        /// 模块类型
        /// </summary>
        public int ModuleType
        {
            get { return m_ModuleType; }
        }
        /// <summary>
        /// 使用的模型ID
        /// </summary>
        public int ModelId
        {
            get { return m_ModelId; }
        }
        /// <summary>
        /// 对应模型物理表
        /// </summary>
        public string TableName
        {
            get { return m_TableName; }
        }
        /// <summary>
        /// 模型对应的内容项名
        /// </summary>
        public string ItemName
        {
            get { return m_ItemName; }
        }
        /// <summary>
        /// 内容页标签名
        /// </summary>
        public string ItemContentLabelName
        {
            get { return m_ItemContentLabelName; }
        }

        /// <summary>
        /// 是否应用了模型中的自定义字段
        /// </summary>
        public bool HasCustomField
        {
            get { return m_HasCustomField; }
        }
        #endregion
    }
}
