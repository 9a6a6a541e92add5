/*
 * Builds the ordered list of table upgrade steps for the modules selected in the upgradeModule
 * flags. InitUpgradeVariables and ConfigTable always come first and RemoveTempResources always
 * last. Each flagged group adds its steps in the order of its Add calls, and that order is the
 * order of the returned list.
 */
using System.Collections.Generic;

namespace UpgradeDatabase
{
    public class TableList
    {        
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a missing key, so the flags must
        /// contain UserAdmin, Common, Guest, Ad, Author, Template, Crm, Shop, Producer, Bank and
        /// Survey; Comment is read only when Common is true.
        /// </summary>
        public static IList<AbstractTable> GetList(Dictionary<string, bool> upgradeModule)
        {
          List<AbstractTable> tableList = new List<AbstractTable>();

           // Added before every other step, whatever the flags say.
           tableList.Add(new InitUpgradeVariables());

           //公用数据
           tableList.Add(new ConfigTable());
                             
           //用户和权限
           if (upgradeModule["UserAdmin"]) 
           {
             tableList.Add(new AdminTable());
             tableList.Add(new AdminRolesTable());
             tableList.Add(new UserGroupTable());
             tableList.Add(new UsersTable());
             tableList.Add(new UserGroupPurview());
             tableList.Add(new UserPurview());
             tableList.Add(new FriendTable());
             tableList.Add(new MessageTable());
           }
           if (upgradeModule["Common"])
           {
             //栏目字段模型管理
             tableList.Add(new ChannelTable());             
             tableList.Add(new ClassTable());
             tableList.Add(new ChannelFieldToModelTable());
             // PhotoTable, added later in this block, reads and updates PE_Keywords rows, so the
             // keyword upgrade has to come before it.
             tableList.Add(new KeywordsTable());
             // SoftTable reads the new PE_DownServer for each soft's server list.
             tableList.Add(new DownServerTable());
             tableList.Add(new ArticleTable());
             tableList.Add(new SoftTable());
             // PhotoTable numbers its rows from the largest GeneralId in PE_CommonModel when it
             // starts, so any step listed ahead of it that adds rows there shifts its ids.
             tableList.Add(new PhotoTable());
             tableList.Add(new AnnounceTable());
             tableList.Add(new FriendSiteTable());
             // A nested flag: comments are upgraded only when both Common and Comment are true.
             if (upgradeModule["Comment"]) 
             {
               tableList.Add(new CommentTable());
             }
             tableList.Add(new FavoriteTable());
             tableList.Add(new DownloadErrorTable());
             tableList.Add(new KeyLinkTable());
           }
           
           //留言板
           if (upgradeModule["Guest"]) 
           {
             tableList.Add(new GuestBookNode());
             tableList.Add(new GuestBookTable());
           }
                     
           // Common is checked a second time so the special-topic steps come after the guest book
           // steps.
           if (upgradeModule["Common"])
           {
             //专题管理开始
             tableList.Add(new SpecialsTable());
             tableList.Add(new SpecialCategoryTable());
             tableList.Add(new SpecialInfosTable());
           }
           
           //广告管理开始
           if (upgradeModule["Ad"]) 
           {
             tableList.Add(new AdvertisementTable());
             tableList.Add(new AdZoneTable());
             tableList.Add(new ZoneAdvertisementTable());
           }
           
           //作者来源
           if (upgradeModule["Author"]) 
           {
             tableList.Add(new AuthorTable());
             tableList.Add(new SourceTable());
           }

           if (upgradeModule["Template"])
           {
             //模板标签
             tableList.Add(new TemplateProjectTable());
             tableList.Add(new SkinTable());

               tableList.Add(new TemplateTable());
             tableList.Add(new LabelTable());
             tableList.Add(new JsFileTable());
           }

         
           //客户管理
           if (upgradeModule["Crm"]) 
           {
             tableList.Add(new ClientTable());
             tableList.Add(new ContacterTable());
             tableList.Add(new CompanyTable());
             tableList.Add(new ComplainItemTable());
             tableList.Add(new ServiceItemTable());
             tableList.Add(new DictionaryTable());
           }

           //交易数据
           if (upgradeModule["Shop"]) 
           {
             tableList.Add(new DeliverChargeTable());
             tableList.Add(new CourierTable());
             tableList.Add(new DeliverItemTable());
             tableList.Add(new DeliverItemOneTable());
             tableList.Add(new DeliverTypeTable());
             tableList.Add(new InvoiceItemTable());
             tableList.Add(new PaymentTypeTable());
             tableList.Add(new PresentTable());
             tableList.Add(new ProductTable());
             tableList.Add(new OrderItemTable());
             tableList.Add(new PresentProjectTable());
             tableList.Add(new ShoppingCartsTable());
             tableList.Add(new OrdersTable());
             tableList.Add(new TransferLogTable());
             tableList.Add(new CardsTable());
             tableList.Add(new BankrollItemTable());
             tableList.Add(new AddressTable());
             tableList.Add(new PaymentLogTable());
           }

           //生产商和品牌
           if (upgradeModule["Producer"]) 
           {
             tableList.Add(new ProducerTable());
             tableList.Add(new TrademarkTable());
           }

           //银行管理和在线支付
           if (upgradeModule["Bank"]) 
           {
             tableList.Add(new BankTable());
             tableList.Add(new PayPlatformTable());
           }

           //问卷调查
           if (upgradeModule["Survey"]) 
           {
             tableList.Add(new SurveyMainTable());
             tableList.Add(new SurveyQA());
             tableList.Add(new SurveyRecordTable());
           }

           //临时数据表删除放最后
           tableList.Add(new RemoveTempResources());
           
           // With every flag false the list still holds three steps: InitUpgradeVariables,
           // ConfigTable and RemoveTempResources.
           return tableList;
        }
    }
}
