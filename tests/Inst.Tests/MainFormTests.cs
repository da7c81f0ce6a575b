/*
 * Opens the real wizard against a local server, with registry state set for each test through
 * Machine and cleared both before and after. Pump waits while processing window messages, because
 * the form's Invoke calls from worker threads complete only when this thread pumps messages. The
 * cases cover the download step with and without missing pieces, a full install followed by the
 * refusal of a second start, a broken package, and closing the form during downloads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Setup;
using Xunit;

namespace Inst.Tests
{
    /// <summary>
    /// The wizard as Program.Main opens it, against the files of stubs/site served on the address of App.config.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        private readonly TestServer m_Server = TestServer.FromSite();
        private readonly string m_SetupDir = Path.Combine(Path.GetTempPath(), "inst-setup-" + Guid.NewGuid().ToString("N"));

        public MainFormTests()
        {
            Machine.Clear();
        }

        public void Dispose()
        {
            m_Server.Dispose();
            Machine.Clear();
            if (Directory.Exists(m_SetupDir))
                Directory.Delete(m_SetupDir, true);
        }

        private static void Pump(Func<bool> condition, int timeoutMs = 60000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException();
                // Without DoEvents, worker threads blocked in Invoke would wait forever, and the
                // condition could never become true.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static Control Find(Control form, string name)
        {
            // Searches nested controls as well. An unknown name leaves an empty array, so [0]
            // throws and fails the test.
            return form.Controls.Find(name, true)[0];
        }

        private static void AssertSameFile(byte[] expected, string file)
        {
            Assert.Equal(expected, File.ReadAllBytes(file));
        }

        /// <summary>Opens the wizard as Program.Main does and closes it as the user does, which ends its work.</summary>
        private static void WithForm(Action<MainForm> body)
        {
            MainForm form = new MainForm();
            form.Show();
            try
            {
                body(form);
            }
            finally
            {
                // Closing in finally ends the download work even when an assertion failed. A form
                // the body already closed is left alone.
                if (!form.IsDisposed)
                    form.Close();
            }
        }

        /// <summary>Until the user can go on, and the three rows show "√".</summary>
        private static void PumpUntilDownloaded(MainForm form)
        {
            // Waits for both the enabled button and all three labels, because each one is updated
            // separately.
            Pump(() => Find(form, "buttonNext").Enabled
                && new[] { "labelMainProgram", "labelMainProgrmPlat", "labelWordPlat" }.All(l => Find(form, l).Text == "【 √ 】"));
        }

        /// <summary>Goes on to the install step and starts it with m_SetupDir.</summary>
        private void StartInstall(MainForm form)
        {
            Button next = (Button)Find(form, "buttonNext");
            next.PerformClick();
            // The path is set between the two clicks, after the first click has created the
            // install step's controls.
            Find(form, "textBoxSetupPath").Text = m_SetupDir + @"\ChineseChecker";
            next.PerformClick();
        }

        [Fact]
        public void FirstStep_DownloadsWhatIsMissing_ThenLetsTheUserGoOn()
        {
            // Marks Word as installed and slows the server so that intermediate progress labels
            // can appear.
            Machine.SetValue(Machine.WordKey, "", "WINWORD.EXE");
            m_Server.DelayPerChunk = 8;
            WithForm(form =>
            {
                List<string> progress = new List<string>();
                Find(form, "labelMainProgram").TextChanged += (s, e) => progress.Add(((Control)s).Text);
                PumpUntilDownloaded(form);

                Assert.EndsWith("(1.00MB)", Find(form, "labelMainProgramTip").Text);
                // At least one intermediate label must show a whole percentage and a speed in
                // exactly this format.
                Assert.Contains(progress, p => Regex.IsMatch(p, @"^【 完成:\d+%,速度:\d+kb 】$"));
                // Each downloaded file must match the served bytes, located through the paths
                // stored in CommonConst.
                AssertSameFile(m_Server.Files["downloadsetup.zip"], CommonConst.MainProgramFile);
                AssertSameFile(m_Server.Files["dotNetFx40_Full_x86_x64.exe"], CommonConst.FrameworkFile);
                AssertSameFile(m_Server.Files["vstor_redist.exe"], CommonConst.VstoFile);
            });
        }

        [Fact]
        public void FirstStep_DownloadsNothing_WhenAllIsThere()
        {
            // Sets the framework Release value and puts a package named with the current date and
            // hour in the temp folder. Then no request may reach the server.
            Machine.SetValue(Machine.NetFrameworkKey, "Release", 461808);
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "downloadmain" + DateTime.Now.ToString("yyyyMMddHH") + ".zip"), m_Server.Files["downloadsetup.zip"]);
            WithForm(form =>
            {
                PumpUntilDownloaded(form);
                Assert.Empty(m_Server.Requests);
            });
        }

        [Fact]
        public void Install_UnpacksRunsTheInstallersAndRecordsTheProduct_SoASecondStartRefuses()
        {
            Machine.SetValue(Machine.WordKey, "", "WINWORD.EXE");
            WithForm(form =>
            {
                PumpUntilDownloaded(form);
                StartInstall(form);
                // A close during unpacking must be cancelled, so the form stays visible.
                form.Close();
                Assert.True(form.Visible);
                Pump(() => Find(form, "labelShowTitle").Text.StartsWith("安装完成"));

                // Climbs from the test output folder to the package files. Each file must appear
                // under the chosen folder with the same relative path.
                string package = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/site/package");
                foreach (string file in Directory.GetFiles(package, "*", SearchOption.AllDirectories))
                    AssertSameFile(File.ReadAllBytes(file), Path.Combine(m_SetupDir, "ChineseChecker", file.Substring(package.Length + 1)));
                // After the runtime installers have run, the registry must report .NET 4, VSTO and
                // the product entry.
                Assert.True(CommonMethod.GetVersionFromRegistry());
                Assert.True(CommonMethod.CheckInstalledVSTOOK());
                Assert.Contains(CommonMethod.GetProgramAndPath(), p => p.ContainsKey("啄木鸟人工智能校对软件"));
                form.Close();
                Assert.True(form.IsDisposed);
            });

            List<string> shown = new List<string>();
            // Main runs its own message loop. A timer on this thread therefore records and closes
            // every open form every 500 ms, which lets Main return.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 500 };
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    shown.Add(open.GetType().Name + ":" + open.Text);
                    open.Close();
                }
            };
            timer.Start();
            // Main is static and non-public, so it is called through reflection. With the product
            // already recorded, a window titled 提示 must appear and the wizard never.
            typeof(MainForm).Assembly.GetType("Setup.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            timer.Dispose();
            Assert.Contains("提示", shown.Select(s => s.Substring(s.IndexOf(':') + 1)));
            Assert.DoesNotContain(shown, s => s.StartsWith("MainForm"));
        }

        [Fact]
        public void Install_OfAPackageThatIsNoZip_ShowsTheFailure_AndLetsTheUserClose()
        {
            // Skips the download step by setting the shared state directly and then calling
            // SetRunningIsOk.
            CommonConst.IsRunningOK = true;
            CommonConst.MainProgramFile = Path.Combine(Path.GetTempPath(), "downloadmain-broken.zip");
            // Plain text at the package path, so unpacking must fail.
            File.WriteAllText(CommonConst.MainProgramFile, "no zip");
            WithForm(form =>
            {
                form.SetRunningIsOk();
                StartInstall(form);
                Control status = Find(form, "labelShowTitle");
                // The failure must appear in red with the failure prefix. The close that follows
                // must succeed, which shows the install flag was cleared.
                Pump(() => status.ForeColor == Color.Red);
                Assert.StartsWith("安装失败：", status.Text);
                form.Close();
                Assert.True(form.IsDisposed);
            });
        }

        [Fact]
        public void Closing_DuringTheDownloads_StopsThem()
        {
            m_Server.DelayPerChunk = 50;
            string zip = null;
            WithForm(form =>
            {
                Control label = Find(form, "labelMainProgram");
                // Waits until the main package shows progress, so that the close happens in the
                // middle of the download.
                Pump(() => label.Text.Contains("完成:"));
                zip = CommonConst.MainProgramFile;
                form.Close();
                Assert.True(form.IsDisposed);
            });

            m_Server.DelayPerChunk = 0;
            // After 1.5 s the finished zip must still not exist, and only the file with the
            // .ape.apecn suffix may remain.
            Thread.Sleep(1500);
            Assert.False(File.Exists(zip));
            Assert.True(File.Exists(zip + ".ape.apecn"));
        }
    }
}
