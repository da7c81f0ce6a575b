/*
 * Runs the installer's download stage. A background thread polls shared CommonConst flags once a
 * second and walks three steps in a fixed order: fetch the main program archive, then the .NET
 * Framework package if the registry checks fail, then the Office VSTO package if Word is found and
 * VSTO is not installed. Each step owns a Download instance. Its event handlers report size,
 * progress and completion back to labels on the UI thread through Invoke. A finished step clears
 * CommonConst.IsDownloading so the poller can move on. When all three step flags hold, the thread
 * sets IsRunningOK and notifies the MainForm that holds this control.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Setup
{
    public partial class DownLoadGraphic : UserControl
    {
        /// <summary>
        /// Polling thread. It is created in the constructor and only started from the Load handler.
        /// </summary>
        Thread checkthread;




        public DownLoadGraphic()
        {
            InitializeComponent();
            // IsBackground is set so this thread does not keep the process alive after the forms
            // close.
            checkthread = new Thread(StartWork);
            checkthread.IsBackground = true;
        }

        /// <summary>
        /// Aborts the poller unless it is already Aborted. It then stops and disposes each
        /// downloader, but only one whose first task exists and has not completed. The downloader
        /// fields are set by their initializers, so they are never null here.
        /// </summary>
        public void CloseThread()
        {
            if (checkthread != null)
            {
                if (checkthread.ThreadState!=ThreadState.Aborted)
                {
                    checkthread.Abort();
                }
                if (downmain.TaskMag.TaskList.Count > 0&&!downmain.TaskMag.TaskList[0].IsCompleted)
                {
                    downmain.Stop();
                    downmain.Dispose();    
                }
                if (downframe.TaskMag.TaskList.Count > 0 && !downframe.TaskMag.TaskList[0].IsCompleted)
                {
                    downframe.Stop();
                    downframe.Dispose();
                }
                if (downvsto.TaskMag.TaskList.Count > 0 && !downvsto.TaskMag.TaskList[0].IsCompleted)
                {
                    downvsto.Stop();
                    downvsto.Dispose();
                }
            }
           
        }


        #region 关键工作内容
        /// <summary>
        /// Polling loop that ends only once IsRunningOK is true. While IsDownloading is set,
        /// nothing but the one-second sleep runs, so at most one download is in progress. The inner
        /// if/else-if chain enforces the order main program, framework, VSTO, because each branch
        /// tests the flags of the steps before it.
        /// </summary>
        private void StartWork()
        {
          
           
            while (!CommonConst.IsRunningOK)
            {
                if (!CommonConst.IsDownloading)
                {
                    if (!CommonConst.IsDownloadMainProgramFile)
                    {
                        // If the archive already exists, this call finishes the step at once, and
                        // `continue` (which skips the sleep) lets the framework step run right
                        // away.
                        this.StartingDownloadingMainProgram(ConfigurationManager.AppSettings["MainProgramUrl"]);
                        continue;
                    }
                    else if (CommonConst.IsDownloadMainProgramFile && !CommonConst.IsNetFrameWorkOk)
                    {
                        // Two registry probes. The second runs only when the first returns false,
                        // and the framework download starts only if both fail.
                        CommonConst.IsNetFrameWorkOk = CommonMethod.Get45PlusFromRegistry();
                        if (!CommonConst.IsNetFrameWorkOk)
                        {
                            CommonConst.IsNetFrameWorkOk = CommonMethod.GetVersionFromRegistry();
                        }
                        if (!CommonConst.IsNetFrameWorkOk)
                        {
                            this.StartingDownloadNetFramework(ConfigurationManager.AppSettings["FrameworkUrl"]);
                        }
                        else
                        {
                            SetNetFrameworkIsOk();
                        }
                        // Skips both the completion check and the sleep, so the next pass goes
                        // straight to the VSTO step.
                        continue;

                    }
                    else if (CommonConst.IsDownloadMainProgramFile && CommonConst.IsNetFrameWorkOk&&!CommonConst.IsVSTOOk)
                    {
                        // The result of GetWordVersion is stored directly in IsVSTOOk. When it is
                        // false, SetVSTOIsOk still marks the step done, so a machine without Word
                        // needs no VSTO download.
                        CommonConst.IsVSTOOk = CommonMethod.GetWordVersion();
                        if (CommonConst.IsVSTOOk)
                        {

                            CommonConst.IsInstalledVSTOok = CommonMethod.CheckInstalledVSTOOK();
                            if (!CommonConst.IsInstalledVSTOok)
                            {
                                this.StartingDownloadingVSTO(ConfigurationManager.AppSettings["VstoUrl"]);
                            }
                            else
                            {
                                SetVSTOIsOk();
                            }
                        }
                        else
                        {
                            SetVSTOIsOk();
                        }

                    }

                    // Completion requires all three step flags. There is no `continue` before it,
                    // so it is evaluated in the same pass as the VSTO step.
                    if (CommonConst.IsDownloadMainProgramFile && CommonConst.IsNetFrameWorkOk&&CommonConst.IsVSTOOk)
                    {
                        CommonConst.IsRunningOK = true;
                        // Assumes this control sits two levels below a MainForm. The `as` cast
                        // gives null for any other parent chain.
                        MainForm form = this.Parent.Parent as MainForm;
                        form.SetRunningIsOk();
                    }


                }
                Thread.Sleep(1000);
            }

        }
        #endregion

        /// <summary>
        /// Marshals itself onto the UI thread with a synchronous Invoke. There it sets the check
        /// mark, marks the framework ready and clears IsDownloading so the poller can go on.
        /// </summary>
        private void SetNetFrameworkIsOk()
        {
            if (this.InvokeRequired)
            {
                NoMethodCallBack callBack = new NoMethodCallBack(SetNetFrameworkIsOk);
                this.Invoke(callBack);
            }
            else
            {
                this.labelMainProgrmPlat.Text = "【 √ 】";
                CommonConst.IsNetFrameWorkOk = true;
                CommonConst.IsDownloading = false;
            }
            
           
        }

        /// <summary>
        /// Same pattern as SetNetFrameworkIsOk, for the Word/VSTO row.
        /// </summary>
        private void SetVSTOIsOk()
        {
            if (this.InvokeRequired)
            {
                NoMethodCallBack callBack = new NoMethodCallBack(SetVSTOIsOk);
                this.Invoke(callBack);
            }
            else
            {
                this.labelWordPlat.Text = "【 √ 】";
                CommonConst.IsVSTOOk = true;
                CommonConst.IsDownloading = false;
            }

        }


        #region 下载安装主程序相关
        /// <summary>
        /// One Download instance per step, owned by this control and disposed when its download
        /// finishes or by CloseThread.
        /// </summary>
        private Download downmain = new Download();
        private void StartingDownloadingMainProgram(string url)
        {
            // Set first, so the poller does not start a second download while this one runs.
            CommonConst.IsDownloading = true;
            // The temp file name carries a ten-digit year-month-day-hour stamp. An archive left by
            // an earlier run is reused only if it was made in the same clock hour.
            // CommonConst.MainProgramFile records the path for code that reads the archive later.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "downloadmain"+DateTime.Now.ToString("yyyyMMddHH")+".zip");
            CommonConst.MainProgramFile = file;
            if (File.Exists(file))
            {
                this.downmain.Stop();
                this.downmain.Dispose();
                CommonConst.IsDownloadMainProgramFile = true;
                CommonConst.IsDownloading = false;
                // Passing 100 makes ChangeProcess show the check mark even though no download took
                // place.
                this.ChangeProcess(0, 100);
            }
            else
            {
                ResourceLocation resourceLocation = new ResourceLocation();
                DTaskData data = new DTaskData();
                resourceLocation.URL = url;
                resourceLocation.Authenticate = false;
                data.Num = 1;
                data.Location = resourceLocation;
                data.FileName = file;
                data.Name = resourceLocation.URL;
                downmain.AddDownloadTask(data);
                // Handlers are attached after AddDownloadTask and before Start, so the
                // initialization, error, progress and completion events of this run reach this
                // control.
                downmain.Completed += new EventHandler<DTaskEventArgs>(this.DownMain_Completed);
                downmain.TaskMag.TaskInitialized += new EventHandler<TaskInitializedEventArgs>(this.TaskMagMain_TaskInitialized);
                downmain.TaskMag.TaskError += new EventHandler<TaskErrorEventArgs>(this.TaskMag_TaskError);
                downmain.SpeedChange += new Download.SpeedEventHandler(this.DownMain_SpeedChange);
                downmain.Start();
            }
         
        }
        private void TaskMagMain_TaskInitialized(object sender, TaskInitializedEventArgs e)
        {
            // Converts the remote size from bytes to megabytes with two decimals, e.g. 52428800
            // bytes gives "50.00MB".
            this.MainInitShow((e.RemoteFile.FileSize / 1024f / 1024f).ToString("F2") + "MB");
        }

        /// <summary>
        /// Appends the size to the tip label on the UI thread. The check for an ASCII "(" makes
        /// sure the size is appended only once, even if TaskInitialized fires again.
        /// </summary>
        private void MainInitShow(string text)
        {
            if (this.InvokeRequired)
            {
                InitShowCallBack callBack = new InitShowCallBack(MainInitShow);
                this.Invoke(callBack, text);
            }
            else
            {
                if (!this.labelMainProgramTip.Text.Contains("("))
                {
                    this.labelMainProgramTip.Text = this.labelMainProgramTip.Text + "(" + text + ")";
                }
            }
           
        }
        /// <summary>
        /// Completion handler, raised by the downloader. It marks the archive as present, frees the
        /// poller and shows the check mark.
        /// </summary>
        private void DownMain_Completed(object sender, DTaskEventArgs e)
        {
            this.downmain.Stop();
            this.downmain.Dispose();
            CommonConst.IsDownloadMainProgramFile = true;
            CommonConst.IsDownloading = false;
            this.ChangeProcess(0, 100);
        }

        /// <summary>
        /// Progress is the share of bytes received, truncated to a whole percent, e.g. 3,000,000 of
        /// 12,000,000 bytes gives 25. Speed is truncated to an int. Only the first task is read,
        /// since exactly one is ever added.
        /// </summary>
        private void DownMain_SpeedChange(object sender, SpeedEventArgs e)
        {
            int speed = (int)e.Speed;
            DTask task = downmain.TaskMag.TaskList[0];
            int value = (int)((float)task.DownloadSize / task.Size * 100f);
            this.ChangeProcess(speed, value);
        }

        /// <summary>
        /// Ignores calls once the control is disposed, so late progress events after close do not
        /// touch the labels. A value of 0 or less leaves the label as it is, 1–99 shows percent and
        /// speed, and 100 or more shows the check mark.
        /// </summary>
        public void ChangeProcess(int speed, int processvalue)
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    ProcessCallBack callBack = new ProcessCallBack(ChangeProcess);
                    // Invoke blocks the downloader's thread until the UI thread has re-run this
                    // method with the same arguments.
                    this.Invoke(callBack, speed, processvalue);
                }
                else
                {
                    if (processvalue > 0)
                    {
                        if (processvalue < 100)
                        {
                            this.labelMainProgram.Text = string.Format("【 完成:{0}%,速度:{1}kb 】", processvalue, speed);
                        }
                        else
                        {
                            this.labelMainProgram.Text = "【 √ 】";
                        }
                    }
                }

            }
           
        }
        #endregion

        #region 下载安装.Net Frame  

        private Download downframe = new Download();
        private void StartingDownloadNetFramework(string url)
        {
            if(!CommonConst.IsNetFrameWorkOk){
                CommonConst.IsDownloading = true;
                // The local file name is the part of the URL after the last '/', e.g.
                // ".../pkg.exe" becomes pkg.exe in the temp folder. Any query string stays part of
                // that name.
                string[] strs = url.Split('/');
                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), strs[strs.Length - 1]);

                if (!File.Exists(file))
                {
                    // FrameworkFile is recorded only when a fresh download starts. When the file
                    // already exists, this value is left as it was.
                    CommonConst.FrameworkFile = file;
                    ResourceLocation resourceLocation = new ResourceLocation();
                    DTaskData data = new DTaskData();
                    resourceLocation.URL = url;
                    resourceLocation.Authenticate = false;
                    data.Num = 1;
                    data.Location = resourceLocation;
                    data.FileName = file;
                    data.Name = resourceLocation.URL;
                    downframe.AddDownloadTask(data);
                    downframe.Completed += new EventHandler<DTaskEventArgs>(this.DownFrame_Completed);
                    downframe.TaskMag.TaskInitialized += new EventHandler<TaskInitializedEventArgs>(this.DownFrame_TaskInitialized);
                    downframe.TaskMag.TaskError += new EventHandler<TaskErrorEventArgs>(this.TaskMag_TaskError);
                    downframe.SpeedChange += new Download.SpeedEventHandler(this.DownFrame_SpeedChange);
                    downframe.Start();
                }
                else
                {
                    // This branch is only reachable once the main program step is done, so setting
                    // IsDownloadMainProgramFile again changes nothing. SetNetFrameworkIsOk then
                    // marks the step done without downloading.
                    CommonConst.IsDownloadMainProgramFile = true;
                    CommonConst.IsDownloading = false;
                    this.SetNetFrameworkIsOk();
                }
            }
        }

        private void DownFrame_TaskInitialized(object sender, TaskInitializedEventArgs e)
        {
            this.FrameInitShow((e.RemoteFile.FileSize / 1024f / 1024f).ToString("F2") + "MB");
        }

        /// <summary>
        /// Same append-once logic as MainInitShow. The label's existing opening bracket is
        /// full-width, not ASCII, so it does not block the first append.
        /// </summary>
        private void FrameInitShow(string text)
        {
            if (this.InvokeRequired)
            {
                InitShowCallBack callBack = new InitShowCallBack(FrameInitShow);
                this.Invoke(callBack, text);
            }
            else
            {
                if (!this.labelMainProgrmPlatTip.Text.Contains("("))
                {
                    this.labelMainProgrmPlatTip.Text = this.labelMainProgrmPlatTip.Text + "(" + text + ")";
                }
            }

        }
        /// <summary>
        /// Unlike the main program handler, this one disposes without calling Stop first.
        /// </summary>
        private void DownFrame_Completed(object sender, DTaskEventArgs e)
        {
            downframe.Dispose();
            CommonConst.IsNetFrameWorkOk = true;
            CommonConst.IsDownloading = false;
            this.ChangeFrameProcess(0, 100);
        }

        /// <summary>
        /// Error handler shared by all three downloaders. It only reports the error message and
        /// changes no flags. ServiceNotification lets the message box be shown from a non-UI thread
        /// without an owner window.
        /// </summary>
        private void TaskMag_TaskError(object sender, TaskErrorEventArgs e)
        {
            MessageBox.Show("下载文件失败，原因：“" + e.Error.Message + "”", "安装提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

        }

        /// <summary>
        /// Same percent calculation as DownMain_SpeedChange, applied to the framework task.
        /// </summary>
        private void DownFrame_SpeedChange(object sender, SpeedEventArgs e)
        {
            int speed = (int)e.Speed;
            DTask task = downframe.TaskMag.TaskList[0];
            int value = (int)((float)task.DownloadSize / task.Size * 100f);
            this.ChangeFrameProcess(speed, value);
        }

        /// <summary>
        /// Same display rules as ChangeProcess, applied to the framework row.
        /// </summary>
        public void ChangeFrameProcess(int speed, int processvalue)
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    ProcessCallBack callBack = new ProcessCallBack(ChangeFrameProcess);
                    this.Invoke(callBack, speed, processvalue);
                }
                else
                {
                    if (processvalue > 0)
                    {
                        if (processvalue < 100)
                        {
                            this.labelMainProgrmPlat.Text = string.Format("【 完成:{0}%,速度:{1}kb 】", processvalue, speed);
                        }
                        else
                        {
                            this.labelMainProgrmPlat.Text = "【 √ 】";
                        }
                    }
                }

            }

        }
        #endregion

        #region 下载Office VSTO运行库
        private Download downvsto = new Download();

        /// <summary>
        /// Runs only while VSTO is not reported as installed. Unlike the framework step, VstoFile
        /// is recorded before the existence check, so it holds the path whether or not a download
        /// follows.
        /// </summary>
        private void StartingDownloadingVSTO(string url)
        {
            if (!CommonConst.IsInstalledVSTOok)
            {
                CommonConst.IsDownloading = true;
                string[] strs = url.Split('/');
                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), strs[strs.Length - 1]);
                CommonConst.VstoFile = file;

                if (!File.Exists(file))
                {
                    ResourceLocation resourceLocation = new ResourceLocation();
                    DTaskData data = new DTaskData();
                    resourceLocation.URL = url;
                    resourceLocation.Authenticate = false;
                    data.Num = 1;
                    data.Location = resourceLocation;
                    data.FileName = file;
                    data.Name = resourceLocation.URL;
                    downvsto.AddDownloadTask(data);
                    downvsto.Completed += new EventHandler<DTaskEventArgs>(this.DownVsto_Completed);
                    downvsto.TaskMag.TaskInitialized += new EventHandler<TaskInitializedEventArgs>(this.DownVsto_TaskInitialized);
                    downvsto.TaskMag.TaskError += new EventHandler<TaskErrorEventArgs>(this.TaskMag_TaskError);
                    downvsto.SpeedChange += new Download.SpeedEventHandler(this.DownVsto_SpeedChange);
                    downvsto.Start();
                }
                else
                {
                    
                    // An existing package counts as installed: every VSTO flag is set and the row
                    // is ticked without a download.
                    CommonConst.IsDownloading = false;
                    CommonConst.IsVSTOOk = true;
                    CommonConst.IsInstalledVSTOok = true;
                    this.SetVSTOIsOk();
                }
            }
  
        }

        /// <summary>
        /// Reports the remote VSTO package size in megabytes with two decimals, as the other steps
        /// do.
        /// </summary>
        private void DownVsto_TaskInitialized(object sender, TaskInitializedEventArgs e)
        {
            this.VstoInitShow((e.RemoteFile.FileSize / 1024f / 1024f).ToString("F2") + "MB");
        }
        /// <summary>
        /// Appends the size once to the Word tip label, which contains no ASCII "(" at the start.
        /// </summary>
        private void VstoInitShow(string text)
        {
            if (this.InvokeRequired)
            {
                InitShowCallBack callBack = new InitShowCallBack(VstoInitShow);
                this.Invoke(callBack, text);
            }
            else
            {
                if (!this.labelWordPlatTip.Text.Contains("("))
                {
                    this.labelWordPlatTip.Text = this.labelWordPlatTip.Text + "(" + text + ")";
                }
            }

        }



        /// <summary>
        /// Frees the poller and shows the check mark. IsVSTOOk is set here directly rather than
        /// through SetVSTOIsOk.
        /// </summary>
        private void DownVsto_Completed(object sender, DTaskEventArgs e)
        {
            downvsto.Dispose();
            CommonConst.IsVSTOOk = true;
            CommonConst.IsDownloading = false;
            this.VstoChangeProcess(0, 100);
        }



        /// <summary>
        /// Same percent calculation, applied to the VSTO task.
        /// </summary>
        private void DownVsto_SpeedChange(object sender, SpeedEventArgs e)
        {
            int speed = (int)e.Speed;
            DTask task = downvsto.TaskMag.TaskList[0];
            int value = (int)((float)task.DownloadSize / task.Size * 100f);
            this.VstoChangeProcess(speed, value);
        }

        /// <summary>
        /// Same display rules as ChangeProcess, applied to the Word/VSTO row.
        /// </summary>
        public void VstoChangeProcess(int speed, int processvalue)
        {
            if (!this.IsDisposed)
            {
                if (this.InvokeRequired)
                {
                    ProcessCallBack callBack = new ProcessCallBack(VstoChangeProcess);
                    this.Invoke(callBack, speed, processvalue);
                }
                else
                {
                    if (processvalue > 0)
                    {
                        if (processvalue < 100)
                        {
                            this.labelWordPlat.Text = string.Format("【 完成:{0}%,速度:{1}kb 】", processvalue, speed);
                        }
                        else
                        {
                            this.labelWordPlat.Text = "【 √ 】";
                        }
                    }
                }

            }

        }
        #endregion

        /// <summary>
        /// The poller starts here rather than in the constructor. By now the control is parented,
        /// and the completion step in StartWork needs Parent.Parent. Load normally fires only once,
        /// which matters because a Thread cannot be started twice.
        /// </summary>
        private void DownLoadGraphic_Load(object sender, EventArgs e)
        {
            checkthread.Start();

        }

        #region 委托相关
        /// <summary>
        /// Delegate types whose signatures match the marshalled methods, as Control.Invoke needs a
        /// delegate to call back on the UI thread.
        /// </summary>
        private delegate void ProcessCallBack(int speed, int processvalue);
        private delegate void InitShowCallBack(string text);
        private delegate void NoMethodCallBack();
        #endregion
    }
}
