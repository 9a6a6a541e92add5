/*
 * Migrates the old site configuration row into a Site.config XML file instead of a table row.
 * Upgrade logs a start line, then InitUpgrade reads the default template project name into a
 * field, then control passes to the base Upgrade. InsertRecord deserializes the default
 * Site.config embedded in the assembly. It overwrites the mapped sections with values from the
 * source reader, renaming and reshaping some of them. It then serializes the result to
 * Website/Config/Site.config under the application base directory. The two static regexes pull the
 * keyword and description text out of stored meta tags.
 */
using System;
using System.Text.RegularExpressions;
using DradeZo.Components;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Text;
using System.Data.Common;
using System.Data;
using System.Reflection;

namespace UpgradeDatabase
{
    /// <summary>
    /// Table upgrader for the site configuration; it targets PE_Config and plugs its own
    /// InsertRecord into the AbstractTable flow.
    /// </summary>
    public class ConfigTable : AbstractTable
    {
        /// <summary>
        /// Name of the source's default template project, set by InitUpgrade; InsertRecord builds
        /// TemplateDir from it, so InitUpgrade must run before any InsertRecord call.
        /// </summary>
        private string m_DefaultTemplateProject;

        /// <summary>
        /// 新库中的表名
        /// </summary>
        /// <returns>新库中的表名</returns>
        public override string NewTableName
        {
            // Target table name reported to the base class.
            get { return "PE_Config"; }
        }

        /// <summary>
        /// 取得记录条数的Command对象的查询文本，不包含WHERE和ORDER BY部分
        /// </summary>
        /// <returns>取得记录条数的Command对象的查询文本，不包含WHERE和ORDER BY部分</returns>
        protected override string CountCommandText
        {
            // Counts the source rows; no filter is added here.
            get { return "SELECT COUNT(*) FROM PE_Config"; }
        }

        /// <summary>
        /// 取得记录的Command对象的查询文本，不包含WHERE和ORDER BY部分
        /// </summary>
        /// <returns>取得记录的Command对象的查询文本，不包含WHERE和ORDER BY 部分</returns>
        protected override string SelectCommandText
        {
            // Selects every column, since InsertRecord reads many columns by name.
            get { return "SELECT * FROM PE_Config"; }
        }

        /// <summary>
        /// Logs a timestamped start line, loads the default template project, then delegates the
        /// rest of the upgrade to the base class.
        /// </summary>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级网站信息配置....\r\n");
            // Must come before base.Upgrade so m_DefaultTemplateProject is filled when
            // InsertRecord reads it.
            InitUpgrade();
            return base.Upgrade();
        }

        /// <summary>
        /// Opens the source connection just long enough for one scalar query, and stores the result
        /// for InsertRecord.
        /// </summary>
        protected void InitUpgrade()
        {
            ConnSource.Open();

            DbCommand cmdSource = ConnSource.CreateCommand();
            // SQL Server stores the flag as a bit and needs the literal 1, while other providers
            // here accept the boolean literal true.
            if (SourceProvider == "System.Data.SqlClient")
                cmdSource.CommandText = "SELECT TemplateProjectName FROM PE_TemplateProject WHERE IsDefault=1";
            else
                cmdSource.CommandText = "SELECT TemplateProjectName FROM PE_TemplateProject WHERE IsDefault=true";
            // ExecuteScalar returns null when no project is marked default, which the cast keeps
            // as null; TemplateDir then becomes just "/Template/".
            m_DefaultTemplateProject = (string)cmdSource.ExecuteScalar();

            // The connection is closed again so the base class can open it itself later.
            ConnSource.Close();
        }

        /// <summary>
        /// override to fix the records
        /// </summary>
        /// <param name="cmdTarget"></param>
        /// <param name="rdrSource"></param>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            //获取 Site.config 默认的配置数据
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("UpgradeDatabase.UpgradeConfig.Site.config");
            // The embedded defaults are reloaded on each call, so any setting not mapped below
            // keeps its shipped default value.
            XmlSerializer serializer = new XmlSerializer(typeof(SiteConfigInfo));
            SiteConfigInfo config = (SiteConfigInfo)serializer.Deserialize(stream);
            stream.Close();

