-- The new site database that the stand-in serves as catalog NewSite: the tables and columns that
-- the upgrade writes and reads, with the rows that a fresh new site holds.

-- UserAdmin
CREATE TABLE PE_Admin (AdminID int PRIMARY KEY, AdminName nvarchar(50), AdminPassword nvarchar(50), UserName nvarchar(50), EnableMultiLogin bit, RndPassword nvarchar(50),
 LoginTimes int, LastLoginIP nvarchar(50), LastLoginTime datetime, LastLogoutTime datetime, LastModifyPasswordTime datetime, IsLock bit, EnableModifyPassword bit)
CREATE TABLE PE_AdminProfile (AdminName nvarchar(50), Settings ntext)
CREATE TABLE PE_Admin_Roles (AdminID int, RoleID int)
CREATE TABLE PE_UserGroups (GroupID int PRIMARY KEY, GroupName nvarchar(50), Description nvarchar(255), Settings ntext, GroupType int, GroupSetting ntext)
CREATE TABLE PE_Users (UserID int PRIMARY KEY, GroupID int, UserName nvarchar(50), UserPassword nvarchar(50), Email nvarchar(100), Question nvarchar(50), Answer nvarchar(50),
 RegTime datetime, LoginTimes int, LastLoginTime datetime, LastLoginIP nvarchar(50), Balance money, UserPoint int, UserExp int, IsLocked bit)
CREATE TABLE PE_UserGroupPurview (GroupID int PRIMARY KEY, arrClass_Browse ntext, arrClass_View ntext, arrClass_Input ntext)
CREATE TABLE PE_UserPurview (UserID int PRIMARY KEY, arrClass_Browse ntext, arrClass_View ntext, arrClass_Input ntext)
CREATE TABLE PE_Friend (ID int IDENTITY(1,1) PRIMARY KEY, UserName nvarchar(50), FriendName nvarchar(50), AddTime datetime, GroupID tinyint)
CREATE TABLE PE_Message (MessageID int IDENTITY(1,1) PRIMARY KEY, Sender nvarchar(50), Incept nvarchar(50), Title nvarchar(100), Content ntext, IsRead int, SendTime datetime,
 IsDelInbox int, IsDelSendbox int, IsSend int)

-- Common
CREATE TABLE PE_Nodes (NodeID int PRIMARY KEY, NodeIdentifier nvarchar(50), NodeType int, ParentID int, ParentPath nvarchar(255), Depth int, RootID int, Child int, arrChildID ntext,
 PrevID int, NextID int, OrderID int, NodeDir nvarchar(50), ParentDir nvarchar(255), NodeName nvarchar(50), Tips nvarchar(255), Description ntext,
 NodePicUrl nvarchar(255), Meta_Keywords nvarchar(255), Meta_Description nvarchar(255), ShowOnMenu bit, ShowOnPath bit, ShowOnMap bit, ShowOnList_Index bit,
 ShowOnList_Parent bit, PurviewType int, Creater nvarchar(50), InheritPurviewFromParent bit, WorkFlowID int, HitsOfHot int, OpenType int, ItemCount int,
 ItemChecked int, CommentCount int, Custom_Content ntext, IsCreateListPage bit, IsCreateContentPage bit, AutoCreateHtmlType int,
 ContentPageHtmlRule nvarchar(255), ListPageHtmlRule nvarchar(255), ItemAspxFileName nvarchar(255), RelateNode nvarchar(255), RelateSpecial nvarchar(255),
 DefaultTemplateFile nvarchar(255), ContainChildTemplateFile nvarchar(255), ItemOpenType int, ItemListOrderType int, UpLoadDirRule nvarchar(255),
 LinkUrl nvarchar(255), ListPagePostFix nvarchar(50), ListPageSavePathType int, Settings ntext)
INSERT INTO PE_Nodes (NodeID, NodeIdentifier, NodeType, ParentID, ParentPath, Depth, RootID, Child, arrChildID, PrevID, NextID, OrderID, NodeDir, NodeName, DefaultTemplateFile, Settings)
 VALUES (-2, N'', 0, -1, N'', 0, 0, 0, N'', 0, 0, 0, N'', N'首页', N'', N'')
