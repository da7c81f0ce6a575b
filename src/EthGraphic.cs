/*
 * Runs the install step of the setup wizard. The user picks a target folder, which starts from the
 * shared static MainForm.SetupPath and is written back to it. Start checks or creates that folder
 * and asks before emptying it. It then locks the path inputs and runs UZip on a worker thread.
 * UZip unpacks the archive at CommonConst.MainProgramFile into the folder. It reports each entry
 * name through AppendText and progress through ChangeProcess, and both marshal onto the UI thread.
 * When extraction finishes, it hands control to the MainForm two parents up through StartSetup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
namespace Setup
{
    /// <summary>
    /// 主安装向导界面
    /// </summary>
    public partial class EthGraphic : UserControl
    {
        #region 线程自动跟新显示

        private delegate void AppendTextCallBack(string text);
        private delegate void ProcessCallBack(int per);

        /// <summary>
        /// Called from the worker thread. When off the UI thread it re-invokes itself through
        /// Invoke, which blocks the worker until the label is updated.
        /// </summary>
        public void AppendText(String text)
        {
            if (this.labelShowTitle.InvokeRequired)
            {
                AppendTextCallBack pc = new AppendTextCallBack(AppendText);
                this.Invoke(pc, new object[] { text });
            }
            else
            {
                // Any text with the failure prefix turns the label red and enables the host form's
                // close button. This cast needs the control to sit exactly two levels below a
                // MainForm.
                if (text.Contains("安装失败："))
                {
                    ((MainForm)this.Parent.Parent).EnableCloseButton();
                    this.labelShowTitle.ForeColor = Color.Red;

                }
                else
                    this.labelShowTitle.ForeColor = SystemColors.WindowText;
                this.labelShowTitle.Text = text;
            }
        }

        /// <summary>
        /// The value must stay within the bar's range, which is 0 to 100 by default, or the
        /// ProgressBar setter throws.
        /// </summary>
        public void ChangeProcess(int percent)
        {
            if (this.progressBarSetup.InvokeRequired)
            {
                ProcessCallBack pc = new ProcessCallBack(ChangeProcess);
                this.Invoke(pc, new object[] { percent });
            }
            else
            {
                this.progressBarSetup.Value = percent;
            }
        }
        #endregion

        public List<string> listfiles = new List<string>();
        /// <summary>
        /// Holds the extraction worker started by Start.
        /// </summary>
        public Thread thread;

        public EthGraphic()
        {
            InitializeComponent();

            // Shows the current shared install path as the default choice.
            textBoxSetupPath.Text = MainForm.SetupPath;
        }

        private void buttonSelectSetupPath_Click(object sender, EventArgs e)
        {
            if (this.folderBrowserDialogSetup.ShowDialog() == DialogResult.OK)
            {
                // The program's own subfolder is appended to the chosen folder, and the shared path
                // is updated at once.
                this.textBoxSetupPath.Text = this.folderBrowserDialogSetup.SelectedPath + @"\ChineseChecker";
                MainForm.SetupPath = this.textBoxSetupPath.Text;
            }

        }

        /// <summary>
        /// Runs on the UI thread. Any exception thrown here is shown in an error message box
        /// instead of propagating.
        /// </summary>
        public void Start()
        {
            try
            {
                MainForm.SetupPath = this.textBoxSetupPath.Text;
                if (!MainForm.SetupPath.EndsWith(@"\"))
                {
                    MainForm.SetupPath = MainForm.SetupPath.TrimEnd(new char[] { '\\' });
                }

                //创建目录没有的时候
                if (!string.IsNullOrEmpty(MainForm.SetupPath) && !Directory.Exists(MainForm.SetupPath))
                {
                    Directory.CreateDirectory(MainForm.SetupPath);
                }

                //清空目录
                if (string.IsNullOrEmpty(MainForm.SetupPath))
                {
                    MessageBox.Show("安装目录不能为空");
                    return;
                }
                if (!Directory.Exists(MainForm.SetupPath))
                {
                    MessageBox.Show("指定的安装目录: " + MainForm.SetupPath + " 不存在!");
                    return;
                }
                DirectoryInfo dir = new DirectoryInfo(MainForm.SetupPath);

                if (dir.GetFiles().Length != 0 || dir.GetDirectories().Length != 0)
                {
                    // Emptying happens only on Yes. On No, extraction still proceeds into the
                    // non-empty folder.
                    if (MessageBox.Show("安装目录需要清空，确定要清空吗？", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                      DeleteDir(MainForm.SetupPath);
                    }
                   
                }
           

                // Locks the path inputs so that the path UZip reads cannot be changed during
                // extraction.
                this.textBoxSetupPath.Enabled = false;
                this.buttonSelectSetupPath.Enabled = false;


                if (!MainForm.SetupPath.EndsWith(@"\"))
                {
                    MainForm.SetupPath = MainForm.SetupPath.TrimEnd(new char[] { '\\' });
                }
                // UZip runs off the UI thread, which is why it reports only through AppendText and
                // ChangeProcess.
                thread = new Thread(UZip);
                thread.Start();


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// 删除所有文件和文件夹
        /// </summary>
        /// <param name="srcPath">文件夹的物理路径</param>
        public bool DeleteDir(string srcPath)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录
                foreach (FileSystemInfo i in fileinfo)
                {
                    if (i is DirectoryInfo)            //判断是否文件夹
                    {
                        DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                        subdir.Delete(true);          //删除子目录和文件
                    }
                    else
                    {
                        File.Delete(i.FullName);      //删除指定文件
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception from extraction is caught and shown in the status label through the
        /// failure prefix, which also enables the close button.
        /// </summary>
        private void UZip()
        {
            try
            {
                if (File.Exists(CommonConst.MainProgramFile))
                {
                    FileStream str = File.OpenRead(CommonConst.MainProgramFile);
                    using (ZipInputStream s = new ZipInputStream(str))
                    {
                        s.Password = "<ZIP_PASSWORD>";

                        ZipEntry theEntry;
                        while ((theEntry = s.GetNextEntry()) != null)
                        {
                            string directoryName = "";
                            string pathToZip = theEntry.Name;
                            AppendText(pathToZip);
                            // For the entry "data/a.txt", directoryName becomes "data\" and
                            // fileName "a.txt", so the file is written to SetupPath\data\a.txt.
                            if (pathToZip != "")
                                directoryName = Path.GetDirectoryName(pathToZip) + @"\";
                            string fileName = Path.GetFileName(pathToZip);
                            Directory.CreateDirectory(MainForm.SetupPath + @"\" + directoryName);
                            // Directory-only entries have an empty file name, so only their folder
                            // is created.
                            if (fileName != "")
                            {
                                using (FileStream streamWriter = File.Create(MainForm.SetupPath + @"\" + directoryName + fileName))
                                {
                                    int size = 2048;

                                    byte[] data = new byte[2048];
                                    // Copies the current entry in 2048-byte chunks until Read
                                    // returns 0, which marks the end of that entry's data.
                                    while (true)
                                    {
                                        size = s.Read(data, 0, data.Length);
                                        if (size > 0)
                                        {
                                            streamWriter.Write(data, 0, size);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    streamWriter.Close();
                                }
                                // Progress is the stream position as a share of the archive file
                                // length. For example, 5120 of 20480 bytes gives 25.
                                ChangeProcess((int)((s.Position * 100f) / str.Length));
                            }
                        }
                        s.Close();

                        str.Close();
                        // Forces the bar to 100 after the loop, since the per-entry ratio may not
                        // reach it exactly.
                        ChangeProcess(100);
                        ((MainForm)this.Parent.Parent).StartSetup();
                    }
                }
                else
                    AppendText("安装失败：找不到主程序，关闭后重新安装。");

            }
            catch (Exception ex)
            {
                AppendText("安装失败：" + ex.Message + "请与：000-0000-0000联系");
            }
        }

        /// <summary>
        /// Copies the checkbox state to the shared MainForm.IsAutoStart flag. The designer leaves
        /// this checkbox hidden.
        /// </summary>
        private void checkBoxAutoStart_CheckedChanged(object sender, EventArgs e)
        {
            MainForm.IsAutoStart = this.checkBoxAutoStart.Checked;
        }
    }
}