            //1.--------------站点设置
            SiteInfo siteInfo = config.SiteInfo;
            siteInfo.SiteName = rdrSource.GetUnHtmlDecodeString("SiteName");
            siteInfo.SiteTitle = rdrSource.GetUnHtmlDecodeString("SiteTitle");
            siteInfo.SiteUrl = rdrSource.GetUnHtmlDecodeString("SiteUrl");
            siteInfo.VirtualPath = rdrSource.GetUnHtmlDecodeString("InstallDir");
            siteInfo.LogoUrl = rdrSource.GetUnHtmlDecodeString("LogoUrl");
            siteInfo.BannerUrl = rdrSource.GetUnHtmlDecodeString("BannerUrl");
            siteInfo.Webmaster = rdrSource.GetUnHtmlDecodeString("WebmasterName");
            siteInfo.WebmasterEmail = rdrSource.GetUnHtmlDecodeString("WebmasterEmail");
            siteInfo.Copyright = rdrSource.GetUnHtmlDecodeString("Copyright");
            // The old columns hold whole meta tags; only the content attribute's text is kept, via
            // the regex helpers below.
            siteInfo.MetaKeywords = GetMetaKeywords(rdrSource.GetUnHtmlDecodeString("Meta_Keywords"));
            siteInfo.MetaDescription = GetMetaDescription(rdrSource.GetUnHtmlDecodeString("Meta_Description"));


            //2.--------------基本选项设置
            SiteOption siteOption = config.SiteOption;
            siteOption.EnableSoftKey = rdrSource.GetBoolean("EnableSoftKey");
            siteOption.AdvertisementDir = rdrSource.GetUnHtmlDecodeString("ADDir");
            siteOption.HitsOfHot = rdrSource.GetInt32("HitsOfHot");
            siteOption.ManageDir = rdrSource.GetUnHtmlDecodeString("AdminDir");
            // A SiteUrlType of 0 maps to relative paths; any other value, such as 1 or 2, maps to
            // absolute.
            siteOption.IsAbsoluatePath = (rdrSource.GetInt32("SiteUrlType") == 0 ? false : true);
            // Built from the template name read by InitUpgrade, e.g. "Default" gives
            // "/Template/Default".
            siteOption.TemplateDir = "/Template/" + m_DefaultTemplateProject;


            //3.--------------静态页面设置
            //4.--------------SEO设置//via:siteInfo

            //5.--------------安全设置
            IPLockConfig ipLockConfig = config.IPLockConfig;
            // The numeric lock type is stored as text in the new config, e.g. 2 becomes "2".
            ipLockConfig.LockIPType = rdrSource.GetInt32("LockIPType").ToString();
            string ip = rdrSource.GetString("LockIP");
            // The old column packs both lists as "white|||black"; without the separator both lists
            // are set empty instead of keeping either side.
            if (ip.IndexOf("|||", StringComparison.CurrentCultureIgnoreCase) == -1)
            {
                ipLockConfig.LockIPWhite = "";
                ipLockConfig.LockIPBlack = "";
            }
            else
            {
                // For "a|||b" the white list is "a" and the black list "b"; any third part after
                // another separator is dropped.
                string[] ipSplit = ip.Split(new string[] { "|||" }, StringSplitOptions.None);
                ipLockConfig.LockIPWhite = ipSplit[0];
                ipLockConfig.LockIPBlack = ipSplit[1];
            }

            //7.--------------用户设置
            UserConfig userConfig = config.UserConfig;
            userConfig.EnableUserReg = rdrSource.GetBoolean("EnableUserReg");
            userConfig.EmailCheckReg = rdrSource.GetBoolean("EmailCheckReg");
            userConfig.AdminCheckReg = rdrSource.GetBoolean("AdminCheckReg");
            userConfig.EnableMultiRegPerEmail = rdrSource.GetBoolean("EnableMultiRegPerEmail");
            userConfig.UserNameLimit = rdrSource.GetInt32("UserNameLimit");
            userConfig.UserNameMax = rdrSource.GetInt32("UserNameMax");
            userConfig.UserNameRegDisabled = rdrSource.GetUnHtmlDecodeString("UserName_RegDisabled");
            userConfig.RegFieldsMustFill = rdrSource.GetUnHtmlDecodeString("RegFields_MustFill");
            userConfig.EnableCheckCodeOfLogin = rdrSource.GetBoolean("EnableCheckCodeOfLogin");
            userConfig.EnableCheckCodeOfReg = rdrSource.GetBoolean("EnableCheckCodeOfReg");

