/*
 * Starts the setup only when the process runs as administrator and a fixed program name is missing
 * from the installed-program list. Without admin rights, Ok relaunches the same executable with
 * the runas verb and this instance ends. With admin rights, Main scans each dictionary's keys and
 * then either opens MainForm or shows a notice.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Principal;

namespace Setup
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (Ok())
            {
                List<Dictionary<string, string>> list = CommonMethod.GetProgramAndPath();
                bool isInstalled = false;
                foreach (var item in list)
                {
                    // Only the keys are compared with the name; the values are never read.
                    foreach (var key in item.Keys)
                    {
                        if (key == "啄木鸟人工智能校对软件")
                        {
                            isInstalled = true;
                            // This break leaves only the key loop, so the check below is needed to
                            // end the outer loop.
                            break;
                        }
                    }
                    if (isInstalled)
                        break;
                }
                if (!isInstalled)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MainForm());
                }
                else
                    MessageBox.Show("您已经安装了“啄木鸟人工智能校对软件”,无法再次安装", "提示",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private static bool Ok()
        {
            //检测是否以管理员身份运行
            WindowsPrincipal res = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            if (!res.IsInRole(WindowsBuiltInRole.Administrator))
            {
                //创建启动对象
                ProcessStartInfo info = new ProcessStartInfo();
                //设置运行文件
                info.FileName = Application.ExecutablePath;
                info.Arguments = string.Empty;
                //设置启动动作,确保以管理员身份运行
                info.Verb = "runas";
                //退出当前这个非管理员的程序运行
                try
                {
                    // The new process starts again at Main, this time elevated, and repeats all
                    // the checks.
                    Process.Start(info);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // 用户取消或拒绝了提升权限
                }
                // False is returned whether or not the relaunch worked, so the non-admin instance
                // never opens the form.
                return false;
            }
            else
                return true;
        }
    }
}
