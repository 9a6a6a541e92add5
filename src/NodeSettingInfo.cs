using System.Xml.Serialization;

namespace UpgradeDatabase
{
    /// <summary>
    /// The settings of a new node, stored as XML in PE_Nodes.Settings; the defaults are those the
    /// new database holds for a node (GuestBookNode writes the same XML).
    /// </summary>
    [XmlRoot(Namespace = "http://www.dradezo.net")]
    public class NodeSettingInfo
    {
        public bool EnableAddWhenHasChild = true;
        public bool EnableProtect = true;
        public bool EnableComment = true;
        public bool EnableTouristsComment = true;
        public bool CommentNeedCheck;
        public int PresentExp;
        public int DefaultItemPoint;
        public int DefaultItemChargeType;
        public int DefaultItemPitchTime;
        public int DefaultItemReadTimes;
        public int DefaultItemDividePercent;
        public int AutoUpdatePages;
    }
}
