/*
 * Copies contact details from PE_Contacter into PE_Address, and one contact can produce several
 * address rows. Upgrade empties PE_Address, then reads contacts in ascending ContacterID order and
 * passes each one to InsertContacterRecord together with a running AddressID, which comes back
 * advanced by one for each row inserted. For each contact that has a PE_User, the contact's own
 * phone, zip code and name form the first candidate, and each different combination found in that
 * user's orders is added after it. Only candidates whose zip code matches a PE_City row are
 * inserted, and only the last candidate can become the default. The nested lookups run on
 * ConnSourceTemp while the contact reader on ConnSource stays open.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;

using DradeZo.Common;

namespace UpgradeDatabase
{
    /// <summary>
    /// 处理升级联系人地址的类
    /// </summary>
    public class AddressTable : AbstractTable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AddressTable()
        {

        }

        /// <summary>
        /// 新表名称
        /// </summary>
        public override string  NewTableName
        {
	        get { return "PE_Address" ; }
        }

        /// <summary>
        /// 源表记录数统计Sql语句
        /// </summary>
        protected override string CountCommandText
        {
            get { return "select count(*) from PE_Contacter"; }
        }

        /// <summary>
        /// 源表查询Sql语句
        /// </summary>
        protected override string SelectCommandText
        {
            get { return "select * from PE_Contacter order by ContacterID asc"; }
        }

        /// <summary>
        /// 升级
        /// </summary>
        /// <returns></returns>
        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级联系人地址表....\r\n");
            // PE_Address is emptied first on its own open and close, so the AddressID values
            // assigned from 1 below go into an empty table.
            ConnTarget.Open();
            DbCommand cmdTarget = ConnTarget.CreateCommand();
            cmdTarget.CommandText = "delete from PE_Address";
            cmdTarget.ExecuteNonQuery();
            ConnTarget.Close();
            ConnSource.Open();
            ConnTarget.Open();
            // cmdSource's reader stays open for the whole loop, so the user, order and city
            // lookups for each contact go through a second source connection.
            ConnSourceTemp.Open();
            DbCommand cmdSourceTemp = ConnSourceTemp.CreateCommand();
            DbCommand cmdSource = ConnSource.CreateCommand();
            // Every INSERT into PE_Address is run through this target command.
            DbCommand cmdTargetTemp = ConnTarget.CreateCommand();
            cmdSource.CommandText = SelectCommandText;
            // AddressID is numbered here rather than by the database, and the next free value is
            // passed into each call and returned by it.
            int addressId = 1;
            using (NullableDataReader rdrSource = new NullableDataReader(cmdSource.ExecuteReader()))
            {
                while (rdrSource.Read())
                {
                     // The next free ID comes back: with 5 passed in and two rows inserted the
                     // result is 7, and a contact that is skipped returns 5 unchanged.
                     addressId = InsertContacterRecord(cmdTargetTemp,cmdSourceTemp, rdrSource,addressId);
                    // The progress event is raised once for each contact read, even when that
                    // contact produced no address rows.
                    OnRecordInserted(new EventArgs());
                    // Cancellation is checked after the current contact's rows are written, so a
                    // cancelled run keeps every address inserted up to that point.
                    if (CancelUpgrade) break;
                }
            }
            ConnSourceTemp.Close();
            ConnSource.Close();
            ConnTarget.Close();
            // The method reaches this line and returns true both when the loop finishes and when
            // it stops on CancelUpgrade.
            return true;//升级成功
        }

        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="cmdTarget"></param>
        /// <param name="rdrSource"></param>
        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {

        }

        /// <summary>
        /// 插入记录(一个Contact生成多个Address)
        /// </summary>
        /// <param name="cmdTarget"></param>
        /// <param name="rdrSource"></param>
        private int InsertContacterRecord(DbCommand cmdTarget, DbCommand cmdUser, NullableDataReader rdrSource,int addressId)
        {
            // Builds the candidate rows for one contact, inserts each one that resolves to a city,
            // and returns the next unused AddressID.
            int contacterID = rdrSource.GetInt32("ContacterID");
            //如果用户不存在，则不进行导入
            cmdUser.CommandText = "Select top 1 UserName from PE_User where ContacterID = " + contacterID.ToString();
            object objUserName = cmdUser.ExecuteScalar();
            // A missing user row makes ExecuteScalar return null and a DBNull name turns into an
            // empty string through ToString, so in both cases the contact is skipped on the next
            // line.
            string userName = objUserName == null ? "" : objUserName.ToString();
            if (string.IsNullOrEmpty(userName)) return addressId;
            // The DataTable holds candidate address details as strings, with the contact's own
            // record always in the first row.
            DataTable dt = new DataTable();
            dt.Columns.Add("ZipCode");
            dt.Columns.Add("Phone");
            dt.Columns.Add("Mobile");
            dt.Columns.Add("ContacterName");
            DataRow dr = dt.NewRow();
            dr["ZipCode"] = rdrSource.GetString("ZipCode");
            dr["Phone"] = rdrSource.GetString("HomePhone");
            dr["Mobile"] = rdrSource.GetString("Mobile");
            dr["ContacterName"] = rdrSource.GetString("TrueName");
            dt.Rows.Add(dr);
            
            // Orders are read by ascending OrderFormID, so candidates taken from orders are
            // appended in that order after the contact's own row.
            cmdUser.CommandText = "select ZipCode,Mobile,Phone,ContacterName from PE_OrderForm where UserName = '" + ReplaceInsertString(userName) + "' order by OrderFormID asc";
            using (NullableDataReader orderformData = new NullableDataReader(cmdUser.ExecuteReader()))
            {
                while (orderformData.Read())
                {
                    // A row counts as a duplicate only when all four fields match exactly: an
                    // order with the same zip code and name but a different mobile still adds a
                    // new candidate.
                    if (!ExistsDataRow(dt, orderformData))
                    {
                        dr = dt.NewRow();                        
                        dr["ZipCode"] = orderformData.GetString("ZipCode");
                        dr["Phone"] = orderformData.GetString("Phone");
                        dr["Mobile"] = orderformData.GetString("Mobile");
                        dr["ContacterName"] = orderformData.GetString("ContacterName");
                        dt.Rows.Add(dr);
                    }
                }                
            }
            // Select() with no filter returns the rows in the order they were added, so the
            // contact's own details come first.
            DataRow[] drArray = dt.Select();
            // Counts candidates from 1 and goes up once for each candidate, whether it is inserted
            // or skipped; with 3 candidates only the third, where the counter equals 3, is written
            // with IsDefault 1.
            int isDefault = 1;
            foreach (DataRow drInfo in drArray)
            {
                string zipCode = drInfo["ZipCode"].ToString();
                // A candidate with an empty zip code is skipped but still advances the counter, so
                // if the last candidate is skipped none of this contact's rows becomes the
                // default.
                if (string.IsNullOrEmpty(zipCode))
                {
                    isDefault++;
                    continue;
                }
                string country = "";
                string province = "";
                string city = "";
                // Only the first PE_City row with this PostCode is used to fill in country,
                // province and city.
                cmdUser.CommandText = "select top 1 * from PE_City where PostCode = '" + ReplaceInsertString(zipCode) + "'";
                using (NullableDataReader rdrCity = new NullableDataReader(cmdUser.ExecuteReader()))
                {
                    if (rdrCity.Read())
                    {
                        country = rdrCity.GetString("Country");
                        province = rdrCity.GetString("Province");
                        city = rdrCity.GetString("City");
                    }
                    else 
                    {
                        // With no matching city the candidate is skipped, and the continue inside
                        // the using block still disposes the reader.
                        isDefault++;
                        continue;
                    }
                }               
                
                StringBuilder strSql = new StringBuilder();
                strSql.Append("INSERT INTO [PE_Address]");
                strSql.Append("([AddressID]");
                strSql.Append(",[UserName]");
                strSql.Append(",[ConsigneeName]");
                strSql.Append(",[HomePhone]");
                strSql.Append(",[Mobile]");
                strSql.Append(",[Country]");
                strSql.Append(",[Province]");
                strSql.Append(",[City]");
                strSql.Append(",[Address]");
                strSql.Append(",[ZipCode]");
                strSql.Append(",[IsDefault])");
                strSql.Append("VALUES");                
                strSql.Append("(" + addressId );
                strSql.Append(",'" + this.ReplaceInsertString(userName)+"'");
                strSql.Append(",'" + ReplaceInsertString(drInfo["ContacterName"].ToString() )+"'");                
                strSql.Append(", '" + ReplaceInsertString(drInfo["Phone"].ToString() )+"'");
                strSql.Append(",'" + ReplaceInsertString(drInfo["Mobile"].ToString() )+"'");
                strSql.Append(",'" + ReplaceInsertString(country)+"'");
                strSql.Append(",'" + ReplaceInsertString(province) + "'");
                strSql.Append(",'" + ReplaceInsertString(city) + "'");
                // The Address column is always written as an empty string.
                strSql.Append(",'"+""+"'");
                strSql.Append(",'" + ReplaceInsertString(zipCode) + "'");
                if (isDefault == drArray.Length)
                {
                    strSql.Append(",1)" );
                }
                else
                {
                    strSql.Append(",0)");
                }
                cmdTarget.CommandText = strSql.ToString();
                // AddressID advances only when exactly one row was inserted, so the IDs stay
                // consecutive across the rows that were actually written.
                if (cmdTarget.ExecuteNonQuery() == 1)
                {
                    ++addressId;
                }
                isDefault++;                
            }
            return addressId;
        }

        //字符串进行替换
        private string ReplaceInsertString(string input)
        {
            // Doubles single quotes so the value fits inside a quoted SQL literal, for example
            // O'Neil becomes O''Neil; null or empty input gives an empty string.
            if (!string.IsNullOrEmpty(input))
            {
                return input.Replace("'", "''");
            }
            return string.Empty;
        }

        /// <summary>
        /// Scans the existing candidates one by one and returns true at the first row whose zip
        /// code, phone, mobile and contact name all equal the order row's values under ordinary
        /// string equality.
        /// </summary>
        private bool ExistsDataRow(DataTable dataTable,NullableDataReader rdrOrderInfo)
        {
            bool result = false;
            DataRow[] drArray = dataTable.Select();
            foreach (DataRow drInfo in drArray)
            {               
                if (drInfo["ZipCode"].ToString() == rdrOrderInfo.GetString("ZipCode") &&
                    drInfo["Phone"].ToString() == rdrOrderInfo.GetString("Phone") &&
                    drInfo["Mobile"].ToString() == rdrOrderInfo.GetString("Mobile") &&
                    drInfo["ContacterName"].ToString() == rdrOrderInfo.GetString("ContacterName"))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