CREATE TABLE PE_Model (ModelID int PRIMARY KEY, ModelName nvarchar(50), IsEshop bit, Description nvarchar(255), TableName nvarchar(50), ItemName nvarchar(50), ItemUnit nvarchar(10),
 ItemIcon nvarchar(255), IsCountHits bit, Disabled bit, Field ntext, DefaultTemplateFile nvarchar(255), EnableCharge bit, EnableSignin bit,
 AddInfoFilePath nvarchar(255), ManageInfoFilePath nvarchar(255), PreviewInfoFilePath nvarchar(255), BatchInfoFilePath nvarchar(255), Character ntext,
 MaxPerUser int, PrintTemplate nvarchar(255), CommentManageTemplate nvarchar(255))
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, TableName, ItemName, ItemUnit, Disabled) VALUES (1, N'文章', 0, N'PE_U_Article', N'文章', N'篇', 0)
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, TableName, ItemName, ItemUnit, Disabled) VALUES (2, N'软件', 0, N'PE_U_Soft', N'软件', N'个', 0)
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, TableName, ItemName, ItemUnit, Disabled) VALUES (3, N'图片', 0, N'PE_U_Photo', N'图片', N'张', 0)
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, TableName, ItemName, ItemUnit, Disabled) VALUES (4, N'商品', 1, N'PE_U_Product', N'商品', N'件', 0)
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, TableName, ItemName, ItemUnit, Disabled) VALUES (5, N'转向链接', 0, N'PE_U_RedirectLink', N'转向链接', N'个', 0)
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, TableName, ItemName, ItemUnit, Disabled) VALUES (6, N'公告', 0, N'PE_U_Announce', N'公告', N'条', 0)
INSERT INTO PE_Model (ModelID, ModelName, IsEshop, TableName, ItemName, ItemUnit, Disabled) VALUES (7, N'留言', 0, N'PE_U_GuestBook', N'留言', N'条', 0)
CREATE TABLE PE_U_Article (ID int PRIMARY KEY, TitleIntact nvarchar(255), Subheading nvarchar(255), Author nvarchar(50), CopyFrom nvarchar(50), Keyword nvarchar(255), IncludePic int,
 Content ntext, TitleFontColor nvarchar(20), Intro ntext, Stars int, PaginationType int, MaxCharPerPage int)
CREATE TABLE PE_U_Soft (ID int PRIMARY KEY, SoftVersion nvarchar(50), Author nvarchar(50), CopyFrom nvarchar(50), DemoUrl nvarchar(255), Keyword nvarchar(255), OperatingSystem nvarchar(255),
 SoftType nvarchar(50), SoftLanguage nvarchar(50), CopyrightType nvarchar(50), SoftSize int, RegUrl nvarchar(255), SoftIntro ntext, DownloadUrl ntext, DecompressPassword nvarchar(50),
 arrServerName ntext, Stars int)
CREATE TABLE PE_U_Photo (ID int PRIMARY KEY, Author nvarchar(50), CopyFrom nvarchar(50), Keyword nvarchar(255), PhotoUrl ntext, PhotoIntro ntext, Stars int)
CREATE TABLE PE_U_Product (ID int PRIMARY KEY, ProductModel nvarchar(50), ProductStandard nvarchar(50), UploadFiles ntext)
CREATE TABLE PE_U_RedirectLink (ID int PRIMARY KEY, RedirectLink nvarchar(255))
CREATE TABLE PE_U_Announce (ID int PRIMARY KEY, Content ntext, Author nvarchar(50), IsSelected bit, ShowType int, OutTime int, DateAndTime datetime)
CREATE TABLE PE_U_GuestBook (ID int PRIMARY KEY, GuestName nvarchar(50), GuestOicq nvarchar(50), GuestMsn nvarchar(100), GuestEmail nvarchar(100), GuestHomepage nvarchar(255),
 GuestImages nvarchar(50), GuestIP nvarchar(50), GuestContent ntext, ReplyNum int, LastReplyContent ntext, LastReplyGuest nvarchar(50), LastReplyTime datetime,
 LastReplyTitle nvarchar(255), GuestReply ntext, GuestReplyAdmin nvarchar(50), GuestReplyDateTime datetime, GuestIsPrivate bit, ReplyIsPrivate bit,
 GuestContentLength int, GuestFace nvarchar(50))
