/*
 * Reads HKEY_LOCAL_MACHINE to learn what the installer needs: the installed-program list from both
 * Uninstall views, the .NET Framework 4 Install and Release values, the VSTO runtime Version and
 * Word's App Paths entry. Every check treats a missing key or value as "not there" instead of
 * throwing, either through GetValue or through a null test on OpenSubKey. MainForm writes its own
 * product entry under UninstallKey, which GetProgramAndPath then lists.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Setup
{
    /// <summary>
    /// 注册表检测
    /// </summary>
    public static class CommonMethod
    {
        /// <summary>
        /// 已安装程序的注册表位置（32位程序在64位系统上另在WOW6432Node下）
        /// </summary>
        public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Read as well as UninstallKey, so that entries recorded by 32-bit installers on 64-bit
        /// Windows are listed too.
        /// </summary>
        private const string Uninstall32Key = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string NetFramework4Key = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        private const string VSTORuntimeKey = @"SOFTWARE\Microsoft\VSTO Runtime Setup\v4R";
        private const string WordKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Winword.exe";

        /// <summary>
        /// 已安装的程序，每个为 DisplayName → InstallLocation
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramAndPath()
        {
            // Each entry is a one-pair dictionary. A name found in both views therefore appears
            // twice rather than being merged.
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            foreach (string keyName in new string[] { UninstallKey, Uninstall32Key })
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    if (key == null)
                        continue;
                    foreach (string name in key.GetSubKeyNames())
                    {
                        using (RegistryKey sub = key.OpenSubKey(name))
                        {
                            // A null subkey, a missing DisplayName, an empty one or a non-string
                            // one all skip the entry.
                            string displayName = sub == null ? null : sub.GetValue("DisplayName") as string;
                            if (!string.IsNullOrEmpty(displayName))
                            {
                                Dictionary<string, string> item = new Dictionary<string, string>();
                                // When InstallLocation is absent or not a string, the stored value
                                // is null.
                                item[displayName] = sub.GetValue("InstallLocation") as string;
                                list.Add(item);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 是否已安装.Net Framework 4.5及以上
        /// </summary>
        public static bool Get45PlusFromRegistry()
        {
            object release = GetValue(NetFramework4Key, "Release");
            // Release must be stored as a DWORD (a boxed int) and reach the threshold. A string
            // value or a missing key gives false. For example, 461808 passes.
            return release is int && (int)release >= 378389;
        }

        /// <summary>
        /// 是否已安装.Net Framework 4.0
        /// </summary>
        public static bool GetVersionFromRegistry()
        {
            object install = GetValue(NetFramework4Key, "Install");
            // Only an Install DWORD of exactly 1 counts.
            return install is int && (int)install == 1;
        }

        /// <summary>
        /// 是否已安装Word
        /// </summary>
        public static bool GetWordVersion()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(WordKey))
            {
                // Only checks that the key exists, not the path it holds.
                return key != null;
            }
        }

        /// <summary>
        /// 是否已安装VSTO运行库
        /// </summary>
        public static bool CheckInstalledVSTOOK()
        {
            // Any Version value, of any type, counts as installed.
            return GetValue(VSTORuntimeKey, "Version") != null;
        }

        private static object GetValue(string keyName, string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                // Returns null for a missing key or a missing value, so callers only need to
                // type-test the result.
                return key == null ? null : key.GetValue(valueName);
            }
        }
    }
}
