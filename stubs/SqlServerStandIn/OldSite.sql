-- The old site database that the stand-in serves as catalog OldSite: the tables and columns that
-- the upgrade reads, with a small sample site in them.

-- Every upgrade
CREATE TABLE PE_TemplateProject (TemplateProjectID int PRIMARY KEY, TemplateProjectName nvarchar(50), IsDefault bit, Intro ntext)
INSERT INTO PE_TemplateProject VALUES (1, N'默认方案', 1, N'默认模板方案')
INSERT INTO PE_TemplateProject VALUES (2, N'蓝色''风格', 0, NULL)

CREATE TABLE PE_Config (SiteName nvarchar(50), SiteTitle nvarchar(100), SiteUrl nvarchar(100), InstallDir nvarchar(50), LogoUrl nvarchar(100), BannerUrl nvarchar(100),
 WebmasterName nvarchar(50), WebmasterEmail nvarchar(100), Copyright ntext, Meta_Keywords ntext, Meta_Description ntext, EnableSoftKey bit, ADDir nvarchar(50), HitsOfHot int,
 AdminDir nvarchar(50), SiteUrlType int, LockIPType int, LockIP ntext, EnableUserReg bit, EmailCheckReg bit, AdminCheckReg bit, EnableMultiRegPerEmail bit, UserNameLimit int,
 UserNameMax int, UserName_RegDisabled ntext, RegFields_MustFill ntext, EnableCheckCodeOfLogin bit, EnableCheckCodeOfReg bit, EnableQAofReg bit, QAofReg ntext,
 PresentExp float, PresentMoney money, PresentPoint int, PresentValidNum int, PresentValidUnit int, MoneyExchangePoint float, MoneyExchangeValidDay float,
 UserExpExchangePoint float, UserExpExchangeValidDay float, PresentExpPerLogin float, PointName nvarchar(20), PointUnit nvarchar(20), EmailOfRegCheck ntext,
 MailServer nvarchar(100), MailServerPassWord nvarchar(50), MailServerUserName nvarchar(50), Thumb_DefaultWidth int, Thumb_DefaultHeight int, Thumb_Arithmetic int,
 Thumb_BackgroundColor nvarchar(20), Watermark_Type int, Watermark_Text nvarchar(100), Watermark_Text_FontName nvarchar(50), Watermark_Text_FontSize int,
 Watermark_Text_FontColor nvarchar(20), Watermark_Text_Bold bit, Watermark_Position int, Watermark_Position_X int, Watermark_Position_Y int, Watermark_Images_FileName nvarchar(100),
 EnableGuestBuy bit, TaxRate float, IncludeTax bit, Prefix_OrderFormNum nvarchar(10), Prefix_PaymentNum nvarchar(10), Country nvarchar(50), Province nvarchar(50), City nvarchar(50),
 PostCode nvarchar(10), EmailOfOrderConfirm ntext, EmailOfSendCard ntext, EmailOfReceiptMoney ntext, MessageOfRefund ntext, EmailOfInvoice ntext, EmailOfDeliver ntext,
 SMSUserName nvarchar(50), SMSKey nvarchar(50), Mobiles nvarchar(100), SendMessageToAdminWhenOrder bit, MessageOfOrder ntext, MessageOfAddRemit ntext, MessageOfAddIncome ntext,
 MessageOfAddPayment ntext, MessageOfExchangePoint ntext, MessageOfAddPoint ntext, MessageOfMinusPoint ntext, MessageOfExchangeValid ntext, MessageOfAddValid ntext,
 MessageOfMinusValid ntext, PayOnlineProvider int, PayOnlineShopID nvarchar(50), PayOnlineKey nvarchar(100), PayOnlineRate float)
INSERT INTO PE_Config VALUES (N'示例&amp;网站', N'我的网站', N'http://www.example.com', N'/', N'images/logo.gif', N'images/banner.gif',
 N'站长', N'webmaster@example.com', N'版权所有', N'<meta name="keywords" content="新闻,文章">', N'<meta content="网站描述" name="description">', 1, N'AD', 100,
 N'Admin', 0, 1, N'127.0.0.1|||10.0.0.1', 1, 0, 1, 0, 4, 20, N'admin', N'Email', 1, 0, 1, N'问1$$$答1$$$问2$$$答2$$$问3$$$答3',
 10, 5.5, 20, 30, 1, 10, 2, 100, 50, 1.5, N'点券', N'点', N'请验证{$UserName}',
 N'smtp.example.com', N'mailpw', N'mailuser', 120, 90, 1,
 N'#FFFFFF', 1, N'水印', N'宋体', 12,
 N'#000000', 1, 3, 10, 20, N'images/mark.png',
 1, 17.5, 0, N'DD', N'PM', N'中国', N'广东', N'深圳',
 N'518000', N'订单{$OrderFormNum}已确认', N'卡{$OrderFormNum}', N'收款{$OrderFormNum}', N'退款{$OrderFormNum}', N'发票', N'发货',
 N'smsuser', N'smskey', N'13800000000', 1, N'新订单{$OrderFormNum}', N'汇款', N'收入',
 N'支出', N'兑换', N'奖励', N'扣除', N'兑换有效期', N'增加有效期',
 N'扣除有效期', 2, N'shop001', N'key001', 1.5)

CREATE TABLE PE_Class (ClassID int PRIMARY KEY, ChannelID int, ClassType int, ParentID int, ParentPath nvarchar(100), Depth int, RootID int, Child int, arrChildID ntext,
 PrevID int, NextID int, OrderID int, ClassDir nvarchar(50), ParentDir nvarchar(100), ClassName nvarchar(50), Tips nvarchar(255), ReadMe ntext, ClassPicUrl nvarchar(255),
 Meta_Keywords nvarchar(255), Meta_Description nvarchar(255), ClassPurview tinyint, OpenType int, ItemCount int, Custom_Content ntext, TemplateID int, SkinID int, DefaultItemSkin int)

-- UserAdmin
CREATE TABLE PE_Admin (ID int PRIMARY KEY, AdminName nvarchar(50), Password nvarchar(50), UserName nvarchar(50), Purview int, EnableMultiLogin bit, RndPassword nvarchar(50),
 LoginTimes int, LastLoginIP nvarchar(50), LastLoginTime datetime, LastLogoutTime datetime)
INSERT INTO PE_Admin VALUES (1, N'admin', N'7fef6171469e80d3', N'张三', 1, 1, N'abc', 12, N'127.0.0.1', '2008-01-02 03:04:05', '2008-01-02 04:00:00')
INSERT INTO PE_Admin VALUES (2, N'editor''s', N'49ba59abbe56e057', N'李四', 2, 0, NULL, 0, NULL, '2009-05-06 07:08:09', NULL)

CREATE TABLE PE_UserGroup (GroupID int PRIMARY KEY, GroupName nvarchar(50), GroupIntro nvarchar(255), GroupSetting ntext, GroupType tinyint, arrClass_Browse ntext, arrClass_View ntext, arrClass_Input ntext)
INSERT INTO PE_UserGroup VALUES (1, N'注册会员', N'普通会员', N'1,1,0', 2, N'1,2', N'1', N'')
INSERT INTO PE_UserGroup VALUES (2, N'VIP会员', N'贵宾''会员', NULL, 4, N'1,2,3', N'1,2', N'3')

