using System.IO;
using Microsoft.Win32;
using Setup;

namespace Inst.Tests
{
    /// <summary>
    /// What the installer reads and leaves on this machine: its registry keys (Mono's, under /etc/mono/registry),
    /// its files in the temp folder and CommonConst's flags. Clear() removes what a test or the installer wrote.
    /// </summary>
    internal static class Machine
    {
        public const string WordKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Winword.exe";
        public const string NetFrameworkKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        public const string VstoKey = @"SOFTWARE\Microsoft\VSTO Runtime Setup\v4R";
        public const string ProductKey = CommonMethod.UninstallKey + @"\啄木鸟人工智能校对软件";

        public static void SetValue(string key, string name, object value)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
                k.SetValue(name, value);
        }

        public static void Clear()
        {
            foreach (string key in new[] { WordKey, NetFrameworkKey, VstoKey, ProductKey })
            {
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
                // the parents that writing the key made, once empty
                for (int i = key.LastIndexOf('\\'); i > 0; i = key.LastIndexOf('\\', i - 1))
                {
                    string k = key.Substring(0, i);
                    using (RegistryKey parent = Registry.LocalMachine.OpenSubKey(k))
                        if (parent == null || parent.SubKeyCount > 0 || parent.ValueCount > 0)
                            break;
                    Registry.LocalMachine.DeleteSubKey(k);
                }
            }
            foreach (string pattern in new[] { "downloadmain*.zip*", "dotNetFx40_Full_x86_x64.exe*", "vstor_redist.exe*" })
                foreach (string file in Directory.GetFiles(Path.GetTempPath(), pattern))
                    File.Delete(file);
            CommonConst.IsRunningOK = false;
            CommonConst.IsDownloading = false;
            CommonConst.IsDownloadMainProgramFile = false;
            CommonConst.IsNetFrameWorkOk = false;
            CommonConst.IsVSTOOk = false;
            CommonConst.IsInstalledVSTOok = false;
            CommonConst.MainProgramFile = null;
            CommonConst.FrameworkFile = null;
            CommonConst.VstoFile = null;
        }
    }
}
