/*
 * Checks CommonMethod's registry probes for installed programs, .NET Framework 4.0 and 4.5+, Word
 * and the VSTO runtime. Each test writes values through Machine and asserts the probe's result
 * both before and after the write. The first assertion in each test expects a negative result, so
 * any value left behind by another test makes it fail.
 */
using System;
using System.Linq;
using Setup;
using Xunit;

namespace Inst.Tests
{
    /// <summary>
    /// CommonMethod's checks against keys that each test writes and then removes.
    /// </summary>
    public class RegistryCheckTests : IDisposable
    {
        /// <summary>
        /// Clearing here as well as in Dispose gives every test an empty starting state, even when
        /// an earlier run stopped before its cleanup.
        /// </summary>
        public RegistryCheckTests()
        {
            Machine.Clear();
        }

        public void Dispose()
        {
            Machine.Clear();
        }

        [Fact]
        public void InstalledPrograms_ListTheProductWithItsFolder()
        {
            Assert.DoesNotContain(CommonMethod.GetProgramAndPath(), p => p.ContainsKey("啄木鸟人工智能校对软件"));
            Machine.SetValue(Machine.ProductKey, "DisplayName", "啄木鸟人工智能校对软件");
            Machine.SetValue(Machine.ProductKey, "InstallLocation", "/opt/ChineseChecker");
            // Each entry maps a display name to an install location, and Count == 1 checks that
            // this product's entry holds nothing else.
            Assert.Contains(CommonMethod.GetProgramAndPath(), p => p.Count == 1 && p["啄木鸟人工智能校对软件"] == "/opt/ChineseChecker");
        }

        [Fact]
        public void NetFramework45Plus_NeedsARelease45OrLater()
        {
            Assert.False(CommonMethod.Get45PlusFromRegistry());
            // A lower Release value must still give false, so with 378388 failing and 461808
            // passing, the probe's cut-off lies between them.
            Machine.SetValue(Machine.NetFrameworkKey, "Release", 378388);
            Assert.False(CommonMethod.Get45PlusFromRegistry());
            Machine.SetValue(Machine.NetFrameworkKey, "Release", 461808);
            Assert.True(CommonMethod.Get45PlusFromRegistry());
        }

        [Fact]
        public void NetFramework40_IsReadFromItsInstallValue()
        {
            Assert.False(CommonMethod.GetVersionFromRegistry());
            Machine.SetValue(Machine.NetFrameworkKey, "Install", 1);
            Assert.True(CommonMethod.GetVersionFromRegistry());
        }

        [Fact]
        public void Word_IsFoundByItsAppPath()
        {
            Assert.False(CommonMethod.GetWordVersion());
            // The empty value name writes the key's default value, which here holds the path to
            // the Word executable.
            Machine.SetValue(Machine.WordKey, "", @"C:\Program Files\Microsoft Office\root\Office16\WINWORD.EXE");
            Assert.True(CommonMethod.GetWordVersion());
        }

        [Fact]
        public void VstoRuntime_IsFoundByItsVersion()
        {
            Assert.False(CommonMethod.CheckInstalledVSTOOK());
            // The test only checks that a Version value turns the probe from false to true. It
            // never tries other version strings.
            Machine.SetValue(Machine.VstoKey, "Version", "10.0.60910");
            Assert.True(CommonMethod.CheckInstalledVSTOOK());
        }
    }
}