CREATE TABLE PE_Nodes_Model_Template (NodeID int, ModelID int, DefaultTemplateFile nvarchar(255))
CREATE TABLE PE_Keywords (KeywordID int IDENTITY(1,1) PRIMARY KEY, KeywordText nvarchar(50), KeywordType int, Priority int, Hits int, LastUseTime datetime, arrGeneralID ntext, QuoteTimes int)
CREATE TABLE PE_CommonModel (GeneralId int PRIMARY KEY, NodeId int, ModelId int, ItemId int, TableName nvarchar(50), Title nvarchar(255), Inputer nvarchar(50), Hits int, DayHits int,
 WeekHits int, MonthHits int, LinkType int, UpdateTime datetime, CreateTime datetime, TemplateFile nvarchar(255), Status int, EliteLevel int, Priority int,
 CommentAudited int, CommentUnAudited int, SigninType int, InputTime datetime, PassedTime datetime, Editor nvarchar(50), LastHitTime datetime,
 DefaultPicUrl nvarchar(255), UploadFiles ntext, PinyinTitle nvarchar(255))
CREATE TABLE PE_SigninContent (GeneralID int, Title nvarchar(255), SigninType int, Priority int, EndTime datetime, Status int)
CREATE TABLE PE_SigninLog (GeneralID int, UserName nvarchar(50), IsSignin bit, SigninTime datetime, IP nvarchar(50))
CREATE TABLE PE_ContentCharge (GeneralID int PRIMARY KEY, ChargeType int, InfoPoint int, PitchTime int, ReadTimes int, DividePercent int)
CREATE TABLE PE_FriendSite (ID int PRIMARY KEY, KindID int, LinkType int, SiteName nvarchar(50), SiteUrl nvarchar(255), SiteIntro ntext, LogoUrl nvarchar(255), SiteAdmin nvarchar(50),
 Email nvarchar(100), Hits int, Elite bit, OnTop bit, Passed bit, UpdateTime datetime)
CREATE TABLE PE_Comment (CommentId int PRIMARY KEY, GeneralId int, TopicId int, CommentTitle nvarchar(255), Email nvarchar(100), Content ntext, Face nvarchar(50),
 UpdateDateTime datetime, Position int, Status int, Agree int, Oppose int, Neutral int, Score int, IP nvarchar(50), IsElite bit, IsPrivate bit,
 UserName nvarchar(50), Reply ntext, ReplyAdmin nvarchar(50), ReplyDatetime datetime, ReplyIsPrivate bit)
CREATE TABLE PE_Favorite (FavoriteID int PRIMARY KEY, UserID int, InfoID int, FavoriteTime datetime)
CREATE TABLE PE_DownloadError (ErrorID int PRIMARY KEY, InfoID int, ErrorTimes int, ErrorDate datetime)
CREATE TABLE PE_DownServer (ServerID int PRIMARY KEY, ServerName nvarchar(50), ServerUrl nvarchar(255), ServerLogo nvarchar(255), OrderID int, ShowType int)
CREATE TABLE PE_WordReplaceItem (ItemID int PRIMARY KEY, SourceWord nvarchar(50), TargetWord nvarchar(255), ReplaceType int, ScopesType int, ReplaceTimes int, Priority int, OpenType int,
 Title nvarchar(255), IsEnabled bit)
CREATE TABLE PE_Specials (SpecialID int PRIMARY KEY, SpecialCategoryID int, SpecialName nvarchar(50), SpecialDir nvarchar(50), SpecialPic nvarchar(255), Description ntext, OrderId int,
 OpenType int, IsElite bit)