CREATE TABLE PE_User (UserID int PRIMARY KEY, GroupID int, UserName nvarchar(50), UserPassword nvarchar(50), Email nvarchar(100), Question nvarchar(50), Answer nvarchar(50),
 RegTime datetime, LoginTimes int, LastLoginTime datetime, LastLoginIP nvarchar(50), Balance money, UserPoint int, UserExp int, IsLocked bit, ContacterID int,
 arrClass_Browse ntext, arrClass_View ntext, arrClass_Input ntext)
INSERT INTO PE_User VALUES (1, 1, N'王五', N'pw1', N'ww@example.com', N'问题', N'答案', '2007-03-04 05:06:07', 3, '2008-01-01 00:00:00', N'192.168.0.1', 12.5, 100, 10, 0, 1, N'1', N'', N'')
INSERT INTO PE_User VALUES (2, 2, N'O''Neil', N'pw2', NULL, NULL, NULL, '2008-04-05 06:07:08', 0, NULL, NULL, 0, 0, 0, 1, 2, NULL, N'2', N'3')

CREATE TABLE PE_Friend (ID int PRIMARY KEY, UserName nvarchar(50), FriendName nvarchar(50), AddTime datetime, GroupID tinyint)
INSERT INTO PE_Friend VALUES (1, N'王五', N'O''Neil', '2008-02-03 04:05:06', 1)
INSERT INTO PE_Friend VALUES (2, N'O''Neil', N'王五', '2008-03-04 05:06:07', 2)

CREATE TABLE PE_Message (id int PRIMARY KEY, sender nvarchar(50), incept nvarchar(50), title nvarchar(100), content ntext, flag int, sendtime datetime, delR int, delS int, issend int)
INSERT INTO PE_Message VALUES (1, N'王五', N'O''Neil', N'你好', N'&lt;b&gt;问候&lt;/b&gt;', 0, '2008-05-06 07:08:09', 0, 0, 1)
INSERT INTO PE_Message VALUES (2, N'O''Neil', N'王五', N'Re: 你好', NULL, 1, '2008-05-07 08:09:10', 1, 0, 1)

-- Common: channels, classes, custom fields, content, comments, specials
CREATE TABLE PE_Channel (ChannelID int PRIMARY KEY, OrderID int, ChannelDir nvarchar(50), UploadDir nvarchar(50), ChannelType int, ChannelName nvarchar(50), ReadMe ntext,
 ChannelPicUrl nvarchar(255), Meta_Keywords nvarchar(255), Meta_Description nvarchar(255), Disabled bit, ShowName bit, ShowNameOnPath bit, ChannelPurview int, OpenType int,
 ItemCount int, ItemChecked int, CommentCount int, Custom_Content ntext, UseCreateHTML int, AutoCreateType int, LinkUrl nvarchar(255), ModuleType int,
 ChannelShortName nvarchar(20), ChannelItemUnit nvarchar(10), arrEnabledTabs nvarchar(255), Template_Index int, DefaultSkinID int)
INSERT INTO PE_Channel VALUES (3, 1, N'Article', N'UploadFiles', 1, N'文章中心', N'文章&amp;资讯', NULL, N'<meta name="keywords" content="文章">', N'<meta name="description" content="文章频道">', 0, 1, 1, 0, 0, 2, 2, 1, NULL, 0, 1, NULL, 1, N'文章', N'篇', N'Charge', 0, 1)
INSERT INTO PE_Channel VALUES (4, 2, N'Soft', N'UploadSoft', 1, N'下载中心', NULL, N'soft.gif', NULL, NULL, 0, 1, 1, 0, 0, 2, 2, 0, NULL, 0, 1, NULL, 2, N'软件', N'个', NULL, 0, 2)
INSERT INTO PE_Channel VALUES (5, 3, N'Photo', N'UploadPhoto', 1, N'图片中心', N'图片', NULL, NULL, NULL, 0, 1, 1, 0, 1, 2, 2, 0, NULL, 0, 1, NULL, 3, N'图片', N'张', NULL, 0, 0)
INSERT INTO PE_Channel VALUES (2, 4, N'GuestBook', N'UploadFiles', 1, N'留言板', N'留言''本', NULL, NULL, NULL, 0, 1, 1, 0, 0, 0, 0, 0, NULL, 0, 1, NULL, 4, N'留言', N'条', NULL, 0, 0)
INSERT INTO PE_Channel VALUES (1, 5, N'Shop', N'UploadShop', 1, N'商城', NULL, NULL, NULL, NULL, 0, 1, 1, 0, 0, 2, 2, 0, NULL, 0, 1, NULL, 5, N'商品', N'件', NULL, 0, 0)

INSERT INTO PE_Class VALUES (1, 3, 1, 0, N'0', 0, 1, 1, N'1,2', 0, 3, 1, N'News', N'', N'新闻', N'提示', N'新闻栏目', NULL, NULL, NULL, 0, 0, 2, NULL, 2, 1, 2)
INSERT INTO PE_Class VALUES (2, 3, 1, 1, N'0,1', 1, 1, 0, N'2', 0, 0, 2, N'China', N'News/', N'国内''新闻', NULL, NULL, NULL, NULL, NULL, 1, 1, 0, NULL, 0, 0, 0)
INSERT INTO PE_Class VALUES (3, 3, 1, 0, N'0', 0, 3, 0, N'3', 1, 0, 3, N'Tech', N'', N'科技', NULL, NULL, NULL, NULL, NULL, 0, 0, 0, NULL, 0, 2, 0)
INSERT INTO PE_Class VALUES (4, 4, 1, 0, N'0', 0, 4, 0, N'4', 0, 0, 1, N'Tools', N'', N'工具', NULL, NULL, NULL, NULL, NULL, 0, 0, 2, NULL, 0, 0, 1)
INSERT INTO PE_Class VALUES (5, 5, 1, 0, N'0', 0, 5, 0, N'5', 0, 0, 1, N'Scenery', N'', N'风景', NULL, NULL, NULL, NULL, NULL, 0, 0, 2, NULL, 0, 0, 0)
INSERT INTO PE_Class VALUES (6, 1, 1, 0, N'0', 0, 6, 0, N'6', 0, 0, 1, N'Phone', N'', N'手机', NULL, NULL, NULL, NULL, NULL, 0, 0, 2, NULL, 0, 0, 0)

