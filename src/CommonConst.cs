/*
 * Keeps the installer's shared progress flags and the paths of downloaded files as static state.
 * The download step sets these values, and the install step and MainForm read them. Each property
 * wraps a plain static field with no locking or change event. Other threads therefore see only
 * what was last assigned, and callers must poll to notice a change.
 */
namespace Setup
{
    /// <summary>
    /// 安装过程共用的状态与文件路径
    /// </summary>
    public static class CommonConst
    {
        #region 成员变量
        /// <summary>
        /// Starts false. The broken-package test sets it to true directly, together with
        /// MainProgramFile, to begin at the install step without downloading.
        /// </summary>
        private static bool s_IsRunningOK;
        private static bool s_IsDownloading;
        private static bool s_IsDownloadMainProgramFile;
        private static bool s_IsNetFrameWorkOk;
        private static bool s_IsVSTOOk;
        private static bool s_IsInstalledVSTOok;
        /// <summary>
        /// Full path of the package zip. It is null until set. The install step unpacks whatever
        /// file this names, and a file that is not a zip makes the install report failure.
        /// </summary>
        private static string s_MainProgramFile;
        /// <summary>
        /// Null or empty means nothing was downloaded, and MainForm.RunInstaller then skips it. The
        /// same holds for VstoFile.
        /// </summary>
        private static string s_FrameworkFile;
        private static string s_VstoFile;
        #endregion

        #region 属性
        /// <summary>
        /// 所有组件已下载完成
        /// </summary>
        public static bool IsRunningOK
        {
            get { return s_IsRunningOK; }
            set { s_IsRunningOK = value; }
        }

        /// <summary>
        /// 正在下载
        /// </summary>
        public static bool IsDownloading
        {
            get { return s_IsDownloading; }
            set { s_IsDownloading = value; }
        }

        /// <summary>
        /// 主程序已下载
        /// </summary>
        public static bool IsDownloadMainProgramFile
        {
            get { return s_IsDownloadMainProgramFile; }
            set { s_IsDownloadMainProgramFile = value; }
        }

        /// <summary>
        /// .Net Framework已安装或已下载
        /// </summary>
        public static bool IsNetFrameWorkOk
        {
            get { return s_IsNetFrameWorkOk; }
            set { s_IsNetFrameWorkOk = value; }
        }

        /// <summary>
        /// Word插件运行库已就绪
        /// </summary>
        public static bool IsVSTOOk
        {
            get { return s_IsVSTOOk; }
            set { s_IsVSTOOk = value; }
        }

        /// <summary>
        /// VSTO运行库已安装
        /// </summary>
        public static bool IsInstalledVSTOok
        {
            get { return s_IsInstalledVSTOok; }
            set { s_IsInstalledVSTOok = value; }
        }

        /// <summary>
        /// 主程序压缩包
        /// </summary>
        public static string MainProgramFile
        {
            get { return s_MainProgramFile; }
            set { s_MainProgramFile = value; }
        }

        /// <summary>
        /// 下载的.Net Framework安装程序
        /// </summary>
        public static string FrameworkFile
        {
            get { return s_FrameworkFile; }
            set { s_FrameworkFile = value; }
        }

        /// <summary>
        /// 下载的VSTO运行库安装程序
        /// </summary>
        public static string VstoFile
        {
            get { return s_VstoFile; }
            set { s_VstoFile = value; }
        }
        #endregion
    }
}