CREATE TABLE PE_SpecialCategory (SpecialCategoryID int PRIMARY KEY, SpecialCategoryName nvarchar(50), SpecialCategoryDir nvarchar(50), SpecialTemplatePath nvarchar(255), OrderId int,
 OpenType int, Description ntext)
CREATE TABLE PE_SpecialInfos (SpecialInfoID int PRIMARY KEY, SpecialID int, GeneralId int)

-- Ad
CREATE TABLE PE_Advertisement (ADID int PRIMARY KEY, UserID int, ADType int, ADName nvarchar(50), ImgUrl nvarchar(255), ImgWidth int, ImgHeight int, FlashWmode int, ADIntro ntext,
 LinkUrl nvarchar(255), LinkTarget int, LinkAlt nvarchar(255), Priority int, Setting ntext, CountView bit, Views int, CountClick bit, Clicks int, Passed bit)
CREATE TABLE PE_AdZone (ZoneID int PRIMARY KEY, ZoneName nvarchar(50), ZoneJSName nvarchar(50), ZoneIntro nvarchar(255), ZoneType int, DefaultSetting bit, ZoneSetting ntext,
 ZoneWidth int, ZoneHeight int, Active bit, ShowType int, UpdateTime datetime)
CREATE TABLE PE_Zone_Advertisement (ZoneID int, ADID int)

-- Author
CREATE TABLE PE_Author (ID int PRIMARY KEY, AuthorName nvarchar(50), Sex int, Photo nvarchar(255), Intro ntext, Passed bit, OnTop bit, IsElite bit, LastUseTime datetime)
CREATE TABLE PE_Source (ID int PRIMARY KEY, SourceName nvarchar(50), Photo nvarchar(255), Intro ntext, Address nvarchar(255), Tel nvarchar(50), Passed bit, OnTop bit, IsElite bit,
 LastUseTime datetime)

-- Crm
CREATE TABLE PE_Client (ClientID int PRIMARY KEY, ParentID int, ClientNum nvarchar(50), ClientType int, ClientName nvarchar(100), ShortedForm nvarchar(50), Area int, ClientField int,
 ValueLevel int, CreditLevel int, Importance int, ConnectionLevel int, GroupID int, SourceType int, PhaseType int, Remark ntext, VisitTimes int, ServiceTimes int,
 ComplainTimes int, LastVisitTime datetime, LastServiceTime datetime, LastComplainTime datetime, CreateTime datetime, UpdateTime datetime, Owner nvarchar(50), Balance money)
CREATE TABLE PE_Contacter (ContacterID int PRIMARY KEY, UserName nvarchar(50), ClientID int, ParentID int, UserType int, TrueName nvarchar(50), Sex int, Title nvarchar(50),
 Company nvarchar(100), Department nvarchar(50), Position nvarchar(50), Operation nvarchar(50), CompanyAddress nvarchar(255), Email nvarchar(100), Homepage nvarchar(255),
 QQ nvarchar(20), ICQ nvarchar(20), MSN nvarchar(100), Yahoo nvarchar(100), UC nvarchar(20), Aim nvarchar(50), OfficePhone nvarchar(50), PHS nvarchar(50), Fax nvarchar(50),
 NativePlace nvarchar(50), Nation nvarchar(50), Birthday datetime, IDCard nvarchar(50), Marriage int, Family ntext, Income int, Education int, GraduateFrom nvarchar(100),
 InterestsOfLife nvarchar(255), InterestsOfCulture nvarchar(255), InterestsOfAmusement nvarchar(255), InterestsOfSport nvarchar(255), InterestsOfOther nvarchar(255),
 CreateTime datetime, UpdateTime datetime, Owner nvarchar(50))
