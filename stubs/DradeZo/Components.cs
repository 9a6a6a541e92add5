// Stand-in for the outside library DradeZo.Components: the site configuration classes that the
// upgrade program reads from its Site.config defaults and writes to Website/Config/Site.config,
// with only the members that it sets.
namespace DradeZo.Components
{
    public class SiteConfigInfo
    {
        public SiteInfo SiteInfo = new SiteInfo();
        public SiteOption SiteOption = new SiteOption();
        public IPLockConfig IPLockConfig = new IPLockConfig();
        public UserConfig UserConfig = new UserConfig();
        public MailConfig MailConfig = new MailConfig();
        public ThumbsConfig ThumbsConfig = new ThumbsConfig();
        public WaterMarkConfig WaterMarkConfig = new WaterMarkConfig();
        public ShopConfig ShopConfig = new ShopConfig();
        public SmsConfig SmsConfig = new SmsConfig();
    }

    public class SiteInfo
    {
        public string SiteName;
        public string SiteTitle;
        public string SiteUrl;
        public string VirtualPath;
        public string LogoUrl;
        public string BannerUrl;
        public string Webmaster;
        public string WebmasterEmail;
        public string Copyright;
        public string MetaKeywords;
        public string MetaDescription;
    }

    public class SiteOption
    {
        public bool EnableSoftKey;
        public string AdvertisementDir;
        public int HitsOfHot;
        public string ManageDir;
        public bool IsAbsoluatePath;
        public string TemplateDir;
    }

    public class IPLockConfig
    {
        public string LockIPType;
        public string LockIPWhite;
        public string LockIPBlack;
    }

    public class UserConfig
    {
        public bool EnableUserReg;
        public bool EmailCheckReg;
        public bool AdminCheckReg;
        public bool EnableMultiRegPerEmail;
        public int UserNameLimit;
        public int UserNameMax;
        public string UserNameRegDisabled;
        public string RegFieldsMustFill;
        public bool EnableCheckCodeOfLogin;
        public bool EnableCheckCodeOfReg;
        public bool EnableQAofReg;
        public string RegQuestion1;
        public string RegAnswer1;
        public string RegQuestion2;
        public string RegAnswer2;
        public string RegQuestion3;
        public string RegAnswer3;
        public double PresentExp;
        public double PresentMoney;
        public int PresentPoint;
        public int PresentValidNum;
        public int PresentValidUnit;
        public double MoneyExchangePointByMoney;
        public double MoneyExchangePointByPoint;
        public double MoneyExchangeValidDayByMoney;
        public double MoneyExchangeValidDayByValidDay;
        public double UserExpExchangePointByExp;
        public double UserExpExchangePointByPoint;
        public double UserExpExchangeValidDayByExp;
        public double UserExpExchangeValidDayByValidDay;
        public double PresentExpPerLogin;
        public string PointName;
        public string PointUnit;
        public string EmailOfRegCheck;
    }

    public class MailConfig
    {
        public string MailServer;
        public string MailServerPassWord;
        public string MailServerUserName;
    }

    public class ThumbsConfig
    {
        public int ThumbsWidth;
        public int ThumbsHeight;
        public int ThumbsMode;
        public string AddBackColor;
    }

    public class WaterMarkConfig
    {
        public int WaterMarkType;
        public WaterMarkText WaterMarkTextInfo = new WaterMarkText();
        public WaterMarkImage WaterMarkImageInfo = new WaterMarkImage();
    }

    public class WaterMarkText
    {
        public string Text;
        public string FoneType;
        public int FoneSize;
        public string FoneColor;
        public string FoneStyle;
        public string WaterMarkPosition;
        public int WaterMarkPositionX;
        public int WaterMarkPositionY;
    }

    public class WaterMarkImage
    {
        public string ImagePath;
        public string WaterMarkPosition;
        public int WaterMarkPositionX;
        public int WaterMarkPositionY;
    }

    public class ShopConfig
    {
        public bool EnableGuestBuy;
        public float TaxRate;
        public string PrefixOrderFormNum;
        public string PrefixPaymentNum;
        public string Country;
        public string Province;
        public string City;
        public string PostCode;
        public string EmailOfOrderConfirm;
        public string EmailOfSendCard;
        public string EmailOfReceiptMoney;
        public string EmailOfRefund;
        public string EmailOfInvoice;
        public string EmailOfDeliver;
    }

    public class SmsConfig
    {
        public string UserName;
        public string MD5Key;
        public string AdminPhoneNumber;
        public bool IsAutoSendMessage;
        public string OrderMessage;
        public string RemitMessage;
        public string IncomeLogMessage;
        public string PayoutLogMessage;
        public string ExchangePointMessage;
        public string EncouragePointMessage;
        public string PayoutPointMessage;
        public string ExchangePeriodMessage;
        public string EncouragePeriodMessage;
        public string PayoutPeriodMessage;
    }
}