            userConfig.EnableQAofReg = rdrSource.GetBoolean("EnableQAofReg");
            // Three questions and answers were stored in one column as
            // "Q1$$$A1$$$Q2$$$A2$$$Q3$$$A3".
            string qAofReg = rdrSource.GetString("QAofReg");
            string[] sque = new string[] { };
            if (!string.IsNullOrEmpty(qAofReg))
                sque = qAofReg.Split(new string[] { "$$$" }, StringSplitOptions.None);
            // Only exactly six parts are used; an empty value (zero parts) or, say, four parts
            // falls back to the built-in sample questions and answers.
            if ((sque == null) || (sque.Length != 6))
                sque = new string[] { "问题一", "答案一", "问题二", "答案二", "问题三", "答案三" };
            userConfig.RegQuestion1 = sque[0]; userConfig.RegAnswer1 = sque[1];
            userConfig.RegQuestion2 = sque[2]; userConfig.RegAnswer2 = sque[3];
            userConfig.RegQuestion3 = sque[4]; userConfig.RegAnswer3 = sque[5];

            userConfig.PresentExp = rdrSource.GetDouble("PresentExp");
            userConfig.PresentMoney = rdrSource.GetDouble("PresentMoney");
            userConfig.PresentPoint = rdrSource.GetInt32("PresentPoint");
            userConfig.PresentValidNum = rdrSource.GetInt32("PresentValidNum");
            userConfig.PresentValidUnit = rdrSource.GetInt32("PresentValidUnit");

            // The old single exchange rate becomes one side of a ratio whose other side is fixed
            // at 1, e.g. a stored 10 gives 10 to 1.
            userConfig.MoneyExchangePointByMoney = rdrSource.GetDouble("MoneyExchangePoint");
            userConfig.MoneyExchangePointByPoint = 1;
            userConfig.MoneyExchangeValidDayByMoney = rdrSource.GetDouble("MoneyExchangeValidDay");
            userConfig.MoneyExchangeValidDayByValidDay = 1;
            userConfig.UserExpExchangePointByExp = rdrSource.GetDouble("UserExpExchangePoint");
            userConfig.UserExpExchangePointByPoint = 1;
            userConfig.UserExpExchangeValidDayByExp = rdrSource.GetDouble("UserExpExchangeValidDay");
            userConfig.UserExpExchangeValidDayByValidDay = 1;
            // Read through GetValue and Convert so any numeric column type converts to double.
            userConfig.PresentExpPerLogin = Convert.ToDouble(rdrSource.GetValue("PresentExpPerLogin"));
            userConfig.PointName = rdrSource.GetUnHtmlDecodeString("PointName");
            userConfig.PointUnit = rdrSource.GetUnHtmlDecodeString("PointUnit");
            userConfig.EmailOfRegCheck = rdrSource.GetUnHtmlDecodeString("EmailOfRegCheck");

            //8.--------------电子邮件设置
            MailConfig mailConfig = config.MailConfig;
            mailConfig.MailServer = rdrSource.GetUnHtmlDecodeString("MailServer");
            mailConfig.MailServerPassWord = rdrSource.GetUnHtmlDecodeString("MailServerPassWord");
            mailConfig.MailServerUserName = rdrSource.GetUnHtmlDecodeString("MailServerUserName");

            //9.--------------图片设置
            ThumbsConfig thumbConfig = config.ThumbsConfig;
            thumbConfig.ThumbsWidth = rdrSource.GetInt32("Thumb_DefaultWidth");
            thumbConfig.ThumbsHeight = rdrSource.GetInt32("Thumb_DefaultHeight");
            thumbConfig.ThumbsMode = rdrSource.GetInt32("Thumb_Arithmetic");
            thumbConfig.AddBackColor = rdrSource.GetUnHtmlDecodeString("Thumb_BackgroundColor");

            //9.--------------图片水印设置
            WaterMarkConfig wmConfig = config.WaterMarkConfig;
            wmConfig.WaterMarkType = rdrSource.GetInt32("Watermark_Type");