CREATE TABLE PE_Company (CompanyID int PRIMARY KEY, ClientID int, CompanyName nvarchar(100), Country nvarchar(50), Province nvarchar(50), City nvarchar(50), Address nvarchar(255),
 ZipCode nvarchar(10), Phone nvarchar(50), Fax nvarchar(50), Homepage nvarchar(255), BankOfDeposit nvarchar(100), BankAccount nvarchar(50), TaxNum nvarchar(50), StatusInField int,
 CompanySize int, BusinessScope nvarchar(255), AnnualSales nvarchar(50), ManagementForms int, RegisteredCapital nvarchar(50), CompanyIntro ntext, CompanyPic nvarchar(255))
CREATE TABLE PE_ComplainItem (ItemID int PRIMARY KEY, ClientID int, ContacterID int, ComplainType int, ComplainMode int, Title nvarchar(255), Content ntext, FirstReceiver nvarchar(50),
 DateAndTime datetime, MagnitudeOfExigence int, Process ntext, Processor nvarchar(50), Result nvarchar(255), EndTime datetime, Feedback ntext, ConfirmTime datetime,
 ConfirmCaller nvarchar(50), ConfirmScore int, ConfirmFeedback nvarchar(255), Status int, CurrentOwner nvarchar(50), Remark ntext)
CREATE TABLE PE_ServiceItem (ItemID int IDENTITY(1,1) PRIMARY KEY, ClientID int, ContacterID int, OrderID int, ServiceTime datetime, ServiceType nvarchar(50), ServiceMode nvarchar(50),
 ServiceTitle nvarchar(255), ServiceContent ntext, ServiceResult int, TakeTime int, Processor nvarchar(50), Inputer nvarchar(50), Feedback ntext, ConfirmTime datetime,
 ConfirmCaller nvarchar(50), ConfirmScore int, ConfirmFeedback ntext, Remark ntext)
CREATE TABLE PE_Dictionary (FieldID int IDENTITY(1,1) PRIMARY KEY, TableName nvarchar(50), FieldName nvarchar(50), Title nvarchar(50), FieldValue ntext)
INSERT INTO PE_Dictionary (TableName, FieldName, Title, FieldValue) VALUES (N'PE_Client', N'Area', N'区域', N'')
INSERT INTO PE_Dictionary (TableName, FieldName, Title, FieldValue) VALUES (N'PE_Client', N'ClientField', N'行业', N'')
INSERT INTO PE_Dictionary (TableName, FieldName, Title, FieldValue) VALUES (N'PE_Client', N'ValueLevel', N'价值级别', N'')

-- Producer
CREATE TABLE PE_Producer (ProducerID int PRIMARY KEY, ProducerName nvarchar(100), ProducerShortName nvarchar(50), ProducerType tinyint, Address nvarchar(255), Phone nvarchar(50),
 Fax nvarchar(50), Homepage nvarchar(255), Email nvarchar(100), ProducerIntro ntext, ProducerPhoto nvarchar(255), Passed bit, OnTop bit, IsElite bit, Hits int)
CREATE TABLE PE_Trademark (TrademarkID int IDENTITY(1,1) PRIMARY KEY, TrademarkType tinyint, ProducerID int, TrademarkName nvarchar(50), TrademarkPhoto nvarchar(255),
 TrademarkIntro ntext, Passed bit, onTop bit, IsElite bit, Hits int)

-- Bank
CREATE TABLE PE_Bank (BankID int PRIMARY KEY, BankShortName nvarchar(20), BankName nvarchar(50), Accounts nvarchar(50), CardNum nvarchar(50), HolderName nvarchar(50), BankIntro ntext,
 BankPic nvarchar(255), OrderID int, IsDefault bit, IsDisabled bit)
CREATE TABLE PE_PayPlatForm (PayPlatformID int PRIMARY KEY, PayPlatformName nvarchar(50), AccountsID nvarchar(50), MD5 nvarchar(100), Rate float, OrderID int, IsDisabled bit,
 IsDefault bit)
INSERT INTO PE_PayPlatForm (PayPlatformID, PayPlatformName, OrderID, IsDisabled, IsDefault) VALUES (8, N'支付宝', 8, 1, 0)
INSERT INTO PE_PayPlatForm (PayPlatformID, PayPlatformName, OrderID, IsDisabled, IsDefault) VALUES (13, N'财付通', 13, 1, 0)

