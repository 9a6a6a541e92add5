using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using UpgradeDatabase;

namespace UpgradeDatabase.Tests
{
    /// <summary>
    /// Starts the stand-in SQL Server on a free port with fresh OldSite and NewSite catalogs in a
    /// temporary folder, and drives the main window against it.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process m_Process;
        private readonly string m_Folder;
        private readonly int m_Port;

        public StandIn()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStandIn.exe") + "\" 0 \"" + m_Folder + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            m_Process = Process.Start(start);
            string line = m_Process.StandardOutput.ReadLine();
            m_Port = int.Parse(line.Split(',')[1]);
        }

        public DbConnectionInfo Info(string catalog)
        {
            DbConnectionInfo info = new DbConnectionInfo();
            info.DataProviderName = "System.Data.SqlClient";
            info.ConnectionString = ConnectionString(catalog);
            return info;
        }

        public string ConnectionString(string catalog)
        {
            return "Data Source=127.0.0.1," + m_Port + ";Initial Catalog=" + catalog + ";User ID=upgrade;Password=upgrade";
        }

        public DataTable Query(string catalog, string sql)
        {
            using (DbConnection conn = Info(catalog).Connection)
            {
                conn.Open();
                DbCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                DataTable table = new DataTable();
                table.Load(cmd.ExecuteReader());
                return table;
            }
        }

        /// <summary>
        /// Fills in the main window as a user would, ticks the modules, presses Start and waits
        /// for the run to end; gives the log the window shows.
        /// </summary>
        public string Upgrade(string oldVersion, params string[] modules)
        {
            return UpgradeInto(ConnectionString("NewSite"), oldVersion, false, modules);
        }

        /// <summary>
        /// The same into the given target; with cancel, 取消 is pressed right after 开始升级.
        /// </summary>
        public string UpgradeInto(string target, string oldVersion, bool cancel, params string[] modules)
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                Find<TextBox>(form, "SourceConnection").Text = ConnectionString("OldSite");
                Find<TextBox>(form, "TargetConnection").Text = target;
                Find<TextBox>(form, "OldVersion").Text = oldVersion;
                foreach (string module in modules)
                {
                    Find<CheckBox>(form, module).Checked = true;
                }
                Thread run = form.StartUpgrade();
                if (cancel)
                {
                    Find<Button>(form, "Cancel").PerformClick();
                }
                while (run.IsAlive)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Application.DoEvents();
                return Find<TextBox>(form, "Log").Text;
            }
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public void Dispose()
        {
            m_Process.Kill();
            m_Process.WaitForExit();
            Directory.Delete(m_Folder, true);
        }
    }
}
