/*
 * Windows Forms window that takes a source and a target database as a provider name plus a
 * connection string, together with the old version and the modules to upgrade, and then runs the
 * upgrade. StartUpgrade copies these settings on the UI thread and starts a background thread.
 * That thread gets the tables of the checked modules from TableList and upgrades them in order.
 * Each table receives the settings and its connections, reports progress through events, and has
 * its connections disposed afterwards. All control updates go back through BeginInvoke, and either
 * Cancel or a failed table ends the run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace UpgradeDatabase
{
    /// <summary>
    /// 数据库升级主窗口: the source and target databases, the old version, the modules to upgrade,
    /// and the run of TableList's tables with its progress and log.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// These are also the check-box names and the keys handed to TableList.GetList, and they
        /// are laid out six per row.
        /// </summary>
        private static readonly string[] m_Modules = { "UserAdmin", "Common", "Comment", "Guest", "Ad", "Author", "Template", "Crm", "Shop", "Producer", "Bank", "Survey" };
        /// <summary>
        /// Both provider boxes offer these names, and the first one is selected by default.
        /// </summary>
        private static readonly string[] m_Providers = { "System.Data.SqlClient", "System.Data.OleDb" };

        private ComboBox m_SourceProvider = new ComboBox();
        private TextBox m_SourceConnection = new TextBox();
        private ComboBox m_TargetProvider = new ComboBox();
        private TextBox m_TargetConnection = new TextBox();
        private TextBox m_OldVersion = new TextBox();
        private Dictionary<string, CheckBox> m_ModuleBoxes = new Dictionary<string, CheckBox>();
        private Button m_Start = new Button();
        private Button m_Cancel = new Button();
        private ProgressBar m_Progress = new ProgressBar();
        private TextBox m_Log = new TextBox();

        /// <summary>
        /// This is written on the UI thread and read by the worker between tables; volatile ensures
        /// the worker sees the change.
        /// </summary>
        private volatile bool m_Cancelled;
        /// <summary>
        /// This lets Cancel reach the running table; it is null before the first table and after
        /// the run.
        /// </summary>
        private AbstractTable m_CurrentTable;

        public MainForm()
        {
            Text = "数据库升级";
            ClientSize = new Size(640, 520);
            int top = 10;
            AddDatabase("源数据库", "Source", m_SourceProvider, m_SourceConnection, ref top);
            AddDatabase("目标数据库", "Target", m_TargetProvider, m_TargetConnection, ref top);
            AddLabel("旧版本", 10, top);
            m_OldVersion.Name = "OldVersion";
            m_OldVersion.SetBounds(110, top, 200, 20);
            Controls.Add(m_OldVersion);
            top += 30;

            for (int i = 0; i < m_Modules.Length; i++)
            {
                CheckBox box = new CheckBox();
                box.Name = m_Modules[i];
                box.Text = m_Modules[i];
                // The boxes go six per row, so i = 7 lands at x 10 + 1 × 100 = 110 and y top + 25.
                box.SetBounds(10 + (i % 6) * 100, top + (i / 6) * 25, 95, 20);
                m_ModuleBoxes.Add(m_Modules[i], box);
                Controls.Add(box);
            }
            top += 60;

            m_Start.Name = "Start";
            m_Start.Text = "开始升级";
            m_Start.SetBounds(10, top, 100, 25);
            m_Start.Click += delegate { StartUpgrade(); };
            m_Cancel.Name = "Cancel";
            m_Cancel.Text = "取消";
            // Cancel stays disabled until a run starts; StartUpgrade and the end of Upgrade switch
            // both buttons.
            m_Cancel.Enabled = false;
            m_Cancel.SetBounds(120, top, 100, 25);
            m_Cancel.Click += delegate { CancelUpgrade(); };
            m_Progress.Name = "Progress";
            m_Progress.SetBounds(230, top, 400, 25);
            Controls.AddRange(new Control[] { m_Start, m_Cancel, m_Progress });
            top += 35;

            m_Log.Name = "Log";
            m_Log.Multiline = true;
            m_Log.ReadOnly = true;
            m_Log.ScrollBars = ScrollBars.Vertical;
            m_Log.SetBounds(10, top, 620, ClientSize.Height - top - 10);
            Controls.Add(m_Log);
        }

        private void AddDatabase(string title, string name, ComboBox provider, TextBox connection, ref int top)
        {
            AddLabel(title, 10, top);
            provider.Name = name + "Provider";
            provider.Items.AddRange(m_Providers);
            provider.SelectedIndex = 0;
            provider.SetBounds(110, top, 200, 20);
            connection.Name = name + "Connection";
            connection.SetBounds(110, top + 25, 420, 20);
            Button test = new Button();
            test.Name = "Test" + name;
            test.Text = "测试连接";
            test.SetBounds(540, top + 23, 90, 25);
            // The boxes are read at click time, so the test uses whatever is typed then.
            test.Click += delegate
            {
                bool connected = GetConnectionInfo(provider, connection).TestConnection();
                MessageBox.Show(this, connected ? "连接成功" : "连接失败", title);
            };
            Controls.AddRange(new Control[] { provider, connection, test });
            top += 55;
        }

        private void AddLabel(string text, int left, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(left, top + 3, 95, 20);
            Controls.Add(label);
        }

        private static DbConnectionInfo GetConnectionInfo(ComboBox provider, TextBox connection)
        {
            DbConnectionInfo info = new DbConnectionInfo();
            info.DataProviderName = provider.Text;
            info.ConnectionString = connection.Text;
            return info;
        }

        /// <summary>
        /// Starts the run on a worker thread, so the window stays live; returns that thread.
        /// </summary>
        public Thread StartUpgrade()
        {
            // Settings are copied here on the UI thread so the worker never reads controls; edits
            // made during the run have no effect on it.
            Dictionary<string, bool> upgradeModule = new Dictionary<string, bool>();
            foreach (KeyValuePair<string, CheckBox> module in m_ModuleBoxes)
            {
                upgradeModule.Add(module.Key, module.Value.Checked);
            }
            DbConnectionInfo source = GetConnectionInfo(m_SourceProvider, m_SourceConnection);
            DbConnectionInfo target = GetConnectionInfo(m_TargetProvider, m_TargetConnection);
            string oldVersion = m_OldVersion.Text;

            m_Cancelled = false;
            m_Start.Enabled = false;
            m_Cancel.Enabled = true;
            m_Log.Clear();
            Thread worker = new Thread(delegate () { Upgrade(TableList.GetList(upgradeModule), source, target, oldVersion); });
            worker.IsBackground = true;
            worker.Start();
            return worker;
        }

        private void CancelUpgrade()
        {
            m_Cancelled = true;
            // The field is read once, since the worker may set it to null between the check and
            // the use.
            AbstractTable table = m_CurrentTable;
            if (table != null)
            {
                table.CancelUpgrade = true;
            }
        }

        private void Upgrade(IList<AbstractTable> tableList, DbConnectionInfo source, DbConnectionInfo target, string oldVersion)
        {
            foreach (AbstractTable table in tableList)
            {
                // This is checked only between tables; within one table, stopping depends on how
                // the table treats CancelUpgrade.
                if (m_Cancelled)
                {
                    break;
                }
                m_CurrentTable = table;
                table.SourceProvider = source.DataProviderName;
                table.TargetProvider = target.DataProviderName;
                table.OldDataBaseVersion = oldVersion;
                // Value stops at Maximum, so more inserts than were counted can't push it out of
                // range.
                table.RecordInserted += delegate { UpdateUI(delegate { if (m_Progress.Value < m_Progress.Maximum) m_Progress.Value++; }); };
                table.RecordFinished += delegate { UpdateUI(delegate { m_Progress.Value = m_Progress.Maximum; }); };
                bool failed = false;
                try
                {
                    table.ConnSource = source.Connection;
                    table.ConnSourceTemp = source.Connection;
                    table.ConnTarget = target.Connection;
                    int count = table.NumberToUpgrade;
                    // Maximum is at least 1, so the bar has a range even when there are no
                    // records.
                    UpdateUI(delegate { m_Progress.Value = 0; m_Progress.Maximum = Math.Max(count, 1); });
                    table.Upgrade();
                }
                catch (Exception ex)
                {
                    // Any exception, whether from the connections, the count or the copy, marks
                    // the table failed; it is written with WriteLog and into the table's log, and
                    // the run stops once that log is shown.
                    failed = true;
                    AbstractTable.WriteLog(ex);
                    table.LogMessage.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 升级" + table.NewTableName + "失败：" + ex.Message + "\r\n");
                }
                finally
                {
                    // The connections are disposed whether or not anything threw, and null ones
                    // are skipped.
                    foreach (IDisposable conn in new IDisposable[] { table.ConnSource, table.ConnSourceTemp, table.ConnTarget })
                    {
                        if (conn != null) conn.Dispose();
                    }
                }
                // The log is taken as a string on the worker, so the UI delegate never touches the
                // table.
                string log = table.LogMessage.ToString();
                UpdateUI(delegate { m_Log.AppendText(log); });
                if (failed)
                {
                    break;
                }
            }
            m_CurrentTable = null;
            // This reports cancelled whenever the flag was set, even if every table had already
            // finished.
            string end = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + (m_Cancelled ? " 升级已取消\r\n" : " 升级结束\r\n");
            UpdateUI(delegate { m_Log.AppendText(end); m_Start.Enabled = true; m_Cancel.Enabled = false; });
        }

        private void UpdateUI(MethodInvoker update)
        {
            // BeginInvoke queues the delegate on the UI thread and returns at once, so the worker
            // never waits on the window.
            BeginInvoke(update);
        }
    }
}
