using System;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;

namespace UpgradeDatabase
{
    /// <summary>
    /// 留言类别。主要是生成留言节点，并通过遍历所有栏目节点，生成其“留言类别”模板节点数据。
    /// </summary>
    public class GuestBookNode : AbstractTable
    {
        private int m_GuestBookChannelId = 0;
        private int m_MaxNodeId = 0;
        private int m_MaxClassId = 0;
        private int m_RootId = 0;
        private int m_Count = 0;
        private int m_Index = 1;
        private int m_ModelId;
        private Dictionary<int, int> m_GuestKindIdToNodeId;
        private string m_GuestBookDir;

        public GuestBookNode()
        {
            m_GuestKindIdToNodeId = new Dictionary<int, int>();
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级留言类别....\r\n");

            // Both lookups must run first: InsertRecord and UpdateRootGuestNode read the channel
            // id, directory, root id and model id they set. If no guestbook channel is found,
            // these stay 0 or null.
            InitGuestBookChannelId();
            InitModelId();

            // New child nodes take ids counting up from the current maximum. If the query fails,
            // the maximum is 0 and numbering starts at 1.
            m_MaxNodeId = GetNodeMaxId();
            // An earlier step must have stored ClassMaxId. If it is absent, unboxing the null
            // throws here.
            m_MaxClassId = (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
            // m_Count decides which record is last, so it gets NextID 0. This assumes the count
            // equals the number of rows actually read.
            m_Count = NumberToUpgrade;
            base.Upgrade();

            // This runs after base.Upgrade so the map already holds every child node id. It also
            // runs before key 0 is added, so the channel's own id is not repeated in arrChildID.
            UpdateRootGuestNode();

            //把留言类别对应的NodeId的整数ID映射字段添加到SQL表'PE_Class'转换后的样式类数据中
            m_GuestKindIdToNodeId.Add(0, m_GuestBookChannelId + m_MaxClassId);
            // This publishes the KindID-to-NodeID map for later steps that convert guestbook
            // records.
            AppDomain.CurrentDomain.SetData("GuestKindIdToNodeId", m_GuestKindIdToNodeId);

            return true;
        }

        public override string NewTableName
        {
            get { return "PE_GuestKind"; }
        }

        protected override string CountCommandText
        {
            get
            {
                return "SELECT COUNT(*) FROM PE_GuestKind";
            }
        }

        protected override string SelectCommandText
        {
            get
            {
                return "SELECT * FROM PE_GuestKind ORDER BY OrderID ASC";
            }
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // The guestbook channel's node id in the new table is offset by ClassMaxId. For
            // example, channel 4 with ClassMaxId 100 gives parent 104.
            int nodeAcrossParentId = m_GuestBookChannelId + m_MaxClassId;
            int nodeId = m_MaxNodeId + 1;

            // Records form a linked list in read order. For example, with a max of 200 and 3
            // kinds, nodes 201/202/203 get PrevID 0/201/202 and NextID 202/203/0.
            int prevNodeId = m_Index == 1 ? 0 : nodeId - 1;
            int nextNodeId = m_Index == m_Count ? 0 : nodeId + 1;
            m_Index++;
            m_MaxNodeId++;

            // Single quotes are doubled because these values are pasted into SQL string literals.
            // A null channel directory concatenates as empty.
            string nodeDir = m_GuestBookDir + "." + rdrSource.GetString("KindName");
            nodeDir = nodeDir.Replace("'", "''");
            string parentDir = (m_GuestBookDir ?? string.Empty).Replace("'", "''");
            // Each child sits at depth 1 under the channel node. ParentPath holds the parent id as
            // text, and arrChildID holds only the node's own id.
            cmdTarget.CommandText = "INSERT [dbo].[PE_Nodes] ([NodeID], [NodeIdentifier], [NodeType], [ParentID], [ParentPath], [Depth], [RootID], [Child], [arrChildID], [PrevID], [NextID], [OrderID], [NodeDir], [ParentDir], [NodeName], [Tips], [Description], [NodePicUrl], [Meta_Keywords], [Meta_Description], [ShowOnMenu], [ShowOnPath], [ShowOnMap], [ShowOnList_Index], [ShowOnList_Parent], [PurviewType], [Creater], [InheritPurviewFromParent], [WorkFlowID], [HitsOfHot], [OpenType], [ItemCount], [ItemChecked], [CommentCount], [Custom_Content], [IsCreateListPage], [IsCreateContentPage], [AutoCreateHtmlType], [ContentPageHtmlRule], [ListPageHtmlRule], [ItemAspxFileName], [RelateNode], [RelateSpecial], [DefaultTemplateFile], [ContainChildTemplateFile], [ItemOpenType], [ItemListOrderType], [UpLoadDirRule], [LinkUrl], [Settings], [ListPagePostFix], [ListPageSavePathType]) VALUES (" +
                nodeId + ", N'" + nodeDir + "', 1, " + nodeAcrossParentId + ", N'" + nodeAcrossParentId + "', 1, " + m_RootId + ", 0, N'" + nodeId + "', " + prevNodeId + ", " + nextNodeId + ", " + rdrSource.GetInt32("OrderID") + "," +
                    rdrSource.GetInsertString("KindName") + ", N'/" + parentDir + "/', " + rdrSource.GetInsertString("KindName") +
                    ", N'', " + rdrSource.GetInsertString("ReadMe") + ", N'', N'', N'', 1, 1, 1, 1, 1, 0, N'', 0, 1, 0, 0, 0, 0, 0, N'', 0, 0, 0, N'/', N'', N'', N'', N'', N'/栏目页模板/默认留言子栏目列表模板.html', N'/栏目页模板/默认留言子栏目列表模板.html', 0, 0, NULL, N'', N'<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<q1:NodeSettingInfo xmlns:q1=\"http://www.dradezo.net\">\r\n  <q1:EnableAddWhenHasChild>true</q1:EnableAddWhenHasChild>\r\n  <q1:EnableProtect>true</q1:EnableProtect>\r\n  <q1:EnableComment>true</q1:EnableComment>\r\n  <q1:EnableTouristsComment>true</q1:EnableTouristsComment>\r\n  <q1:CommentNeedCheck>false</q1:CommentNeedCheck>\r\n  <q1:PresentExp>0</q1:PresentExp>\r\n  <q1:DefaultItemPoint>0</q1:DefaultItemPoint>\r\n  <q1:DefaultItemChargeType>0</q1:DefaultItemChargeType>\r\n  <q1:DefaultItemPitchTime>0</q1:DefaultItemPitchTime>\r\n  <q1:DefaultItemReadTimes>0</q1:DefaultItemReadTimes>\r\n  <q1:DefaultItemDividePercent>0</q1:DefaultItemDividePercent>\r\n  <q1:AutoUpdatePages>0</q1:AutoUpdatePages>\r\n</q1:NodeSettingInfo>', N'', 0)\r\n";
                cmdTarget.ExecuteNonQuery();

                // Every child node is linked to the guestbook model. This is ModelID 0 if the
                // model lookup found nothing.
                cmdTarget.CommandText = "INSERT INTO PE_Nodes_Model_Template (NodeID,ModelID,DefaultTemplateFile) VALUES(" + nodeId + "," + m_ModelId + ",N'')";
                cmdTarget.ExecuteNonQuery();

            //把留言类别PE_GuestKind.KindID对应的NodeId的整数ID映射添加到一个字典示例对象集合中，这样才可以方便地处理信息表记录的NodeId字段内容
            m_GuestKindIdToNodeId.Add(rdrSource.GetInt32("KindID"), nodeId);
        }

        /// <summary>
        /// 在升级留言类别到PE_Nodes表之前，初始化“老DradeZo栏目的留言模块的栏目ID根号”PE_Channel.ChannelId属性值
        /// </summary>
        protected void InitGuestBookChannelId()
        {
            // Only the first channel with ModuleType 4 is used. Errors are swallowed and leave the
            // defaults in place.
            DbCommand cmdSource = ConnSource.CreateCommand();
            cmdSource.CommandText = "SELECT * FROM PE_Channel WHERE ModuleType=4";

            try
            {
                ConnSource.Open();
                using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
                {
                    if (rdrSource.Read())
                    {
                        m_GuestBookChannelId = rdrSource.GetInt32("ChannelID");
                        AppDomain.CurrentDomain.SetData("GuestBookChannelId", m_GuestBookChannelId);

                        m_GuestBookDir = rdrSource.GetString("ChannelDir");
                        // RootID for all child nodes is taken from the channel's OrderID.
                        m_RootId = rdrSource.GetInt32("OrderID");
                    }
                }
            }
            catch
            {
               
            }
            finally
            {
                ConnSource.Close();
            }
        }

        /// <summary>
        /// 在升级留言类别到PE_Nodes表之前，初始化要复制的模型ID
        /// </summary>
        private void InitModelId()
        {
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT ModelID FROM PE_Model WHERE [TableName]='PE_U_GuestBook'";

            try
            {
                ConnTarget.Open();
                object o = cmdTarget.ExecuteScalar();
                if (o != null)
                {
                    m_ModelId = (int)o;
                }
            }
            catch
            {
                //错误未加以处理，因为可能是因为程序没有运行到这步，处理该数据变量，是为防止NULL值出现异常
            }
            finally
            {
                ConnTarget.Close();
            }
        }

        /// <summary>
        /// 获取新数据库PE_Nodes表的NodeID最大值
        /// </summary>
        /// <returns>新数据库的NodeID字段最大值</returns>
        private int GetNodeMaxId()
        {
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT Max(NodeID) FROM PE_Nodes";

            try
            {
                ConnTarget.Open();
                return CLng(cmdTarget.ExecuteScalar());
            }
            catch
            {
                return 0;
            }
            finally
            {
                ConnTarget.Close();
            }
        }

        /// <summary>
        /// 更新留言栏目根节点
        /// </summary>
        private void UpdateRootGuestNode()
        {
            DbCommand cmdTarget = ConnTarget.CreateCommand();

            try
            {
                ConnTarget.Open();
                int nodeAcrossParentId = m_GuestBookChannelId + m_MaxClassId;
                StringBuilder guestKindNodeIdArray = new StringBuilder();
                guestKindNodeIdArray.Append(nodeAcrossParentId);
                // arrChildID lists the channel node first, then each child, for example
                // "104,201,202".
                foreach (int key in m_GuestKindIdToNodeId.Keys)
                {
                    guestKindNodeIdArray.Append("," + m_GuestKindIdToNodeId[key]);
                }

                // Child is set to the counted rows, not to the number of entries in the map.
                cmdTarget.CommandText = "UPDATE PE_Nodes SET Child=" + m_Count + ",arrChildID='" + guestKindNodeIdArray.ToString() + "' WHERE NodeId=" + nodeAcrossParentId;
                cmdTarget.ExecuteNonQuery();

                cmdTarget.CommandText = "INSERT INTO PE_Nodes_Model_Template (NodeID,ModelID,DefaultTemplateFile) VALUES(" + nodeAcrossParentId + "," + m_ModelId + ",N'')";
                cmdTarget.ExecuteNonQuery();
            }
            catch
            {
               
            }
            finally
            {
                ConnTarget.Close();
            }

        }
    }
}
