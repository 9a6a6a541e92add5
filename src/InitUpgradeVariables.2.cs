using System;
using System.Windows.Forms;
using System.Data.Common;
using System.IO;

namespace UpgradeDatabase
{
    /// <summary>
    /// 初始化升级程序变量
    /// </summary>
    public class InitUpgradeVariables : AbstractTable
    {
        // 栏目最大ID
        public const string ClassMaxId = "ClassMaxId";

        public override string NewTableName
        {
            get { return "初始化"; }
        }

        // 初始化阶段不用升级
        public override int NumberToUpgrade
        {
            // This stage reports zero rows to upgrade.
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
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***初始化升级程序变量....\r\n");
            // The method always reports success, so a failed max-ID query does not stop the
            // upgrade.
            InitClassMaxId();
            InitDirectory();
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***初始化结束....");
            return true;
        }

        protected void InitClassMaxId()
        {
            // 栏目升级需要用到
            DbCommand cmd = ConnSource.CreateCommand();
            cmd.CommandText = "SELECT max(ClassID) FROM PE_Class";
            try
            {
                ConnSource.Open();
                // The largest old ClassID is stored in AppDomain data under ClassMaxId for the
                // class step. Any error is swallowed and leaves that slot unset.
                AppDomain.CurrentDomain.SetData(ClassMaxId, CLng(cmd.ExecuteScalar()));
            }
            catch
            {
            }
            finally
            {
                ConnSource.Close();
            }
        }

        protected void InitDirectory()
        {
            // 创建上传文件夹
            string directory1 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Website/UploadFiles/AuthorPic");
            DirectoryInfo dir1 = new DirectoryInfo(directory1);
            if (!dir1.Exists)
            {
                // DirectoryInfo.Create also makes any missing parent folders.
                dir1.Create();
            }
            string directory2 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Website/UploadFiles/CopyFromPic");
            DirectoryInfo dir2 = new DirectoryInfo(directory2);
            if (!dir2.Exists)
            {
                dir2.Create();
            }
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            // No rows are read or written at this stage.
            return;
        }
    }
}
