using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;

namespace UpgradeDatabase
{
    /// <summary>
    /// 风格升级: writes each old skin's style sheet to Website/Skin/Skin{SkinID}.css and publishes
    /// the skin id to file map as AppDomain data "SkinDic", which LabelConverter reads when it
    /// turns a skin label into a link to the style sheet.
    /// </summary>
    public class SkinTable : AbstractTable
    {
        private Dictionary<int, string> m_SkinDic = new Dictionary<int, string>();

        public override string NewTableName
        {
            get { return "PE_Skin"; }
        }

        protected override string CountCommandText
        {
            get { return "SELECT COUNT(*) FROM PE_Skin"; }
        }

        protected override string SelectCommandText
        {
            get { return "SELECT * FROM PE_Skin ORDER BY SkinID ASC"; }
        }

        public override bool Upgrade()
        {
            LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " /***升级风格....\r\n");
            bool result = base.Upgrade();
            AppDomain.CurrentDomain.SetData("SkinDic", m_SkinDic);
            return result;
        }

        protected override void InsertRecord(DbCommand cmdTarget, NullableDataReader rdrSource)
        {
            int skinId = rdrSource.GetInt32("SkinID");
            string fileName = "Skin" + skinId + ".css";
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Website/Skin/" + fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, rdrSource.GetString("Skin_CSS") ?? string.Empty, Encoding.UTF8);
            m_SkinDic[skinId] = fileName;
        }
    }
}