-- Survey
CREATE TABLE PE_Survey (SurveyID int PRIMARY KEY, SurveyName nvarchar(255), Description ntext, FileName nvarchar(100), CreateDate datetime, EndTime datetime, IsOpen bit,
 NeedLogin bit, PresentPoint int, LockIPType int, LockUrl nvarchar(255), QuestionField ntext)
CREATE TABLE PE_SurveyVote (SurveyId int, QuestionId int, OptionId int, VoteAmount int)

-- Shop
CREATE TABLE PE_DeliverCharge (ID int PRIMARY KEY, TypeID int, AreaType int, arrArea ntext, ChargeMin money, ChargeMax money, ChargePerUnit money)
CREATE TABLE PE_Courier (CourierId int IDENTITY(1,1) PRIMARY KEY, ShortName nvarchar(50), FullName nvarchar(100), QueryUrl nvarchar(255))
CREATE TABLE PE_DeliverItem (ItemID int PRIMARY KEY, UserName nvarchar(50), OrderID int, DeliverDate datetime, DeliverDirection int, DeliverType int, CourierId int DEFAULT 0,
 ExpressNumber nvarchar(50), HandlerName nvarchar(50), Inputer nvarchar(50), Remark ntext, Received bit)
CREATE TABLE PE_DeliverType (TypeID int PRIMARY KEY, TypeName nvarchar(50), Intro ntext, ChargeType int, IsDefault bit, IsDisabled bit, OrderID int, ReleaseType int, MinMoney1 money,
 ReleaseCharge money, Minmoney2 money, MaxCharge money, MinMoney3 money, Charge_Min money, Charge_Max money, Charge_Percent smallint, IncludeTax int, TaxRate float)
CREATE TABLE PE_InvoiceItem (InvoiceID int IDENTITY(1,1) PRIMARY KEY, ClientID int, UserName nvarchar(50), OrderID int, InvoiceType int, InvoiceNum nvarchar(50),
 InvoiceTitle nvarchar(100), InvoiceContent ntext, InvoiceDate datetime, TotalMoney money, Drawer nvarchar(50), Inputer nvarchar(50), InputTime datetime, Memo ntext)
CREATE TABLE PE_PaymentType (TypeID int PRIMARY KEY, TypeName nvarchar(50), Intro ntext, Discount float, OrderID int, IsDefault bit, IsDisabled bit, Category int)
CREATE TABLE PE_Present (PresentID int PRIMARY KEY, PresentName nvarchar(255), Unit nvarchar(10), PresentPic nvarchar(255), ServiceTermUnit int, ServiceTerm int, Price money,
 Price_Market money, ProductCharacter int, Weight float, DownloadUrl nvarchar(255), Remark ntext, Stocks float, PresentNum nvarchar(50), AlarmNum int)
CREATE TABLE PE_CommonProduct (ProductID int PRIMARY KEY, TableName nvarchar(50), ProductName nvarchar(255), ProductType int, Unit nvarchar(10), ProductPic nvarchar(255), ServiceTermUnit int,
 ServiceTerm int, Price money, Price_Market money, Price_Member money, Price_Agent money, EnableWholesale bit, Price_Wholesale1 money, Price_Wholesale2 money,
 Price_Wholesale3 money, Number_Wholesale1 int, Number_Wholesale2 int, Number_Wholesale3 int, PresentId nvarchar(255), PresentNumber int, PresentPoint int,
 PresentExp int, PresentMoney money, StocksProject int, SalePromotionType int, MinNumber int, Discount float, IncludeTax int, TaxRate float, Properties ntext,
 Weight float, LimitNum int, EnableSale bit, EnableSingleSell bit, ProductKind int, DependentProducts nvarchar(255), DownloadUrl nvarchar(255), Remark ntext,
 ProductCharacter int, Stocks float, OrderNum float, AlarmNum int, BuyTimes int, ProductNum nvarchar(50), BarCode nvarchar(50), ProducerName nvarchar(100),
 TrademarkName nvarchar(50), ProductIntro ntext, ProductExplain ntext, ProductThumb nvarchar(255), IsHot bit, Stars int, Keyword nvarchar(255))
