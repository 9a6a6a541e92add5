/*
 * Prepares shared state before the table upgrades: it stores the source's highest ClassID in the
 * AppDomain under ClassMaxId, which GuestBookNode adds to the channel ID to form node IDs, and it
 * creates two upload directories. It reports zero rows and empty queries, and its Upgrade never
 * calls base.Upgrade, so InsertRecord is left empty.
 */
using System;
using System.IO;

namespace UpgradeDatabase
{
    public class InitUpgradeVariables : AbstractTable
    {
        /// <summary>
        /// Key string that GuestBookNode reads back with the same literal.
        /// </summary>
        public const string ClassMaxId = "ClassMaxId";

        public override string NewTableName
        {
            get { return "初始化"; }
        }

        public override int NumberToUpgrade
        {
            get { return 0; }
        }

        protected override string CountCommandText
        {
            get { return ""; }
        }

        protected override string SelectCommandText
        {
            get { return ""; }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /*******************************************升级数据库开始*****************************************/\r\n");
            //init the class max id
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***初始化升级程序变量....\r\n");
            InitClassMaxId();
            InitDirectory();
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***初始化结束....");
            return true;
        }

        protected void InitClassMaxId()
        {
            System.Data.Common.DbCommand cmdSource = ConnSource.CreateCommand();
            cmdSource.CommandText = "SELECT max(ClassID) FROM PE_Class";
            try
            {
                ConnSource.Open();
                // On any error the key is never set, and a later unboxing read of it throws.
                AppDomain.CurrentDomain.SetData(ClassMaxId, CLng(cmdSource.ExecuteScalar()));

            }
            catch { }
            finally
            { ConnSource.Close(); }
        }

        /// <summary>
        /// Creates Website/UploadFiles/AuthorPic and CopyFromPic under the application base
        /// directory when absent; existing folders are left as they are.
        /// </summary>
        protected void InitDirectory()
        {
            //创建作者图片目录
            string authorpicpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Website/UploadFiles/AuthorPic");
            DirectoryInfo autherdir = new DirectoryInfo(authorpicpath);
            if (!autherdir.Exists)
            {
                autherdir.Create();
            }

            //创建来源图片目录
            string copyfrompicpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Website/UploadFiles/CopyFromPic");
            DirectoryInfo copyfromdir = new DirectoryInfo(copyfrompicpath);
            if (!copyfromdir.Exists)
            {
                copyfromdir.Create();
            }
        }

        protected override void InsertRecord(System.Data.Common.DbCommand cmdTarget, NullableDataReader rdrSource)
        {
        }
    }
}
