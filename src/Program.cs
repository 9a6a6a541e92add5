/*
 * Starts the Windows Forms tool with visual styles and GDI text rendering, running MainForm on an
 * STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace UpgradeDatabase
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
