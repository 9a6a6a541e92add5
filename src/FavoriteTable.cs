using System;
using System.Collections.Generic;
using System.Data.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 网站升级程序：信息收藏转换。
    /// <para>旧表：PE_Favorite</para>
    /// <para>新表：PE_Favorite</para>
    /// 
    /// </summary>
    public class FavoriteTable : SimpleTable
    {

        /// <summary>
        /// 升级一个数据库的数据到另一个数据库。
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级信息收藏....\r\n");
            return base.Upgrade();
        }

        /// <summary>
        /// 设置旧数据库中表名
        /// </summary>
        protected override string OldTableName
        {
            get { return "PE_Favorite"; }
        }

        /// <summary>
        /// 设置旧数据库表中主键名
        /// </summary>
        protected override string OldPrimaryKey
        {
            get { return "ID"; }
        }


        /// <summary>
        /// 初始化字段关系
        /// </summary>
        protected override void InitRelation()
        {
            Relation.Add(new Relation("FavoriteID","ID",FieldType.Int32));
            Relation.Add(new Relation("UserID", FieldType.Int32));
            // InfoID is remapped from the old item id to a GeneralId through PE_CommonModel.
            Relation.Add(new Relation("InfoID", FieldType.Int32, new ConvertField(ConvertInfoIdField)));
            // The old DateAndTime column becomes FavoriteTime.
            Relation.Add(new Relation("FavoriteTime", "DateAndTime", FieldType.DateTime));
        }

        /// <summary>
        /// 信息id
        /// </summary>
        /// <param name="rdrSource"></param>
        /// <returns></returns>
        protected string ConvertInfoIdField(NullableDataReader rdrSource)
        { 
        int Id=0;
        // The query uses the target connection, so the matching PE_CommonModel rows must already
        // be upgraded; ChannelID gives the ModelId through the channel-model relation list.
        List<ChannelModelRelation> relations = (List<ChannelModelRelation>)AppDomain.CurrentDomain.GetData("ChannelModelRelationList_Key");
        int index = relations.BinarySearch(new ChannelModelRelation(rdrSource.GetInt32("ChannelID")), new ChannelIDComparer());
        DbCommand cmdTarget = ConnTarget.CreateCommand();
        cmdTarget.CommandText = "SELECT GeneralId FROM PE_CommonModel WHERE ItemId=" + rdrSource.GetInt32("InfoID") + " AND ModelId=" + (index < 0 ? 0 : relations[index].ModelId);
        // The looked-up GeneralId is converted with CLng to fill InfoID.
        Id = CLng(cmdTarget.ExecuteScalar());
        return Id.ToString();
        }


        /// <summary>
        /// 新表名称
        /// </summary>
        public override string NewTableName
        {
            get { return "PE_Favorite"; }
        }
    }
}
