/*
 * Copies the old category table PE_Class into PE_Nodes, one node per class. It overrides only the
 * table names, the key and the column relations. It has no Upgrade override, so it writes no
 * progress line of its own. Three columns are renamed: ClassID to NodeID, ClassDir to
 * NodeIdentifier and ClassType to NodeType. Every other column is copied under the same name and
 * type.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using DradeZo.Upgrade;
using DradeZo.Common;
using DradeZo.Data;

namespace UpgradeDatabase
{
    public class NodesTable:SimpleTable
    {
        protected override string OldTableName
        {
            get { return "PE_Class"; }

        }

        protected override string OldPrimaryKey 
        {
            get { return "ClassID"; }
        }
        
        #region 新表属性
        public override string NewTableName
        {
            get { return "PE_Nodes"; }
        }

        protected override void InitRelation()
        {
            // NodeID keeps the old ClassID value. That is why the ID references copied unchanged
            // below, such as ParentID, RootID, PrevID, NextID and the arrChildID string, still
            // refer to the right nodes after migration.
            Relation.Add(new Relation("NodeID", "ClassID", FieldType.Int32));
            // ClassDir fills NodeIdentifier, while NodeDir further down is read from a separate
            // source column named NodeDir.
            Relation.Add(new Relation("NodeIdentifier", "ClassDir", FieldType.String));
            Relation.Add(new Relation("NodeType", "ClassType", FieldType.Int32));
            // The parent, path, depth, root, child and sibling columns below are copied verbatim;
            // the hierarchy is not recalculated.
            Relation.Add(new Relation("ParentID", FieldType.Int32));
            Relation.Add(new Relation("ParentPath", FieldType.String));
            Relation.Add(new Relation("Depth", FieldType.Int32));
            Relation.Add(new Relation("RootID", FieldType.Int32));
            Relation.Add(new Relation("Child", FieldType.Int32));
            Relation.Add(new Relation("arrChildID", FieldType.String));
            Relation.Add(new Relation("PrevID", FieldType.Int32));
            Relation.Add(new Relation("NextID", FieldType.Int32));
            Relation.Add(new Relation("OrderID", FieldType.Int32));
            Relation.Add(new Relation("NodeDir", FieldType.String));
            Relation.Add(new Relation("ParentDir", FieldType.String));
            Relation.Add(new Relation("NodeName", FieldType.String));
            Relation.Add(new Relation("Tips", FieldType.String));
            Relation.Add(new Relation("Description", FieldType.String));
            Relation.Add(new Relation("NodePicUrl", FieldType.String));
            Relation.Add(new Relation("Meta_Keywords", FieldType.String));
            Relation.Add(new Relation("Meta_Description", FieldType.String));
            // The ShowOn flags are read as Boolean, while PurviewType and InheritPurviewFromParent
            // after them stay Int32.
            Relation.Add(new Relation("ShowOnMenu", FieldType.Boolean));
            Relation.Add(new Relation("ShowOnPath", FieldType.Boolean));
            Relation.Add(new Relation("ShowOnMap", FieldType.Boolean));
            Relation.Add(new Relation("ShowOnList_Index", FieldType.Boolean));
            Relation.Add(new Relation("ShowOnList_Parent", FieldType.Boolean));
            Relation.Add(new Relation("PurviewType", FieldType.Int32));
            Relation.Add(new Relation("Creater", FieldType.String));
            Relation.Add(new Relation("InheritPurviewFromParent", FieldType.Int32));
            Relation.Add(new Relation("WorkFlowID", FieldType.Int32));
            Relation.Add(new Relation("HitsOfHot", FieldType.Int32));
            Relation.Add(new Relation("OpenType", FieldType.Int32));
            Relation.Add(new Relation("ItemCount", FieldType.Int32));
            Relation.Add(new Relation("ItemChecked", FieldType.Int32));
            Relation.Add(new Relation("CommentCount", FieldType.Int32));
            Relation.Add(new Relation("Custom_Content", FieldType.String));
            // Page generation settings are copied as stored: the page types as Int32 and the HTML
            // naming rules as String.
            Relation.Add(new Relation("CreateListPageType", FieldType.Int32));
            Relation.Add(new Relation("CreateContentPageType", FieldType.Int32));
            Relation.Add(new Relation("AutoCreateHtmlType", FieldType.Int32));
            Relation.Add(new Relation("ContentPageHtmlRule", FieldType.String));
            Relation.Add(new Relation("ListPageHtmlRule", FieldType.String));
            Relation.Add(new Relation("ItemAspxFileName", FieldType.String));
            // RelateNode and RelateSpecial are copied as plain strings without conversion.
            Relation.Add(new Relation("RelateNode", FieldType.String));
            Relation.Add(new Relation("RelateSpecial", FieldType.String));
            Relation.Add(new Relation("DefaultTemplateFile", FieldType.String));
            Relation.Add(new Relation("ContainChildTemplateFile", FieldType.String));
            Relation.Add(new Relation("ItemOpenType", FieldType.Int32));
            Relation.Add(new Relation("ItemListOrderType", FieldType.Int32));
            Relation.Add(new Relation("UpLoadDirRule", FieldType.String));
            Relation.Add(new Relation("LinkUrl", FieldType.String));
            // Settings is a plain String here, with no UnHtmlDecodeString typing, unlike the
            // setting columns in the advertisement and ad zone tables.
            Relation.Add(new Relation("Settings", FieldType.String));
            Relation.Add(new Relation("ListPagePostFix", FieldType.String));
            Relation.Add(new Relation("ListPageSavePathType", FieldType.Int32));
        }
        #endregion
    }
}