            WaterMarkText wmTextInfo = wmConfig.WaterMarkTextInfo;
            wmTextInfo.Text = rdrSource.GetUnHtmlDecodeString("Watermark_Text");
            wmTextInfo.FoneType = rdrSource.GetUnHtmlDecodeString("Watermark_Text_FontName");
            wmTextInfo.FoneSize = rdrSource.GetInt32("Watermark_Text_FontSize");
            wmTextInfo.FoneColor = rdrSource.GetUnHtmlDecodeString("Watermark_Text_FontColor");
            // The old bold flag becomes the style name "Bold" when true or an empty style when
            // false.
            wmTextInfo.FoneStyle = rdrSource.GetBoolean("Watermark_Text_Bold") ? "Bold" : "";
            wmTextInfo.WaterMarkPosition = rdrSource.GetInt32("Watermark_Position").ToString();
            wmTextInfo.WaterMarkPositionX = rdrSource.GetInt32("Watermark_Position_X");
            wmTextInfo.WaterMarkPositionY = rdrSource.GetInt32("Watermark_Position_Y");

            // Text and image watermarks share the same old position columns, so both get identical
            // placement.
            WaterMarkImage wmImageInfo = wmConfig.WaterMarkImageInfo;            
            wmImageInfo.ImagePath = rdrSource.GetUnHtmlDecodeString("Watermark_Images_FileName");
            wmImageInfo.WaterMarkPosition = rdrSource.GetInt32("Watermark_Position").ToString();
            wmImageInfo.WaterMarkPositionX = rdrSource.GetInt32("Watermark_Position_X");
            wmImageInfo.WaterMarkPositionY = rdrSource.GetInt32("Watermark_Position_Y");

