/*
 * Runs the common and shop upgrades together and checks the rebuilt shop data across many tables.
 * The checks cover couriers linked from delivery records, products turned into model items with
 * their presents, order items, cards, orders, transfers, bankroll items, present projects,
 * addresses and payment logs. Many expected values hold quotes or Chinese text, so these checks
 * also cover the building of literals.
 */
using System.Data;
using Xunit;

namespace UpgradeDatabase.Tests
{
    public class ShopTests
    {
        [Fact]
        public void UpgradesDeliveryProductsOrdersCardsAddressesAndPayments()
        {
            using (StandIn db = new StandIn())
            {
                string log = db.Upgrade("", "Common", "Shop");

                Assert.DoesNotContain("异常", log);
                // Couriers come from the old delivery records' company names, which then link to them.
                DataTable deliveries = db.Query("NewSite", "select d.ItemID, c.ShortName from PE_DeliverItem d left join PE_Courier c on c.CourierId = d.CourierId order by d.ItemID");
                // The third delivery has no courier, so the left join gives DBNull.
                Assert.Equal(new object[] { "顺丰快递", "O'Express", System.DBNull.Value }, new[] { deliveries.Rows[0][1], deliveries.Rows[1][1], deliveries.Rows[2][1] });
                // Written with sys.objects and OBJECT_ID as on SQL Server; a count of 1 means the
                // PE_DeliverItem table exists.
                Assert.Equal(1, db.Query("NewSite", "select count(*) from sys.objects where object_id = OBJECT_ID('PE_DeliverItem')").Rows[0][0]);
                // Products become items of the product model; the present becomes a PE_Present row.
                DataTable products = db.Query("NewSite", "select p.ProductID, p.TaxRate, p.DependentProducts, c.NodeId from PE_CommonProduct p join PE_CommonModel c on c.GeneralId = p.ProductID order by p.ProductID");
                Assert.Equal(2, products.Rows.Count);
                Assert.Equal(17.5, products.Rows[0]["TaxRate"]);
                // DependentProducts holds ids as text, so the first product's id is compared as a
                // string.
                Assert.Equal(products.Rows[0]["ProductID"].ToString(), products.Rows[1]["DependentProducts"]);
                // A product with ClassID -1 sits on its channel's node (ClassMaxId 6 + channel 1).
                Assert.Equal(7, products.Rows[1]["NodeId"]);
                // Paths with a quote still make valid SQL.
                Assert.Equal("Shop_UploadShop/case's.jpg", db.Query("NewSite", "select ProductThumb from PE_CommonProduct where ProductID = " + products.Rows[1]["ProductID"]).Rows[0][0]);
                Assert.Equal("Shop_UploadShop/b'1.jpg", db.Query("NewSite", "select UploadFiles from PE_U_Product where ID = " + products.Rows[1]["ProductID"]).Rows[0][0]);
                Assert.Equal("赠品耳机", db.Query("NewSite", "select PresentName from PE_Present").Rows[0][0]);
                DataTable items = db.Query("NewSite", "select ProductID, Weight, ProductName from PE_OrderItem order by ItemID");
                // Weight comes back as the text 1.5, not as a number.
                Assert.Equal(new object[] { products.Rows[0]["ProductID"], "1.5", "华为'手机" }, items.Rows[0].ItemArray);
                // The weight 0.05 also comes back as text.
                Assert.Equal("0.05", items.Rows[2]["Weight"]);
                DataTable cards = db.Query("NewSite", "select ProductName from PE_Cards order by CardID");
                Assert.Equal("华为'手机", cards.Rows[0][0]);
                Assert.Equal("DD20081102", db.Query("NewSite", "select OrderNum from PE_Orders where OrderID = 2").Rows[0][0]);
                Assert.Equal(2, db.Query("NewSite", "select count(*) from PE_TransferLog").Rows[0][0]);
                // -5.5m is a decimal, so Money must come back as decimal, with its sign kept.
                Assert.Equal(-5.5m, db.Query("NewSite", "select Money from PE_BankrollItem where ItemID = 2").Rows[0][0]);
                Assert.Equal(2, db.Query("NewSite", "select count(*) from PE_PresentProject").Rows[0][0]);
                DataTable address = db.Query("NewSite", "select ConsigneeName, Province, City from PE_Address where UserName = '王五'");
                Assert.Equal(new object[] { "王五", "广东", "深圳" }, address.Rows[0].ItemArray);
                DataTable payments = db.Query("NewSite", "select SuccessTime from PE_PaymentLog order by PaymentLogID");
                Assert.NotEqual(System.DBNull.Value, payments.Rows[0][0]);
                // The first payment has a success time and the second has none, which reads as
                // DBNull.
                Assert.Equal(System.DBNull.Value, payments.Rows[1][0]);
            }
        }
    }
}
