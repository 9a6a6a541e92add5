using DradeZo.Enums;

namespace UpgradeDatabase
{
    public class NodesTable : SimpleTable
    {
        protected override string OldTableName
        {
            get { return "PE_Class"; }
        }
        protected override string OldPrimaryKey
        {
            get { return "ClassID"; }
        }

        public override string NewTableName
        {
            get { return "PE_Nodes"; }
        }
        protected override void InitRelation()
        {
            //init field relation
            this.Relation.Add(new Relation("NodeID", "ClassID", FieldType.Int32));
            this.Relation.Add(new Relation("NodeIdentifier", "ClassDir", FieldType.String));
            this.Relation.Add(new Relation("NodeType", "ClassType", FieldType.Int32));
            this.Relation.Add(new Relation("ParentID", FieldType.Int32));
            this.Relation.Add(new Relation("ParentPath", FieldType.String));
            this.Relation.Add(new Relation("Depth", FieldType.Int32));
            this.Relation.Add(new Relation("RootID", FieldType.Int32));
            this.Relation.Add(new Relation("Child", FieldType.Int32));
            this.Relation.Add(new Relation("arrChildID", FieldType.String));
            this.Relation.Add(new Relation("PrevID", FieldType.Int32));
            this.Relation.Add(new Relation("NextID", FieldType.Int32));
            this.Relation.Add(new Relation("OrderID", FieldType.Int32));
            this.Relation.Add(new Relation("NodeDir", FieldType.String));
            this.Relation.Add(new Relation("ParentDir", FieldType.String));
            this.Relation.Add(new Relation("NodeName", FieldType.String));
            this.Relation.Add(new Relation("Tips", FieldType.String));
            this.Relation.Add(new Relation("Description", FieldType.String));
            this.Relation.Add(new Relation("NodePicUrl", FieldType.String));
            this.Relation.Add(new Relation("Meta_Keywords", FieldType.String));
            this.Relation.Add(new Relation("Meta_Description", FieldType.String));
            this.Relation.Add(new Relation("ShowOnMenu", FieldType.Boolean));
            this.Relation.Add(new Relation("ShowOnPath", FieldType.Boolean));
            this.Relation.Add(new Relation("ShowOnMap", FieldType.Boolean));
            this.Relation.Add(new Relation("ShowOnList_Index", FieldType.Boolean));
            this.Relation.Add(new Relation("ShowOnList_Parent", FieldType.Boolean));
            this.Relation.Add(new Relation("PurviewType", FieldType.Int32));
            this.Relation.Add(new Relation("Creater", FieldType.String));
            this.Relation.Add(new Relation("InheritPurviewFromParent", FieldType.Int32));
            this.Relation.Add(new Relation("WorkFlowID", FieldType.Int32));
            this.Relation.Add(new Relation("HitsOfHot", FieldType.Int32));
            this.Relation.Add(new Relation("OpenType", FieldType.Int32));
            this.Relation.Add(new Relation("ItemCount", FieldType.Int32));
            this.Relation.Add(new Relation("ItemChecked", FieldType.Int32));
            this.Relation.Add(new Relation("CommentCount", FieldType.Int32));
            this.Relation.Add(new Relation("Custom_Content", FieldType.String));
            this.Relation.Add(new Relation("CreateListPageType", FieldType.Int32));
            this.Relation.Add(new Relation("CreateContentPageType", FieldType.Int32));
            this.Relation.Add(new Relation("AutoCreateHtmlType", FieldType.Int32));
            this.Relation.Add(new Relation("ContentPageHtmlRule", FieldType.String));
            this.Relation.Add(new Relation("ListPageHtmlRule", FieldType.String));
            this.Relation.Add(new Relation("ItemAspxFileName", FieldType.String));
            this.Relation.Add(new Relation("RelateNode", FieldType.String));
            this.Relation.Add(new Relation("RelateSpecial", FieldType.String));
            this.Relation.Add(new Relation("DefaultTemplateFile", FieldType.String));
            this.Relation.Add(new Relation("ContainChildTemplateFile", FieldType.String));
            this.Relation.Add(new Relation("ItemOpenType", FieldType.Int32));
            this.Relation.Add(new Relation("ItemListOrderType", FieldType.Int32));
            this.Relation.Add(new Relation("UpLoadDirRule", FieldType.String));
            this.Relation.Add(new Relation("LinkUrl", FieldType.String));
            this.Relation.Add(new Relation("Settings", FieldType.String));
            this.Relation.Add(new Relation("ListPagePostFix", FieldType.String));
            this.Relation.Add(new Relation("ListPageSavePathType", FieldType.Int32));
        }
    }
}