            //12.--------------产品和订单设置
            ShopConfig shopConfig = config.ShopConfig;
            shopConfig.EnableGuestBuy = rdrSource.GetBoolean("EnableGuestBuy");
            // The value is turned into text and parsed, so any column type whose text is a number
            // converts to float.
            shopConfig.TaxRate = float.Parse(rdrSource.GetValue("TaxRate").ToString());
            shopConfig.PrefixOrderFormNum = rdrSource.GetUnHtmlDecodeString("Prefix_OrderFormNum");
            shopConfig.PrefixPaymentNum = rdrSource.GetUnHtmlDecodeString("Prefix_PaymentNum");
            // The short country name "中国" is expanded to the full name "中华人民共和国"; any other value
            // is copied unchanged.
            shopConfig.Country = rdrSource.GetUnHtmlDecodeString("Country") == "中国" ? "中华人民共和国" : rdrSource.GetUnHtmlDecodeString("Country");
            shopConfig.Province = rdrSource.GetUnHtmlDecodeString("Province");
            shopConfig.City = rdrSource.GetUnHtmlDecodeString("City");
            shopConfig.PostCode = rdrSource.GetUnHtmlDecodeString("PostCode");
            // Every stored message template goes through ReplaceOrderFormNum so the old order
            // number placeholder matches the new name.
            shopConfig.EmailOfOrderConfirm = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("EmailOfOrderConfirm"));
            shopConfig.EmailOfSendCard = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("EmailOfSendCard"));
            shopConfig.EmailOfReceiptMoney = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("EmailOfReceiptMoney"));
            // The refund email is taken from the old MessageOfRefund column, as there is no
            // EmailOfRefund column.
            shopConfig.EmailOfRefund = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfRefund"));
            shopConfig.EmailOfInvoice = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("EmailOfInvoice"));
            shopConfig.EmailOfDeliver = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("EmailOfDeliver"));

            //13.--------------手机短信设置
            SmsConfig smsConfig = config.SmsConfig;
            smsConfig.UserName = rdrSource.GetUnHtmlDecodeString("SMSUserName");
            smsConfig.MD5Key = rdrSource.GetUnHtmlDecodeString("SMSKey");
            smsConfig.AdminPhoneNumber = rdrSource.GetUnHtmlDecodeString("Mobiles");
            smsConfig.IsAutoSendMessage = rdrSource.GetBoolean("SendMessageToAdminWhenOrder");
            smsConfig.OrderMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfOrder"));
            smsConfig.RemitMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfAddRemit"));
            smsConfig.IncomeLogMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfAddIncome"));
            smsConfig.PayoutLogMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfAddPayment"));
            smsConfig.ExchangePointMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfExchangePoint"));
            smsConfig.EncouragePointMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfAddPoint"));
            smsConfig.PayoutPointMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfMinusPoint"));
            smsConfig.ExchangePeriodMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfExchangeValid"));
            smsConfig.EncouragePeriodMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfAddValid"));
            smsConfig.PayoutPeriodMessage = ReplaceOrderFormNum(rdrSource.GetUnHtmlDecodeString("MessageOfMinusValid"));

            //-----------------序列化到文件
            string configName = "Site.config";
            // Written to Website/Config/Site.config under the application base directory, not into
            // the target database.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Website/Config/" + configName);

            FileInfo fileInfo = new FileInfo(path);
            // The config folder is created when absent so that opening the FileStream does not
            // fail.
            if (!Directory.Exists(fileInfo.DirectoryName)) Directory.CreateDirectory(fileInfo.DirectoryName);

            serializer = new XmlSerializer(typeof(SiteConfigInfo));
            // FileMode.Create replaces any existing Site.config, so repeated runs keep only the
            // last record written.
            using (Stream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                XmlTextWriter xmlWriter = new XmlTextWriter(fileStream, Encoding.UTF8);
                xmlWriter.Formatting = Formatting.Indented;

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // The empty prefix mapping stops the serializer from emitting the xsi and xsd
                // namespace declarations on the root element.
                ns.Add("", "");

                serializer.Serialize(xmlWriter, config, ns);
            }
        }

        /// <summary>
        /// 4.0以前版本 订单中使用{$OrderFormNum}表示订单号
        /// </summary>
        /// <param name="input">替换前的邮件或短信内容</param>
        /// <returns>替换后的邮件或短信内容</returns>
        private static string ReplaceOrderFormNum(string input)
        {
            // Null or empty input is returned unchanged; otherwise every occurrence is replaced,
            // e.g. "单号{$OrderFormNum}" becomes "单号{$OrderNum}".
            if (!string.IsNullOrEmpty(input))
            {
                return input.Replace("{$OrderFormNum}", "{$OrderNum}");
            }

            return input;
        }

        /// <summary>
        /// 匹配页面Meta中设置的Keywords
        /// </summary>
        /// <param name="metaKeywords">页面Meta</param>
        /// <returns></returns>
        private static string GetMetaKeywords(string metaKeywords)
        {
            // Returns the content text of a keywords meta tag in either attribute order, e.g.
            // <meta name="keywords" content="a,b"> gives "a,b"; with no match the group value is
            // an empty string.
            return m_KeyWordRegex.Match(metaKeywords).Groups["KeyWords"].Value;
        }

        /// <summary>
        /// 匹配页面Meta中设置的description
        /// </summary>
        /// <param name="metaDescription">页面Meta</param>
        /// <returns></returns>
        private static string GetMetaDescription(string metaDescription)
        {
            // Same as GetMetaKeywords but for the description tag; a failed match yields an empty
            // string rather than null.
            return m_DescriptionRegex.Match(metaDescription).Groups["description"].Value;
        }
        #region Fields

        /// <summary>
        /// Two alternatives cover name-before-content and content-before-name; the captured text
        /// stops at the first quote or '&gt;'. ExplicitCapture keeps only the named group.
        /// </summary>
        private static readonly Regex m_KeyWordRegex =
            new Regex(
                @"<meta\s*name\s*=\s*['""]?keywords['""]?\s*content\s*=\s*['""]?(?<KeyWords>[^'"">]*)['""]?[^>]*>|<meta\s*content\s*=\s*['""]?(?<KeyWords>[^'"">]*)['""]?\s*name\s*=\s*['""]?keywords['""]?\s*[^>]*>",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ExplicitCapture);
        /// <summary>
        /// Same pattern shape as m_KeyWordRegex with "description" as the matched name and group;
        /// IgnoreCase also accepts uppercase tags such as &lt;META NAME=DESCRIPTION ...&gt;.
        /// </summary>
        private static readonly Regex m_DescriptionRegex =
            new Regex(
                @"<meta\s*name\s*=\s*['""]?description['""]?\s*content\s*=\s*['""]?(?<description>[^'"">]*)['""]?[^>]*>|<meta\s*content\s*=\s*['""]?(?<description>[^'"">]*)['""]?\s*name\s*=\s*['""]?description['""]?\s*[^>]*>",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ExplicitCapture);

       
        #endregion
    }
}
