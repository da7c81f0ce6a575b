/*
 * Runs the two-step setup wizard. In the first step a DownLoadGraphic is shown, and SetRunningIsOk
 * enables the button once everything is downloaded. The first click swaps in an EthGraphic for
 * choosing the path. The second click starts it, and while unpacking runs, every close is
 * cancelled until EnableCloseButton is called. StartSetup runs the downloaded runtime installers
 * in turn and then records the product under the Uninstall key, which is what GetProgramAndPath
 * later finds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Setup
{
    /// <summary>
    /// 安装向导主窗口：先下载所需组件，再选择路径解压安装
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// 记录到已安装程序中的名称
        /// </summary>
        private const string SoftwareName = "啄木鸟人工智能校对软件";

        #region 静态属性
        /// <summary>
        /// Public and settable, so the install step can change it before StartSetup stores it as
        /// InstallLocation.
        /// </summary>
        private static string s_SetupPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\ChineseChecker";
        private static bool s_IsAutoStart;

        /// <summary>
        /// 安装路径
        /// </summary>
        public static string SetupPath
        {
            get { return s_SetupPath; }
            set { s_SetupPath = value; }
        }

        /// <summary>
        /// 是否开机启动
        /// </summary>
        public static bool IsAutoStart
        {
            get { return s_IsAutoStart; }
            set { s_IsAutoStart = value; }
        }
        #endregion

        #region 成员变量
        private DownLoadGraphic m_DownLoadGraphic;
        private EthGraphic m_EthGraphic;
        /// <summary>
        /// True from a started unpack until EnableCloseButton runs. While it is set, FormClosing
        /// cancels every close.
        /// </summary>
        private bool m_IsInstalling;
        #endregion

        public MainForm()
        {
            InitializeComponent();
            m_DownLoadGraphic = new DownLoadGraphic();
            m_DownLoadGraphic.Dock = DockStyle.Fill;
            this.panelStep.Controls.Add(m_DownLoadGraphic);
        }

        /// <summary>
        /// 所有组件下载完成，允许进入安装步骤（工作线程调用）
        /// </summary>
        public void SetRunningIsOk()
        {
            if (this.InvokeRequired)
            {
                // Moves the call to the UI thread and blocks until it is done, because controls
                // may only be touched there.
                this.Invoke(new NoMethodCallBack(SetRunningIsOk));
            }
            else
            {
                this.buttonNext.Enabled = true;
            }
        }

        /// <summary>
        /// 允许关闭窗口（解压线程调用）
        /// </summary>
        public void EnableCloseButton()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new NoMethodCallBack(EnableCloseButton));
            }
            else
            {
                m_IsInstalling = false;
            }
        }

        /// <summary>
        /// 文件解压完成后：安装下载的运行环境，记录已安装（解压线程调用）
        /// </summary>
        public void StartSetup()
        {
            // Framework first, then VSTO, and each one is waited for, so the second installer
            // starts only after the first exits.
            RunInstaller(CommonConst.FrameworkFile);
            RunInstaller(CommonConst.VstoFile);
            // CreateSubKey opens the key if it already exists, so a repeat install overwrites the
            // two values instead of failing. Writing under HKLM needs administrator rights.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CommonMethod.UninstallKey + @"\" + SoftwareName))
            {
                key.SetValue("DisplayName", SoftwareName);
                key.SetValue("InstallLocation", SetupPath);
            }
            m_EthGraphic.AppendText("安装完成，可以关闭安装程序。");
            EnableCloseButton();
        }

        private static void RunInstaller(string file)
        {
            // A null, empty or nonexistent path is skipped without error.
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
            {
                ProcessStartInfo info = new ProcessStartInfo(file);
                // The file is started directly rather than through the shell, so it must be an
                // executable.
                info.UseShellExecute = false;
                using (Process process = Process.Start(info))
                {
                    process.WaitForExit();
                }
            }
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            // A null m_EthGraphic marks the first step. This lets the same button first advance
            // and then start the install.
            if (m_EthGraphic == null)
            {
                //进入安装步骤
                m_DownLoadGraphic.Visible = false;
                m_EthGraphic = new EthGraphic();
                m_EthGraphic.Dock = DockStyle.Fill;
                this.panelStep.Controls.Add(m_EthGraphic);
                this.buttonNext.Text = "开始安装";
            }
            else
            {
                m_EthGraphic.Start();
                //解压线程已启动
                if (m_EthGraphic.thread != null)
                {
                    m_IsInstalling = true;
                    this.buttonNext.Enabled = false;
                }
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_IsInstalling)
            {
                e.Cancel = true;
                return;
            }
            // Reached only when no install is running. It lets the download view end its work
            // before the form goes.
            m_DownLoadGraphic.CloseThread();
        }

        private delegate void NoMethodCallBack();
    }
}
