/*
 * Turns each guest-book category of the source site into a child node of the guest-book channel's
 * node in the target PE_Nodes table. Upgrade first gathers the channel, the model and the ID
 * baselines. It then runs base.Upgrade, with InsertRecord writing one category row per call, and
 * afterwards updates the parent node's child count and child list. New node IDs continue after the
 * target's highest NodeID and are chained through PrevID/NextID in read order. The
 * KindID-to-NodeID map it builds is published in the AppDomain under "GuestKindIdToNodeId" for
 * GuestBookTable, so this upgrade has to run before that one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

namespace UpgradeDatabase
{
    public class GuestBookNode : AbstractTable
    {
        /// <summary>
        /// Guest-book channel ID read from the source; added to m_MaxClassId it gives the parent
        /// node ID, e.g. channel 5 with a highest class ID of 120 gives parent node 125.
        /// </summary>
        private int m_GuestBookChannelId;
        private int m_Index = 1;//记录当前插入是第几条记录
        /// <summary>
        /// Highest NodeID already used in the target; InsertRecord increments it once per row, so
        /// after each call it holds the ID of the node just written.
        /// </summary>
        private int m_MaxNodeId;
        // 最大频道ID
        private int m_MaxClassId;
        // 原留言频道目录
        private string m_GuestBookDir;
        // 页面根目录
        private int m_RootId;
        //父目录下子记录数
        private int m_Count;
        //模型id
        private int m_ModelId;
        /// <summary>
        /// Maps source KindID to new NodeID; Add throws on a duplicate KindID, and key 0 for the
        /// parent node is added only after UpdateRootGuestNode has read the map.
        /// </summary>
        private Dictionary<int, int> m_GuestKindIdToNodeId;

        public GuestBookNode()
        {
            m_GuestKindIdToNodeId = new Dictionary<int, int>();
        }

        public override string NewTableName
        {
            get { return "PE_GuestKind"; }
        }

        protected override string CountCommandText
        {
            get { return "SELECT COUNT(*) FROM PE_GuestKind"; }
        }

        protected override string SelectCommandText
        {
            get { return "SELECT * FROM PE_GuestKind ORDER BY OrderID ASC"; }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级留言类别....\r\n");
            // Order matters: the channel ID, directory, RootID, model ID and both maximum IDs must
            // all be set before base.Upgrade reaches InsertRecord.
            InitGuestBookChannelId();
            InitModelId();
            m_MaxNodeId = GetNodeMaxId();
            // Requires InitUpgradeVariables to have stored ClassMaxId first; unboxing a missing
            // value throws.
            m_MaxClassId = (int)AppDomain.CurrentDomain.GetData("ClassMaxId");
            // InsertRecord compares its running index with this count to give the last node a
            // NextID of 0, so the count must match the number of rows read.
            m_Count = base.NumberToUpgrade;
            base.Upgrade();
            // Runs while the map holds only real categories, so arrChildID lists the parent once
            // followed by each new node.
            UpdateRootGuestNode();
            // Key 0 lets messages whose KindID is 0 resolve to the parent node itself.
            m_GuestKindIdToNodeId.Add(0, m_GuestBookChannelId + m_MaxClassId);//kindid从1开始，0表示根Id的插入
            AppDomain.CurrentDomain.SetData("GuestKindIdToNodeId", m_GuestKindIdToNodeId);

            return true;
        }

        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            //节点id=栏目id+类别id(偏移量)
            int nodeId = m_GuestBookChannelId + m_MaxClassId;
            // Trace with m_MaxNodeId 200 and 3 rows: nodes 201, 202, 203 get PrevID 0, 201, 202
            // and NextID 202, 203, 0; with a single row both links are 0.
            int MaxNodeId = m_MaxNodeId + 1;
            int preNodeId = m_Index == 1 ? 0 : MaxNodeId - 1;//第一个节点的prenodeid为0
            int nextNodeId = m_Index == m_Count ? 0 : MaxNodeId + 1;//最后一个节点nextid为0
            m_Index++;
            m_MaxNodeId++;

            // A null channel directory makes nodeDir ".KindName" here, while parentDir below falls
            // back to empty; quotes are doubled because both values go inside N'...' literals.
            string nodeDir = m_GuestBookDir + "." + rdrSource.GetString("KindName");
            nodeDir = nodeDir.Replace("'", "''");
            string parentDir = (m_GuestBookDir ?? string.Empty).Replace("'", "''");

            // Each node sits at depth 1 under the parent (ParentID and ParentPath are both the
            // parent ID), takes the channel's OrderID as RootID, has no children and lists only
            // itself in arrChildID; its name comes from KindName and its description from ReadMe.
            cmdTarget.CommandText = "INSERT [dbo].[PE_Nodes] ([NodeID], [NodeIdentifier], [NodeType]" +
                                    ", [ParentID], [ParentPath], [Depth], [RootID], [Child], [arrChildID], [PrevID], [NextID]" +
                                    ", [OrderID], [NodeDir], [ParentDir], [NodeName], [Tips], [Description], [NodePicUrl]" +
                                    ", [Meta_Keywords], [Meta_Description], [ShowOnMenu], [ShowOnPath], [ShowOnMap], [ShowOnList_Index]" +
                                    ", [ShowOnList_Parent], [PurviewType], [Creater], [InheritPurviewFromParent], [WorkFlowID], [HitsOfHot]" +
                                    ", [OpenType], [ItemCount], [ItemChecked], [CommentCount], [Custom_Content]" +
                                    ", [IsCreateListPage], [IsCreateContentPage], [AutoCreateHtmlType], [ContentPageHtmlRule], [ListPageHtmlRule], [ItemAspxFileName]" +
                                    ", [RelateNode], [RelateSpecial], [DefaultTemplateFile], [ContainChildTemplateFile], [ItemOpenType], [ItemListOrderType]" +
                                    ", [UpLoadDirRule], [LinkUrl], [Settings], [ListPagePostFix], [ListPageSavePathType]" +
                                    ") VALUES (" + MaxNodeId + ", N'" + nodeDir + "', 1, " + nodeId + ", N'" + nodeId + "', 1, " + m_RootId + ", 0, N'" + MaxNodeId + "', "
                                    + preNodeId + ", " + nextNodeId + ", " + rdrSource.GetInt32("OrderID") + "," + rdrSource.GetInsertString("KindName")
                                    + ", N'/" + parentDir + "/', " + rdrSource.GetInsertString("KindName") + ", N'', " + rdrSource.GetInsertString("ReadMe") + ", N'', N'', N'', 1, 1, 1, 1, 1, 0, N'', 0, 1, 0, 0, 0, 0, 0, N'', 0, 0, 0, N'/', N'', N'', N'', N'', N'/栏目页模板/默认留言子栏目列表模板.html', N'/栏目页模板/默认留言子栏目列表模板.html', 0, 0, NULL, N'', N'<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<q1:NodeSettingInfo xmlns:q1=\"http://www.dradezo.net\">\r\n  <q1:EnableAddWhenHasChild>true</q1:EnableAddWhenHasChild>\r\n  <q1:EnableProtect>true</q1:EnableProtect>\r\n  <q1:EnableComment>true</q1:EnableComment>\r\n  <q1:EnableTouristsComment>true</q1:EnableTouristsComment>\r\n  <q1:CommentNeedCheck>false</q1:CommentNeedCheck>\r\n  <q1:PresentExp>0</q1:PresentExp>\r\n  <q1:DefaultItemPoint>0</q1:DefaultItemPoint>\r\n  <q1:DefaultItemChargeType>0</q1:DefaultItemChargeType>\r\n  <q1:DefaultItemPitchTime>0</q1:DefaultItemPitchTime>\r\n  <q1:DefaultItemReadTimes>0</q1:DefaultItemReadTimes>\r\n  <q1:DefaultItemDividePercent>0</q1:DefaultItemDividePercent>\r\n  <q1:AutoUpdatePages>0</q1:AutoUpdatePages>\r\n</q1:NodeSettingInfo>', N'', 0)\r\n";

            cmdTarget.ExecuteNonQuery();


            // Links the new node to the guest-book model found by InitModelId; m_ModelId is 0 if
            // that lookup failed.
            cmdTarget.CommandText = "INSERT INTO PE_Nodes_Model_Template (NodeID,ModelID,DefaultTemplateFile) VALUES(" + MaxNodeId + "," + m_ModelId + ",N'')";
            cmdTarget.ExecuteNonQuery();
            // Recorded only after both inserts succeed, so a row whose insert throws leaves no
            // mapping for its KindID.
            m_GuestKindIdToNodeId.Add(rdrSource.GetInt32("KindID"), MaxNodeId);


        }


        //初始化留言栏目Id
        protected void InitGuestBookChannelId()
        {
            // Reads the first source channel with ModuleType 4; an error or an empty result is
            // swallowed, leaving the channel ID 0 and the directory null, and GuestBookChannelId
            // is published only when a row is found.
            System.Data.Common.DbCommand cmdSource = ConnSource.CreateCommand();
            cmdSource.CommandText = "SELECT * FROM PE_Channel WHERE ModuleType=4";
            try
            {
                ConnSource.Open();
                using (NullableDataReader rdrTable = new NullableDataReader(cmdSource.ExecuteReader()))
                {
                    if (rdrTable.Read())
                    {
                        m_GuestBookChannelId = rdrTable.GetInt32("ChannelID");
                        AppDomain.CurrentDomain.SetData("GuestBookChannelId", m_GuestBookChannelId);
                        m_GuestBookDir = rdrTable.GetString("ChannelDir");
                        /**
                         * root node orderid=0,but its id is channelid
                         * when inserting guest book information nodes,we should get the rootid
                         * RootId==OrderId of parentId in PE_Nodes
                         * 
                         * */
                        m_RootId = rdrTable.GetInt32("OrderID");//Root目录的orderid

                    }
                }
            }
            catch { }
            finally
            {
                ConnSource.Close();
            }
        }

        //初始化_U_GuestBook模型id
        private void InitModelId()
        {
            // Looks up the target model registered for PE_U_GuestBook; a missing row or any error
            // leaves m_ModelId at 0.
            System.Data.Common.DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT ModelID FROM PE_Model WHERE [TableName]='PE_U_GuestBook'";
            try
            {
                ConnTarget.Open();
                Object o = cmdTarget.ExecuteScalar();
                if (o != null)
                {
                    m_ModelId = (int)o;
                }
            }
            catch { }
            finally
            {
                ConnTarget.Close();
            }
        }
        //获取最大nodeId
        private int GetNodeMaxId()
        {
            System.Data.Common.DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "SELECT Max(NodeID) FROM PE_Nodes";
            try
            {
                ConnTarget.Open();
                // Any error returns 0, so new node IDs then start at 1.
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

        //子节点插入后需要更新根目录下子记录数
        private void UpdateRootGuestNode()
        {
            System.Data.Common.DbCommand cmdTarget = ConnTarget.CreateCommand();
            try
            {
                ConnTarget.Open();
                // Same parent ID that InsertRecord computes; e.g. parent 125 with kinds mapped to
                // 201 and 202 gives arrChildID "125,201,202", and Child is set to m_Count.
                int NodeID = m_GuestBookChannelId + m_MaxClassId;
                StringBuilder arrChildID = new StringBuilder();
                arrChildID.Append(NodeID);
                foreach (int key in m_GuestKindIdToNodeId.Keys)
                {
                    arrChildID.Append("," + m_GuestKindIdToNodeId[key]);
                }

                cmdTarget.CommandText = "UPDATE PE_Nodes SET Child=" + m_Count + ",arrChildID='" + arrChildID.ToString() + "' WHERE NodeId=" + NodeID;
                cmdTarget.ExecuteNonQuery();

                // The parent node also gets a model-template row; an error in either statement is
                // swallowed.
                cmdTarget.CommandText = "INSERT INTO PE_Nodes_Model_Template (NodeID,ModelID,DefaultTemplateFile) VALUES(" + NodeID + "," + m_ModelId + ",N'')";
                cmdTarget.ExecuteNonQuery();

            }
            catch { }
            finally
            {
                ConnTarget.Close();
            }
        }
    }
}
