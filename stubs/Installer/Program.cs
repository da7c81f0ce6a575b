// Stand-in for the prerequisite installers that the download hosts serve (dotNetFx40_Full_x86_x64.exe and
// vstor_redist.exe): it installs nothing, it only records in the registry what CommonMethod checks for the
// installer whose file name it runs under.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Installer
{
    static class Program
    {
        static int Main()
        {
            string name = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            if (name.StartsWith("dotNetFx40", StringComparison.OrdinalIgnoreCase))
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                {
                    key.SetValue("Install", 1, RegistryValueKind.DWord);
                }
            }
            else if (name.StartsWith("vstor", StringComparison.OrdinalIgnoreCase))
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\VSTO Runtime Setup\v4R"))
                {
                    key.SetValue("Version", "10.0.60910");
                }
            }
            else
            {
                Console.Error.WriteLine("unknown installer: " + name);
                return 1;
            }
            return 0;
        }
    }
}