CREATE TABLE PE_Field (FieldID int PRIMARY KEY, ChannelID int, FieldName nvarchar(50), Title nvarchar(50), Tips nvarchar(255), DefaultValue nvarchar(255), EnableNull bit, FieldType int, Options ntext)
INSERT INTO PE_Field VALUES (1, 3, N'MY_Source', N'出处', N'文章出处', N'本站', 1, 1, NULL)
INSERT INTO PE_Field VALUES (2, 4, N'MY_Level', N'级别', NULL, NULL, 0, 3, N'高
中
低')
INSERT INTO PE_Field VALUES (3, 5, N'MY_Camera', N'相机', NULL, N'', 1, 2, NULL)

CREATE TABLE PE_NewKeys (ID int PRIMARY KEY, KeyText nvarchar(50), Hits int, LastUseTime datetime)
INSERT INTO PE_NewKeys VALUES (1, N'新闻', 10, '2008-01-01 10:00:00')
INSERT INTO PE_NewKeys VALUES (2, N'O''Reilly', 0, NULL)

CREATE TABLE PE_Article (ArticleID int PRIMARY KEY, ChannelID int, ClassID int, Deleted bit, Status int, LinkUrl nvarchar(255), Title nvarchar(255), Inputer nvarchar(50), Hits int,
 UpdateTime datetime, Editor nvarchar(50), TitleIntact nvarchar(255), Subheading nvarchar(255), Author nvarchar(50), CopyFrom nvarchar(50), Keyword nvarchar(255), IncludePic int,
 Content ntext, TitleFontColor nvarchar(20), Intro ntext, Stars int, PaginationType int, MaxCharPerPage int, DefaultPicUrl nvarchar(255), UploadFiles ntext, Receive bit,
 ReceiveUser ntext, Received ntext, ReceiveType int, SkinID int, TemplateID int, MY_Source nvarchar(255))
INSERT INTO PE_Article VALUES (1, 3, 2, 0, 3, NULL, N'第一篇''文章', N'admin', 5, '2008-06-01 08:00:00', N'编辑', N'第一篇文章全题', N'副题', N'作者甲', N'本站', N'|新闻|', 1,
 N'&lt;p&gt;正文[InstallDir_ChannelDir]{$UploadDir}/a.jpg&lt;/p&gt;', N'#FF0000', N'简介', 3, 1, 1000, N'/article/uploadfiles/a.jpg', N'/ARTICLE/UploadFiles/b.jpg|c.jpg', 0, NULL, NULL, 0, 0, 0, N'新华社')
INSERT INTO PE_Article VALUES (2, 3, 3, 0, 3, N'https://example.com/x', N'转向链接', N'editor', 0, '2008-06-02 09:00:00', NULL, NULL, NULL, NULL, NULL, NULL, 0,
 NULL, NULL, NULL, 0, 0, 0, NULL, NULL, 0, NULL, NULL, 0, 0, 0, NULL)

CREATE TABLE PE_Soft (SoftID int PRIMARY KEY, ChannelID int, ClassID int, Deleted bit, Status int, SoftName nvarchar(255), Inputer nvarchar(50), Hits int, DayHits int, WeekHits int,
 MonthHits int, UpdateTime datetime, Editor nvarchar(50), LastHitTime datetime, SoftPicUrl nvarchar(255), SoftVersion nvarchar(50), Author nvarchar(50), CopyFrom nvarchar(50),
 DemoUrl nvarchar(255), Keyword nvarchar(255), OperatingSystem nvarchar(255), SoftType nvarchar(50), SoftLanguage nvarchar(50), CopyrightType nvarchar(50), SoftSize int,
 RegUrl nvarchar(255), SoftIntro ntext, DownloadUrl ntext, DecompressPassword nvarchar(50), Stars int, ChargeType int, InfoPoint int, PitchTime int, ReadTimes int,
 DividePercent int, SkinID int, TemplateID int, MY_Level nvarchar(255))
INSERT INTO PE_Soft VALUES (1, 4, 4, 0, 3, N'编辑器', N'admin', 9, 1, 2, 3, '2008-07-01 08:00:00', N'编辑', '2008-07-02 08:00:00', N'soft.gif', N'1.0', N'作者乙', N'本站',
 NULL, N'|工具|', N'Win2000/XP', N'国产软件', N'简体中文', N'免费版', 1024, NULL, N'好用的&amp;编辑器', N'@@@soft/a.zip', NULL, 4, 0, 0, 0, 0, 0, 0, 0, N'高')
INSERT INTO PE_Soft VALUES (2, 4, 4, 0, 3, N'O''Tool', N'editor', 0, 0, 0, 0, '2008-07-03 08:00:00', NULL, NULL, NULL, N'2.0', NULL, NULL,
 NULL, NULL, NULL, NULL, NULL, NULL, 0, NULL, NULL, NULL, N'pw', 0, 1, 5, 24, 10, 50, 0, 0, NULL)

CREATE TABLE PE_Photo (PhotoID int PRIMARY KEY, ChannelID int, ClassID int, Deleted bit, Status int, PhotoName nvarchar(255), Inputer nvarchar(50), Hits int, DayHits int, WeekHits int,
 MonthHits int, UpdateTime datetime, Editor nvarchar(50), LastHitTime datetime, PhotoThumb nvarchar(255), Author nvarchar(50), CopyFrom nvarchar(50), Keyword nvarchar(255),
 PhotoUrl ntext, PhotoIntro ntext, Stars int, SkinID int, TemplateID int, MY_Camera nvarchar(255))
INSERT INTO PE_Photo VALUES (1, 5, 5, 0, 3, N'黄山', N'admin', 3, 0, 0, 0, '2008-08-01 08:00:00', N'编辑', NULL, N'thumb.jpg', N'摄影师', N'本站', N'|风景|', N'图1|a.jpg', N'美丽的&amp;黄山', 5, 0, 0, N'尼康')
INSERT INTO PE_Photo VALUES (2, 5, 5, 0, 3, N'O''Hare', N'editor', 0, 0, 0, 0, '2008-08-02 08:00:00', NULL, NULL, NULL, NULL, NULL, NULL, N'图2|b.jpg', NULL, 0, 0, 0, NULL)

CREATE TABLE PE_Announce (ID int PRIMARY KEY, ChannelID int, Title nvarchar(255), Content ntext, Author nvarchar(50), IsSelected bit, ShowType int, OutTime int, DateAndTime datetime)
INSERT INTO PE_Announce VALUES (1, 0, N'网站公告', N'&lt;b&gt;欢迎&lt;/b&gt;', N'站长', 1, 0, 10, '2008-01-01 00:00:00')
INSERT INTO PE_Announce VALUES (2, 3, N'频道''公告', NULL, NULL, 0, 1, 0, '2008-02-01 00:00:00')

CREATE TABLE PE_FriendSite (ID int PRIMARY KEY, KindID int, LinkType int, SiteName nvarchar(50), SiteUrl nvarchar(255), SiteIntro ntext, LogoUrl nvarchar(255), SiteAdmin nvarchar(50),
 SiteEmail nvarchar(100), Hits int, Elite bit, OnTop bit, Passed bit, UpdateTime datetime)
INSERT INTO PE_FriendSite VALUES (1, 1, 1, N'友站', N'http://friend.example.com', N'好&amp;站', N'logo.gif', N'管理员', N'a@example.com', 5, 1, 0, 1, '2008-01-05 00:00:00')
INSERT INTO PE_FriendSite VALUES (2, 0, 2, N'O''Site', N'http://o.example.com', NULL, NULL, NULL, NULL, 0, 0, 1, 0, '2008-01-06 00:00:00')

CREATE TABLE PE_Comment (CommentID int PRIMARY KEY, InfoID int, ModuleType int, Content ntext, WriteTime datetime, Passed bit, Score nvarchar(10), IP nvarchar(50),
 UserName nvarchar(50), ReplyContent ntext, ReplyName nvarchar(50), ReplyTime datetime)
INSERT INTO PE_Comment VALUES (1, 1, 1, N'好&amp;文章', '2008-06-03 10:00:00', 1, N'5', N'127.0.0.1', N'王五', N'谢谢', N'admin', '2008-06-04 10:00:00')
INSERT INTO PE_Comment VALUES (2, 1, 3, N'O''Hare好看', '2008-08-03 10:00:00', 0, N'', N'10.0.0.1', N'{$UserName}', NULL, NULL, NULL)
INSERT INTO PE_Comment VALUES (3, 1, 4, N'留言评论', '2008-09-03 10:00:00', 1, NULL, NULL, NULL, NULL, NULL, NULL)

CREATE TABLE PE_Favorite (ID int PRIMARY KEY, UserID int, InfoID int, ChannelID int, DateAndTime datetime)
INSERT INTO PE_Favorite VALUES (1, 1, 1, 3, '2008-06-05 10:00:00')
INSERT INTO PE_Favorite VALUES (2, 2, 1, 4, '2008-07-05 10:00:00')

CREATE TABLE PE_DownError (ErrorID int PRIMARY KEY, InfoID int, ErrorTimes int)
INSERT INTO PE_DownError VALUES (1, 1, 3)
INSERT INTO PE_DownError VALUES (2, 2, 1)

CREATE TABLE PE_DownServer (ServerID int PRIMARY KEY, ServerName nvarchar(50), ServerUrl nvarchar(255), ServerLogo nvarchar(255), OrderID int, ShowType int)
INSERT INTO PE_DownServer VALUES (1, N'电信下载', N'http://dx.example.com', NULL, 1, 0)
INSERT INTO PE_DownServer VALUES (2, N'O''网通', N'http://wt.example.com', N'wt.gif', 2, 1)

CREATE TABLE PE_KeyLink (ID int PRIMARY KEY, Source nvarchar(50), ReplaceText nvarchar(255), LinkType tinyint, ReplaceType smallint, Priority smallint, OpenType tinyint)
INSERT INTO PE_KeyLink VALUES (1, N'示例', N'http://www.example.com', 0, 1, 1, 1)
INSERT INTO PE_KeyLink VALUES (2, N'O''K', NULL, 1, 0, 2, 0)

CREATE TABLE PE_Special (SpecialID int PRIMARY KEY, ChannelID int, SpecialName nvarchar(50), SpecialDir nvarchar(50), SpecialPicUrl nvarchar(255), ReadMe ntext, OrderID int,
 OpenType int, IsElite bit)
INSERT INTO PE_Special VALUES (1, 3, N'奥运专题', N'Olympic', NULL, N'奥运&amp;专题', 1, 0, 1)
INSERT INTO PE_Special VALUES (2, 0, N'O''全站', N'All', N'all.gif', NULL, 2, 1, 0)

CREATE TABLE PE_InfoS (InfoID int PRIMARY KEY, SpecialID int, ItemID int, ModuleType int)
INSERT INTO PE_InfoS VALUES (1, 1, 1, 1)
INSERT INTO PE_InfoS VALUES (2, 2, 1, 3)
INSERT INTO PE_InfoS VALUES (3, 0, 2, 1)
INSERT INTO PE_InfoS VALUES (4, 1, 1, 4)

-- Guest
CREATE TABLE PE_GuestKind (KindID int PRIMARY KEY, KindName nvarchar(50), ReadMe ntext, OrderID int)
INSERT INTO PE_GuestKind VALUES (1, N'建议', N'网站&amp;建议', 1)
INSERT INTO PE_GuestKind VALUES (2, N'O''问题', NULL, 2)

CREATE TABLE PE_GuestBook (GuestID int PRIMARY KEY, KindID int, TopicID int, GuestIsPassed bit, GuestTitle nvarchar(255), GuestName nvarchar(50), GuestDatetime datetime,
 GuestOicq nvarchar(50), GuestMsn nvarchar(100), GuestEmail nvarchar(100), GuestHomepage nvarchar(255), GuestImages nvarchar(50), GuestIP nvarchar(50), GuestContent ntext,
 ReplyNum int, LastReplyContent ntext, LastReplyGuest nvarchar(50), LastReplyTime datetime, LastReplyTitle nvarchar(255), GuestReply ntext, GuestReplyAdmin nvarchar(50),
 GuestReplyDateTime datetime, GuestIsPrivate bit, ReplyIsPrivate bit, GuestContentLength int, GuestFace nvarchar(50), ChannelID int)
INSERT INTO PE_GuestBook VALUES (1, 1, 0, 1, N'第一条留言', N'访客甲', '2008-09-01 10:00:00', N'12345', N'a@msn.com', N'a@example.com', N'http://a.example.com', N'01', N'127.0.0.1',
 N'&lt;p&gt;留言内容&lt;/p&gt;', 1, N'回复内容', N'访客乙', '2008-09-02 10:00:00', N'Re: 第一条留言', N'管理员回复', N'admin', '2008-09-03 10:00:00', 0, 0, 20, N'1', 2)
INSERT INTO PE_GuestBook VALUES (2, 2, 1, 0, N'Re: 第一条留言', N'O''Brien', '2008-09-02 10:00:00', NULL, NULL, NULL, NULL, NULL, N'10.0.0.2',
 N'回复''内容', 0, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 0, 8, NULL, 2)

-- Ad
CREATE TABLE PE_Advertisement (ADID int PRIMARY KEY, UserID int, ADType int, ADName nvarchar(50), ImgUrl nvarchar(255), ImgWidth int, ImgHeight int, FlashWmode int, ADIntro ntext,
 LinkUrl nvarchar(255), LinkTarget int, LinkAlt nvarchar(255), Priority nvarchar(10), Setting ntext, CountView bit, Views int, CountClick bit, Clicks int, Passed bit, ZoneID nvarchar(255))
INSERT INTO PE_Advertisement VALUES (1, 0, 1, N'首页横幅', N'ad/banner.gif', 468, 60, 0, N'横幅&amp;广告', N'http://ad.example.com', 1, N'广告', N'5', NULL, 1, 100, 1, 10, 1, N'1,2')
INSERT INTO PE_Advertisement VALUES (2, 1, 2, N'O''Flash', NULL, 0, 0, 1, NULL, NULL, 0, NULL, N'', N'loop', 0, 0, 0, 0, 0, N'2, x,')

CREATE TABLE PE_AdZone (ZoneID int PRIMARY KEY, ZoneName nvarchar(50), ZoneJSName nvarchar(50), ZoneIntro nvarchar(255), ZoneType int, DefaultSetting bit, ZoneSetting ntext,
 ZoneWidth int, ZoneHeight int, Active bit, ShowType int, UpdateTime datetime)
INSERT INTO PE_AdZone VALUES (1, N'首页顶部', N'top.js', N'顶部', 1, 1, N'a&amp;b', 468, 60, 1, 1, '2008-10-01 10:00:00')
INSERT INTO PE_AdZone VALUES (2, N'O''侧栏', N'side.js', NULL, 2, 0, NULL, 120, 600, 0, 3, '2008-10-02 10:00:00')

-- Author
CREATE TABLE PE_Author (ID int PRIMARY KEY, AuthorName nvarchar(50), Sex int, Photo nvarchar(255), Intro ntext, Passed bit, OnTop bit, IsElite bit, LastUseTime datetime)
INSERT INTO PE_Author VALUES (1, N'鲁迅', 1, N'UploadFiles/AuthorPic/lx.jpg', N'作家&amp;思想家', 1, 1, 0, '2008-01-01 00:00:00')
INSERT INTO PE_Author VALUES (2, N'O''Henry', 0, NULL, NULL, 0, 0, 1, NULL)

CREATE TABLE PE_CopyFrom (ID int PRIMARY KEY, SourceName nvarchar(50), Photo nvarchar(255), Intro ntext, Address nvarchar(255), Tel nvarchar(50), Passed bit, OnTop bit, IsElite bit,
 LastUseTime datetime)
INSERT INTO PE_CopyFrom VALUES (1, N'新华社', N'UploadFiles/CopyFromPic/xh.gif', N'通讯社', N'北京', N'010-1234', 1, 0, 1, '2008-02-01 00:00:00')
INSERT INTO PE_CopyFrom VALUES (2, N'O''Times', NULL, NULL, NULL, NULL, 0, 1, 0, NULL)

-- Crm
CREATE TABLE PE_Client (ClientID int PRIMARY KEY, ParentID int, ClientNum nvarchar(50), ClientType int, ClientName nvarchar(100), ShortedForm nvarchar(50), Area int, ClientField int,
 ValueLevel int, CreditLevel int, Importance int, ConnectionLevel int, GroupID int, SourceType int, PhaseType int, Remark ntext, VisitTimes int, ServiceTimes int,
 ComplainTimes int, LastVisitTime datetime, LastServiceTime datetime, LastComplainTime datetime, CreateTime datetime, UpdateTime datetime, Owner nvarchar(50), Balance money)
INSERT INTO PE_Client VALUES (1, 0, N'C001', 0, N'深圳''科技公司', N'深科', 1, 2, 3, 4, 5, 1, 1, 1, 1, N'重要&amp;客户', 3, 2, 1, '2008-03-01 00:00:00', NULL, '2008-03-05 00:00:00',
 '2007-01-01 00:00:00', '2008-03-05 00:00:00', N'admin', 1234.56)
INSERT INTO PE_Client VALUES (2, 1, N'C002', 1, N'张先生', NULL, 0, 0, 0, 0, 0, 0, 0, 0, 0, NULL, 0, 0, 0, NULL, NULL, NULL, '2007-02-01 00:00:00', '2007-02-01 00:00:00', NULL, 0)

CREATE TABLE PE_Contacter (ContacterID int PRIMARY KEY, ClientID int, ParentID int, UserType tinyint, TrueName nvarchar(50), Sex smallint, Title nvarchar(50), Company nvarchar(100),
 Department nvarchar(50), Position nvarchar(50), Operation nvarchar(50), CompanyAddress nvarchar(255), Email nvarchar(100), Homepage nvarchar(255), QQ nvarchar(20), ICQ nvarchar(20),
 MSN nvarchar(100), Yahoo nvarchar(100), UC nvarchar(20), Aim nvarchar(50), OfficePhone nvarchar(50), PHS nvarchar(50), Fax nvarchar(50), NativePlace nvarchar(50), Nation nvarchar(50),
 Birthday datetime, IDCard nvarchar(50), Marriage tinyint, Family ntext, Income int, Education int, GraduateFrom nvarchar(100), InterestsOfLife nvarchar(255),
 InterestsOfCulture nvarchar(255), InterestsOfAmusement nvarchar(255), InterestsOfSport nvarchar(255), InterestsOfOther nvarchar(255), CreateTime datetime, UpdateTime datetime,
 Owner nvarchar(50), ZipCode nvarchar(10), HomePhone nvarchar(50), Mobile nvarchar(50))
INSERT INTO PE_Contacter VALUES (1, 1, 0, 1, N'王五', 1, N'经理', N'深圳''科技公司', N'销售部', N'经理', N'销售', N'深圳南山', N'ww@example.com', NULL, N'12345', NULL,
 NULL, NULL, NULL, NULL, N'0755-1234', NULL, NULL, N'广东', N'汉', '1970-05-06 00:00:00', N'440300', 2, N'三口&amp;之家', 3, 4, N'深大', N'读书', NULL,
 NULL, NULL, NULL, '2007-01-01 00:00:00', '2008-01-01 00:00:00', N'admin', N'518000', N'0755-5678', N'13800000001')
INSERT INTO PE_Contacter VALUES (2, 2, 1, 0, N'O''Neil', 0, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL,
 NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 0, NULL, 0, 0, NULL, NULL, NULL,
 NULL, NULL, NULL, NULL, NULL, NULL, N'100000', NULL, NULL)

CREATE TABLE PE_Company (CompanyID int PRIMARY KEY, ClientID int, CompanyName nvarchar(100), Country nvarchar(50), Province nvarchar(50), City nvarchar(50), Address nvarchar(255),
 ZipCode nvarchar(10), Phone nvarchar(50), Fax nvarchar(50), Homepage nvarchar(255), BankOfDeposit nvarchar(100), BankAccount nvarchar(50), TaxNum nvarchar(50), StatusInField int,
 CompanySize int, BusinessScope nvarchar(255), AnnualSales nvarchar(50), ManagementForms int, RegisteredCapital nvarchar(50), CompanyIntro ntext, CompamyPic nvarchar(255))
INSERT INTO PE_Company VALUES (1, 1, N'深圳''科技公司', N'中国', N'广东', N'深圳', N'南山区', N'518000', N'0755-1', N'0755-2', N'http://sz.example.com', N'工行', N'6222', N'T01', 1,
 2, N'软件', N'100万', 1, N'50万', N'简介&amp;说明', N'company.gif')
INSERT INTO PE_Company VALUES (2, 2, N'个人', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 0, 0, NULL, NULL, 0, NULL, NULL, NULL)

CREATE TABLE PE_ComplainItem (ItemID int PRIMARY KEY, ClientID int, ContacterID int, ComplainType int, ComplainMode int, Title nvarchar(255), Content ntext, FirstReceiver nvarchar(50),
 DateAndTime datetime, MagnitudeOfExigence int, Process ntext, Processor nvarchar(50), Result nvarchar(255), EndTime datetime, Feedback ntext, ConfirmTime datetime,
 ConfirmCaller nvarchar(50), ConfirmScore int, ConfirmFeedback nvarchar(255), Status int, CurrentOwner nvarchar(50), Remark ntext)
INSERT INTO PE_ComplainItem VALUES (1, 1, 1, 1, 2, N'产品''质量', N'&lt;b&gt;投诉&lt;/b&gt;', N'客服', '2008-04-01 00:00:00', 3, N'处理中', N'admin', N'已解决', '2008-04-05 00:00:00',
 N'满意', '2008-04-06 00:00:00', N'王五', 5, N'好', 2, N'admin', NULL)
INSERT INTO PE_ComplainItem VALUES (2, 2, 2, 0, 0, N'服务', NULL, NULL, '2008-05-01 00:00:00', 1, NULL, NULL, NULL, '2008-05-02 00:00:00', NULL, NULL, NULL, 0, NULL, 0, NULL, N'备注')

CREATE TABLE PE_ServiceItem (ItemID int PRIMARY KEY, ClientID int, ContacterID int, OrderFormID int, ServiceTime datetime, ServiceType nvarchar(50), ServiceMode nvarchar(50),
 ServiceTitle nvarchar(255), ServiceContent ntext, ServiceResult int, TakeTime int, Processor nvarchar(50), Inputer nvarchar(50), Feedback ntext, ConfirmTime datetime,
 ConfirmCaller nvarchar(50), ConfirmScore int, ConfirmFeedback ntext, Remark ntext)
INSERT INTO PE_ServiceItem VALUES (1, 1, 1, 1, '2008-06-01 00:00:00', N'上门', N'电话', N'安装''服务', N'安装软件', 1, 60, N'admin', N'admin', N'满意&amp;好', NULL, NULL, 5, NULL, NULL)
INSERT INTO PE_ServiceItem VALUES (2, 2, 2, 0, NULL, NULL, NULL, N'咨询', NULL, 0, 0, NULL, NULL, NULL, '2008-06-03 00:00:00', N'张', 3, N'一般', N'无')

CREATE TABLE PE_Dictionary (FieldID int PRIMARY KEY, TableName nvarchar(50), FieldName nvarchar(50), FieldValue ntext)
INSERT INTO PE_Dictionary VALUES (1, N'PE_Client', N'Area', N'华南$$$华北$$$华东')
INSERT INTO PE_Dictionary VALUES (2, N'PE_Client', N'ClientField', N'IT$$$O''Reilly&amp;Co')

-- Producer
CREATE TABLE PE_Producer (ProducerID int PRIMARY KEY, ProducerName nvarchar(100), ProducerShortName nvarchar(50), ProducerType tinyint, Address nvarchar(255), Phone nvarchar(50),
 Fax nvarchar(50), Homepage nvarchar(255), Email nvarchar(100), ProducerIntro ntext, ProducerPhoto nvarchar(255), Passed bit, onTop bit, IsElite bit, Hits int)
INSERT INTO PE_Producer VALUES (1, N'华为''技术', N'华为', 1, N'深圳龙岗', N'0755-1', NULL, N'http://hw.example.com', N'hw@example.com', N'通信&amp;设备', N'hw.gif', 1, 1, 0, 10)
INSERT INTO PE_Producer VALUES (2, N'联想', NULL, 2, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 0, 0, 1, 0)

CREATE TABLE PE_Trademark (TrademarkID int PRIMARY KEY, TrademarkType tinyint, ProducerID int, TrademarkName nvarchar(50), TrademarkPhoto nvarchar(255), TrademarkIntro ntext,
 Passed bit, onTop bit, IsElite bit, Hits int)
INSERT INTO PE_Trademark VALUES (1, 1, 1, N'荣耀', N'ry.gif', N'手机''品牌', 1, 0, 1, 5)
INSERT INTO PE_Trademark VALUES (2, 2, 2, N'ThinkPad', NULL, NULL, 0, 1, 0, 0)

-- Bank
CREATE TABLE PE_Bank (BankID int PRIMARY KEY, BankShortName nvarchar(20), BankName nvarchar(50), Accounts nvarchar(50), CardNum nvarchar(50), HolderName nvarchar(50), BankIntro ntext,
 BankPic nvarchar(255), OrderID int, IsDefault bit, IsDisabled bit)
INSERT INTO PE_Bank VALUES (1, N'工行', N'中国工商银行', N'6222-01', N'6222 0000', N'张三', N'工行&说明', N'icbc.gif', 1, 1, 0)
INSERT INTO PE_Bank VALUES (2, N'O''Bank', N'招商银行', NULL, NULL, NULL, NULL, NULL, 2, 0, 1)

CREATE TABLE PE_PayPlatform (PlatformID int PRIMARY KEY, AccountsID nvarchar(50), MD5Key nvarchar(100), Rate float, IsDisabled bit, OrderID int, IsDefault bit)
INSERT INTO PE_PayPlatform VALUES (8, N'alipay001', N'md5''key', 2.5, 0, 1, 1)
INSERT INTO PE_PayPlatform VALUES (13, N'ten001', NULL, 0, 1, 2, 0)

-- Survey
CREATE TABLE PE_Survey (SurveyID int PRIMARY KEY, Survey nvarchar(255), Description ntext, FileName nvarchar(100), CreateDate datetime, EndTime datetime, IsOpen bit, NeedLogin bit,
 PresentPoint int, LockIPType int, LockUrl nvarchar(255))
INSERT INTO PE_Survey VALUES (1, N'网站''满意度', N'调查&amp;说明', N'Survey1.html', '2008-01-01 00:00:00', '2009-01-01 00:00:00', 1, 0, 5, 0, NULL)
INSERT INTO PE_Survey VALUES (2, N'已关闭调查', NULL, NULL, '2007-01-01 00:00:00', '2007-06-01 00:00:00', 0, 1, 0, 1, N'http://example.com')

CREATE TABLE PE_SurveyQuestion (QuestionID int PRIMARY KEY, SurveyID int, QuestionContent nvarchar(255), QuestionType tinyint, InputType tinyint, NotEmpty int, DataRight int,
 ContentLength int)
INSERT INTO PE_SurveyQuestion VALUES (1, 1, N'您的姓名', 0, 1, 1, 0, 50)
INSERT INTO PE_SurveyQuestion VALUES (2, 1, N'您的''评价', 1, 0, 0, 0, 0)
INSERT INTO PE_SurveyQuestion VALUES (3, 1, N'喜欢的栏目', 2, 2, 0, 0, 0)
INSERT INTO PE_SurveyQuestion VALUES (4, 2, N'旧问题', 3, 1, 1, 0, 0)

CREATE TABLE PE_SurveyAnswer (AnswerID int PRIMARY KEY, QuestionID int, AnswerContent nvarchar(255), VoteAmount int)
INSERT INTO PE_SurveyAnswer VALUES (11, 2, N'满意', 10)
INSERT INTO PE_SurveyAnswer VALUES (12, 2, N'不''满意', 3)
INSERT INTO PE_SurveyAnswer VALUES (21, 3, N'新闻', 7)
INSERT INTO PE_SurveyAnswer VALUES (22, 3, N'下载', 5)
INSERT INTO PE_SurveyAnswer VALUES (23, 3, N'图片', 0)
INSERT INTO PE_SurveyAnswer VALUES (41, 4, N'是', 1)

CREATE TABLE PE_SurveyRecord1 (RecordID int PRIMARY KEY, UserName nvarchar(50), IP nvarchar(50), SubmitTime datetime, Q1 nvarchar(255), Q2 nvarchar(255), Q3 ntext)
INSERT INTO PE_SurveyRecord1 VALUES (1, N'王五', N'127.0.0.1', '2008-02-01 10:00:00', N'王''五', N'11', N'21,23$$其他''说明')
INSERT INTO PE_SurveyRecord1 VALUES (2, NULL, N'10.0.0.3', '2008-02-02 10:00:00', NULL, N'12', N'22')

-- Shop
CREATE TABLE PE_DeliverCharge (ID int PRIMARY KEY, TypeID int, AreaType int, arrArea ntext, Charge_Min money, Charge_Max money, ChargePerUnit money)
INSERT INTO PE_DeliverCharge VALUES (1, 1, 0, N'广东,广西', 10, 50, 2.5)
INSERT INTO PE_DeliverCharge VALUES (2, 2, 1, NULL, 0, 0, 0)

CREATE TABLE PE_DeliverItem (ItemID int PRIMARY KEY, UserName nvarchar(50), OrderFormID int, DeliverDate datetime, DeliverDirection int, DeliverType int, ExpressCompany nvarchar(50),
 ExpressNumber nvarchar(50), HandlerName nvarchar(50), Inputer nvarchar(50), Remark ntext, Received bit)
INSERT INTO PE_DeliverItem VALUES (1, N'王五', 1, '2008-11-02 10:00:00', 1, 1, N'顺丰快递', N'SF001', N'admin', N'admin', NULL, 1)
INSERT INTO PE_DeliverItem VALUES (2, N'王五', 2, '2008-11-03 10:00:00', 1, 1, N'O''Express', N'OE002', NULL, N'admin', N'备注', 0)
INSERT INTO PE_DeliverItem VALUES (3, N'O''Neil', 2, '2008-11-04 10:00:00', 2, 0, NULL, NULL, NULL, NULL, NULL, 0)

CREATE TABLE PE_DeliverType (TypeID int PRIMARY KEY, TypeName nvarchar(50), Intro ntext, ChargeType int, IsDefault bit, IsDisabled bit, OrderID int, ReleaseType int, MinMoney1 money,
 ReleaseCharge money, Minmoney2 money, MaxCharge money, MinMoney3 money, Charge_Min money, Charge_Max money, Charge_Percent smallint)
INSERT INTO PE_DeliverType VALUES (1, N'快递', N'快递&送货', 1, 1, 0, 1, 0, 100, 10, 200, 50, 300, 5, 20, 10)
INSERT INTO PE_DeliverType VALUES (2, N'O''平邮', NULL, 0, 0, 1, 2, 1, 0, 0, 0, 0, 0, 0, 0, 0)

CREATE TABLE PE_InvoiceItem (InvoiceID int PRIMARY KEY, ClientID int, UserName nvarchar(50), OrderFormID int, InvoiceType int, InvoiceNum nvarchar(50), InvoiceTitle nvarchar(100),
 InvoiceContent ntext, InvoiceDate datetime, TotalMoney money, Drawer nvarchar(50), Inputer nvarchar(50), InputTime datetime)
INSERT INTO PE_InvoiceItem VALUES (1, 1, N'王五', 1, 1, N'INV001', N'深圳''科技公司', N'办公&amp;用品', '2008-11-05 00:00:00', 2999.5, N'财务', N'admin', '2008-11-05 10:00:00')
INSERT INTO PE_InvoiceItem VALUES (2, 0, NULL, 2, 0, NULL, NULL, NULL, '2008-11-06 00:00:00', 0, NULL, NULL, '2008-11-06 10:00:00')

CREATE TABLE PE_PaymentType (TypeID int PRIMARY KEY, TypeName nvarchar(50), Intro ntext, Discount float, OrderID int, IsDefault bit, IsDisabled bit)
INSERT INTO PE_PaymentType VALUES (1, N'银行汇款', N'汇款', 0, 1, 1, 0)
INSERT INTO PE_PaymentType VALUES (2, N'在线支付', NULL, 0.95, 2, 0, 0)

CREATE TABLE PE_Product (ProductID int PRIMARY KEY, ChannelID int, ClassID int, ProductName nvarchar(255), Inputer nvarchar(50), Hits int, UpdateTime datetime, CreateTime datetime,
 EnableSale bit, IsElite bit, OnTop bit, CommentCount int, ProductType int, Unit nvarchar(10), ProductThumb nvarchar(255), ServiceTerm int, Price money, Price_Market money,
 Price_Member money, Price_Agent money, EnableWholesale bit, Price_Wholesale1 money, Price_Wholesale2 money, Price_Wholesale3 money, Number_Wholesale1 int,
 Number_Wholesale2 int, Number_Wholesale3 int, PresentId nvarchar(255), PresentNumber int, PresentPoint int, PresentExp int, PresentMoney money, SalePromotionType int,
 MinNumber int, Discount float, Weight float, EnableSingleSell bit, DependentProducts nvarchar(255), DownloadUrl nvarchar(255), Remark ntext, ProductKind int, Stocks float,
 OrderNum float, AlarmNum int, BuyTimes int, ProductNum nvarchar(50), BarCode nvarchar(50), ProducerName nvarchar(100), TrademarkName nvarchar(50), ProductIntro ntext,
 ProductExplain ntext, IsHot bit, Stars int, Keyword nvarchar(255), ProductModel nvarchar(50), ProductStandard nvarchar(50), UploadFiles ntext, SkinID int, TemplateID int)
INSERT INTO PE_Product VALUES (1, 1, 6, N'华为''手机', N'admin', 20, '2008-10-01 10:00:00', '2008-09-01 10:00:00', 1, 1, 0, 2, 1, N'部', N'phone.jpg', 12, 1999, 2499,
 1899, 1799, 1, 1700, 1600, 1500, 10, 50, 100, N'3', 1, 10, 5, 0, 1, 1, 0.9, 1.5, 1, NULL, NULL, N'&lt;b&gt;热卖&lt;/b&gt;', 1, 100,
 5, 10, 3, N'P001', N'690123', N'华为''技术', N'荣耀', N'智能手机', N'说明&amp;书', 1, 5, N'|手机|', N'H1', N'标准版', N'a.jpg', 0, 0)
INSERT INTO PE_Product VALUES (2, 1, -1, N'手机壳', N'editor', 0, '2008-10-02 10:00:00', '2008-09-02 10:00:00', 1, 0, 1, 0, 2, N'个', N'case''s.jpg', 0, 19.9, 29.9,
 19.9, 19.9, 0, 0, 0, 0, 0, 0, 0, NULL, 0, 0, 0, 0, 0, 1, 1, 0.05, 0, N'1', NULL, NULL, 2, 50,
 0, 5, 0, N'P002', NULL, NULL, NULL, NULL, NULL, 0, 0, NULL, NULL, NULL, N'b''1.jpg', 0, 0)
INSERT INTO PE_Product VALUES (3, 1, 6, N'赠品耳机', N'admin', 0, '2008-10-03 10:00:00', '2008-09-03 10:00:00', 1, 0, 0, 0, 4, N'副', N'ear.jpg', 0, 0, 99,
 0, 0, 0, 0, 0, 0, 0, 0, 0, NULL, 0, 0, 0, 0, 0, 1, 1, 0.2, 0, NULL, NULL, N'赠品', 1, 30,
 0, 5, 0, N'G001', NULL, NULL, NULL, NULL, NULL, 0, 0, NULL, NULL, NULL, NULL, 0, 0)

CREATE TABLE PE_OrderFormItem (ItemID int PRIMARY KEY, OrderFormID int, ProductID int, SaleType int, Price_Original money, Price money, TruePrice money, Amount int, SubTotal money,
 BeginDate datetime, ServiceTerm int, Remark ntext, PresentMoney money, PresentPoint int, PresentExp int)
INSERT INTO PE_OrderFormItem VALUES (1, 1, 1, 1, 2499, 1999, 1999, 1, 1999, '2008-11-01 10:00:00', 12, N'&lt;i&gt;尽快&lt;/i&gt;', 0, 10, 5)
INSERT INTO PE_OrderFormItem VALUES (2, 1, 3, 3, 99, 0, 0, 1, 0, '2008-11-01 10:00:00', 0, NULL, 0, 0, 0)
INSERT INTO PE_OrderFormItem VALUES (3, 2, 2, 1, 29.9, 19.9, 19.9, 2, 39.8, '2008-11-02 10:00:00', 0, NULL, 0, 0, 0)

CREATE TABLE PE_PresentProject (ProjectID int PRIMARY KEY, ProjectName nvarchar(50), BeginDate datetime, EndDate datetime, MinMoney money, MaxMoney money, PresentContent nvarchar(50),
 Price money, PresentID nvarchar(255), Cash money, PresentExp int, PresentPoint int)
INSERT INTO PE_PresentProject VALUES (1, N'满千送礼', '2008-10-01 00:00:00', '2008-12-31 00:00:00', 1000, 5000, N'1', 0, N'3', 0, 10, 100)
INSERT INTO PE_PresentProject VALUES (2, N'O''Cash', '2008-11-01 00:00:00', '2008-11-30 00:00:00', 500, 1000, N'2', 0, N'', 50, 0, NULL)

CREATE TABLE PE_ShoppingCarts (CartItemID int PRIMARY KEY, UserName nvarchar(50), CartID nvarchar(50), UpdateTime datetime, Quantity int, PresentID int, ProductID int)
INSERT INTO PE_ShoppingCarts VALUES (1, N'王五', N'cart-1', '2008-11-07 10:00:00', 2, 0, 1)
INSERT INTO PE_ShoppingCarts VALUES (2, N'O''Neil', N'cart-2', '2008-11-08 10:00:00', 1, 1, 3)

CREATE TABLE PE_OrderForm (OrderFormID int PRIMARY KEY, OrderFormNum nvarchar(50), UserName nvarchar(50), ClientID int, AgentName nvarchar(50), ContacterName nvarchar(50),
 Address nvarchar(255), ZipCode nvarchar(10), Mobile nvarchar(50), Phone nvarchar(50), Email nvarchar(100), PaymentType int, DeliverType int, MoneyTotal money, MoneyGoods money,
 MoneyReceipt money, Status int, InputTime datetime, Remark ntext)
INSERT INTO PE_OrderForm VALUES (1, N'DD20081101', N'王五', 1, NULL, N'王五', N'深圳南山', N'518000', N'13800000001', N'0755-5678', N'ww@example.com', 1, 1, 1999, 1999, 1999, 3,
 '2008-11-01 10:00:00', N'尽快''发货')
INSERT INTO PE_OrderForm VALUES (2, N'DD20081102', N'O''Neil', 2, N'代理', N'O''Neil', N'北京', N'100000', NULL, NULL, NULL, 2, 2, 39.8, 39.8, 0, 1, '2008-11-02 10:00:00', NULL)

CREATE TABLE PE_TransferLog (ID int PRIMARY KEY, OrderFormID int, OwnerUserName nvarchar(50), TargetUserName nvarchar(50), TransferTime datetime, Poundage money, Inputer nvarchar(50),
 Remark ntext)
INSERT INTO PE_TransferLog VALUES (1, 1, N'王五', N'O''Neil', '2008-11-09 10:00:00', 5, N'admin', N'过户')
INSERT INTO PE_TransferLog VALUES (2, 2, N'O''Neil', N'王五', '2008-11-10 10:00:00', 0, NULL, NULL)

CREATE TABLE PE_Card (CardID int PRIMARY KEY, CardType int, ProductID int, CardNum nvarchar(50), Password nvarchar(50), AgentName nvarchar(50), Money money, ValidNum int,
 ValidUnit int, EndDate datetime, UserName nvarchar(50), UseTime datetime, CreateTime datetime, OrderFormItemId int)
INSERT INTO PE_Card VALUES (1, 1, 1, N'CARD001', N'pw''1', N'代理', 100, 30, 1, '2009-01-01 00:00:00', N'王五', '2008-11-11 10:00:00', '2008-11-01 10:00:00', 1)
INSERT INTO PE_Card VALUES (2, 0, 0, N'CARD002', N'pw2', NULL, 50, 0, 0, '2009-02-01 00:00:00', NULL, NULL, '2008-11-02 10:00:00', 0)

CREATE TABLE PE_BankrollItem (ItemID int PRIMARY KEY, UserName nvarchar(50), ClientID int, DateAndTime datetime, Money money, MoneyType int, CurrencyType int, eBankID int,
 Bank nvarchar(50), IncomePayout int, OrderFormID int, PaymentID int, Remark ntext, LogTime datetime, Inputer nvarchar(50), IP nvarchar(50))
INSERT INTO PE_BankrollItem VALUES (1, N'王五', 1, '2008-11-01 11:00:00', 1999, 3, 1, 8, N'支付宝', 1, 1, 1, N'订单支付', '2008-11-01 11:00:00', N'admin', N'127.0.0.1')
INSERT INTO PE_BankrollItem VALUES (2, N'O''Neil', 2, '2008-11-02 11:00:00', -5.5, 1, 1, 0, NULL, 2, 0, 0, NULL, NULL, NULL, NULL)

CREATE TABLE PE_City (ID int PRIMARY KEY, Country nvarchar(50), Province nvarchar(50), City nvarchar(50), PostCode nvarchar(10))
INSERT INTO PE_City VALUES (1, N'中国', N'广东', N'深圳', N'518000')
INSERT INTO PE_City VALUES (2, N'中国', N'北京', N'北京', N'100000')

CREATE TABLE PE_Payment (PaymentID int PRIMARY KEY, UserName nvarchar(50), OrderFormID int, PaymentNum nvarchar(50), eBankID int, MoneyPay money, MoneyTrue money, PayTime datetime,
 Status int, eBankInfo ntext, Remark ntext)
INSERT INTO PE_Payment VALUES (1, N'王五', 1, N'PM001', 8, 1999, 1999, '2008-11-01 11:00:00', 3, N'支付宝''交易', N'成功')
INSERT INTO PE_Payment VALUES (2, N'O''Neil', 2, N'PM002', 13, 39.8, 0, '2008-11-02 11:00:00', 1, NULL, NULL)

-- Template
CREATE TABLE PE_Skin (SkinID int PRIMARY KEY, SkinName nvarchar(50), Skin_CSS ntext, IsDefault bit, ProjectName nvarchar(50))
INSERT INTO PE_Skin VALUES (1, N'默认风格', N'body { color: #333; }', 1, N'默认方案')
INSERT INTO PE_Skin VALUES (2, N'O''Blue', NULL, 0, N'蓝色''风格')

CREATE TABLE PE_Template (TemplateID int PRIMARY KEY, ChannelID int, TemplateName nvarchar(50), TemplateType int, TemplateContent ntext, IsDefault bit, ProjectName nvarchar(50),
 IsDefaultInProject bit, Deleted bit)
INSERT INTO PE_Template VALUES (1, 0, N'首页', 1, N'&lt;title&gt;{$PageTitle}&lt;/title&gt;{$Skin_CSS}{$ShowPath}{$MyLabel}{$MyLabel(x,y)}', 1, N'默认方案', 1, 0)
INSERT INTO PE_Template VALUES (2, 3, N'文章栏目', 2, N'栏目首页{$ShowPath}{$$$}栏目列表', 1, N'默认方案', 1, 0)
INSERT INTO PE_Template VALUES (3, 3, N'文章内容', 3, N'&lt;title&gt;{$PageTitle}&lt;/title&gt;{$Skin_CSS}内容', 1, N'默认方案', 1, 0)
INSERT INTO PE_Template VALUES (4, 0, N'O''Index', 1, N'蓝色首页', 0, N'蓝色''风格', 1, 0)
INSERT INTO PE_Template VALUES (5, 3, N'文章频道首页', 1, N'频道{$Skin_CSS}', 1, N'默认方案', 1, 0)
INSERT INTO PE_Template VALUES (6, 4, N'下载栏目', 2, N'下载栏目首页', 1, N'默认方案', 1, 0)

CREATE TABLE PE_Label (LabelID int PRIMARY KEY, LabelName nvarchar(50), LabelClass nvarchar(50), reFlashTime smallint, LabelType smallint, LabelContent ntext, LabelIntro ntext,
 fieldlist ntext, Priority int)
INSERT INTO PE_Label VALUES (1, N'MyLabel', N'自定义', 10, 0, N'&lt;b&gt;{input(1)}&lt;/b&gt;', N'静态标签', N'a|||b|||', 1)
INSERT INTO PE_Label VALUES (2, N'NewsList', N'数据', 0, 1, N'&lt;ul&gt;{$ShowPath}&lt;/ul&gt;', N'select top 5 * from PE_Article where Hits < 10 and Status & 1 = 1', NULL, 2)

CREATE TABLE PE_JsFile (ID int PRIMARY KEY, JsName nvarchar(50), JsReadme nvarchar(255), ContentType int, JsFileName nvarchar(100), Config ntext, JsType int, ChannelID int)
INSERT INTO PE_JsFile VALUES (1, N'最新文章', N'首页''调用', 0, N'news.js', N'0|10|true', 0, 3)
INSERT INTO PE_JsFile VALUES (2, N'商品', NULL, 1, N'goods.js', NULL, 1, 1)