CREATE TABLE PE_OrderItem (ItemID int PRIMARY KEY, OrderID int, TableName nvarchar(50), Property nvarchar(255), SaleType int, Price_Market money, Price money, TruePrice money,
 Amount int, SubTotal money, BeginDate datetime, ServiceTerm int, ServiceTermUnit int, Remark ntext, PresentMoney money, PresentPoint int, PresentExp int, ProductID int,
 ProductCharacter int, Unit nvarchar(10), Weight nvarchar(50), ProductName nvarchar(255))
CREATE TABLE PE_PresentProject (ProjectID int IDENTITY(1,1) PRIMARY KEY, ProjectName nvarchar(50), BeginDate datetime, EndDate datetime, MinMoney money, MaxMoney money,
 PresentContent nvarchar(50), Price money, PresentID nvarchar(255), Cash money, PresentExp int, PresentPoint int, Disabled bit)
CREATE TABLE PE_ShoppingCarts (CartItemID int IDENTITY(1,1) PRIMARY KEY, UserName nvarchar(50), CartID nvarchar(50), UpdateTime datetime, Quantity int, IsPresent bit,
 TableName nvarchar(50), ProductID int, Property nvarchar(255))
CREATE TABLE PE_Orders (OrderID int PRIMARY KEY, OrderNum nvarchar(50), UserName nvarchar(50), ClientID int, AgentName nvarchar(50), ContacterName nvarchar(50), Address nvarchar(255),
 ZipCode nvarchar(10), Mobile nvarchar(50), Phone nvarchar(50), Email nvarchar(100), PaymentType int, DeliverType int, MoneyTotal money, MoneyGoods money, MoneyReceipt money,
 Status int, InputTime datetime, Remark ntext)
CREATE TABLE PE_TransferLog (ID int PRIMARY KEY, OrderID int, OwnerUserName nvarchar(50), TargetUserName nvarchar(50), TransferTime datetime, Poundage money, Inputer nvarchar(50),
 Remark ntext)
CREATE TABLE PE_Cards (CardID int IDENTITY(1,1) PRIMARY KEY, CardType int, TableName nvarchar(50), ProductID int, ProductName nvarchar(255), CardNum nvarchar(50), Password nvarchar(50),
 AgentName nvarchar(50), Money money, ValidNum int, ValidUnit int, EndDate datetime, UserName nvarchar(50), UseTime datetime, CreateTime datetime, OrderItemID int)
CREATE TABLE PE_BankrollItem (ItemID int PRIMARY KEY, UserName nvarchar(50), ClientID int, DateAndTime datetime, Money money, MoneyType int, CurrencyType int, EBankID int,
 Bank nvarchar(50), IncomePayout int, OrderID int, PaymentID int, Remark ntext, LogTime datetime, Inputer nvarchar(50), IP nvarchar(50))
CREATE TABLE PE_Address (AddressID int PRIMARY KEY, UserName nvarchar(50), ConsigneeName nvarchar(50), HomePhone nvarchar(50), Mobile nvarchar(50), Country nvarchar(50),
 Province nvarchar(50), City nvarchar(50), Address nvarchar(255), ZipCode nvarchar(10), IsDefault bit)
CREATE TABLE PE_PaymentLog (PaymentLogID int PRIMARY KEY, UserName nvarchar(50), OrderID int, PaymentNum nvarchar(50), PlatformID int, MoneyPay money, MoneyTrue money,
 PayTime datetime, SuccessTime datetime, Status int, PlatformInfo ntext, Remark ntext)

-- Template
CREATE TABLE PE_IncludeFile (ID int PRIMARY KEY, Name nvarchar(50), Description nvarchar(255), IncludeType int, FileName nvarchar(100), Template ntext)
