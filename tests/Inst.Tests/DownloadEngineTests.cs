/*
 * Tests the download engine end to end over HTTP into a new temp folder for each test, which
 * Dispose deletes. Serve publishes bytes and builds the matching DTaskData, and DownloadToEnd runs
 * one Download until Completed fires. The cases cover splitting into ranged parts, CRC-32 checks,
 * unknown length, recovery after a refused or cut response, holding, stopping and resuming from
 * the progress file, and saving and loading the task list.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Setup;
using Xunit;

namespace Inst.Tests
{
    /// <summary>
    /// The download engine (DTaskMag → DTask → DTaskConfig) run by Download against TestServer.
    /// </summary>
    public class DownloadEngineTests : IDisposable
    {
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "inst-engine-" + Guid.NewGuid().ToString("N"));
        private readonly TestServer m_Server = new TestServer();

        public DownloadEngineTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            m_Server.Dispose();
            Directory.Delete(m_Dir, true);
        }

        /// <summary>
        /// Polls every 20 ms and throws TimeoutException after timeoutMs (30 s by default), so a
        /// hang fails the test instead of blocking it.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, int timeoutMs = 30000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException();
                Thread.Sleep(20);
            }
        }

        private DTaskData Serve(string name, byte[] content, int num)
        {
            // Calling again with the same name replaces the content served for it.
            m_Server.Files[name] = content;
            DTaskData data = new DTaskData();
            data.Num = num;
            data.Location = new ResourceLocation();
            data.Location.URL = TestServer.Root + name;
            // The target lives in the test's own folder, so Dispose removes it together with any
            // progress file.
            data.FileName = Path.Combine(m_Dir, name);
            data.Name = name;
            return data;
        }

        private DTask DownloadToEnd(DTaskData data, Download download)
        {
            bool completed = false;
            // The handler runs on the Download's worker thread, and WaitFor polls the flag from
            // the test thread.
            download.Completed += delegate { completed = true; };
            download.AddDownloadTask(data);
            download.Start();
            WaitFor(() => completed);
            // Ends the worker loop so it does not outlive the test.
            download.Dispose();
            // Each Download here holds one task, so index 0 is that task.
            return download.TaskMag.TaskList[0];
        }

        [Fact]
        public void OneFileInSeveralParts_IsByteIdentical()
        {
            byte[] content = TestServer.RandomBytes(300007);
            int minSize = DTaskMag.MinSize;
            // Lowered so that the 300007-byte file can be split. It is restored in finally because
            // MinSize is static and shared with the other tests.
            DTaskMag.MinSize = 50000;
            try
            {
                DTask task = DownloadToEnd(Serve("parts.bin", content, 4), new Download());
                Assert.Equal(4, task.Num);
                Assert.Equal(content, File.ReadAllBytes(task.FileName));
                // Once the task completes, its progress file must be gone.
                Assert.False(File.Exists(task.ConfigFileName));
                // Four parts but only three requests starting with "parts.bin bytes=", so one part
                // is expected to come without a range header.
                Assert.Equal(3, m_Server.Requests.Count(r => r.StartsWith("parts.bin bytes=")));
            }
            finally
            {
                DTaskMag.MinSize = minSize;
            }
        }

        [Fact]
        public void CheckCRC32_PassesTheRightCrc_FailsAWrongOne()
        {
            DTaskData data = Serve("check.txt", Encoding.ASCII.GetBytes("123456789"), 1);
            // The expected CRC-32 of the ASCII digits 1 to 9. The next value differs only in its
            // lowest bit and must fail.
            data.CRC32 = 0xCBF43926;
            DTask task = DownloadToEnd(data, new Download());
            Assert.True(task.CheckCRC32());
            // Changed after the download, so the test expects CheckCRC32 to read data.CRC32 at
            // check time.
            data.CRC32 = 0xCBF43927;
            Assert.False(task.CheckCRC32());
        }

        [Fact]
        public void UnknownLength_DownloadsAsOnePart()
        {
            byte[] content = TestServer.RandomBytes(150000);
            // With NoLength set, the test expects a single part rather than the three requested.
            m_Server.NoLength = true;
            DTask task = DownloadToEnd(Serve("chunked.bin", content, 3), new Download());
            Assert.Equal(1, task.Num);
            Assert.Equal(content, File.ReadAllBytes(task.FileName));
        }

        /// <summary>
        /// The cases are: the first request is refused; the body is cut after 40960 of 200000
        /// bytes; and the body is cut after 40960 of 40961 bytes, which leaves a single byte to
        /// fetch.
        /// </summary>
        [Theory]
        [InlineData(true, 200000)]
        [InlineData(false, 200000)]
        [InlineData(false, 40961)]
        public void PartStoppedByAnError_IsRestarted_AndFinishes(bool refuseFirst, int length)
        {
            byte[] content = TestServer.RandomBytes(length);
            if (refuseFirst)
                m_Server.FailFirst = 1;
            else
                m_Server.DropFirstAfter = 40960;
            Download download = new Download();
            int errors = 0;
            download.TaskMag.TaskError += delegate { errors++; };
            DTask task = DownloadToEnd(Serve("error.bin", content, 1), download);
            // Exactly one TaskError is expected, and the restart must still produce the exact
            // content.
            Assert.Equal(1, errors);
            Assert.Equal(content, File.ReadAllBytes(task.FileName));
            if (!refuseFirst)
                Assert.Contains(m_Server.Requests, r => r.StartsWith("error.bin bytes=") && !r.StartsWith("error.bin bytes=0-"));
        }

        [Fact]
        public void HeldDownload_PausesAndGoesOn_StoppedOne_ResumesFromItsProgressFile()
        {
            byte[] content = TestServer.RandomBytes(400000);
            // Slows the server so the task is still running when it is held and then stopped.
            m_Server.DelayPerChunk = 20;
            DTaskData data = Serve("resume.bin", content, 1);
            Download download = new Download();
            download.AddDownloadTask(data);
            download.Start();
            DTask task = download.TaskMag.TaskList[0];
            WaitFor(() => task.DownloadSize > 50000);

            // Holding pauses the transfer without stopping it. After 300 ms to settle, the size
            // must not change over the next 500 ms.
            download.TaskMag.Holding = true;
            Thread.Sleep(300);
            long held = task.DownloadSize;
            Thread.Sleep(500);
            Assert.Equal(held, task.DownloadSize);
            download.TaskMag.Holding = false;
            WaitFor(() => task.DownloadSize > held);
            // After Stop, waits 500 ms so the worker's last pass can save the progress before
            // Dispose.
            download.Stop();
            Thread.Sleep(500);
            download.Dispose();
            // The saved progress must lie past the held point, which shows that bytes arriving
            // after the resume were recorded.
            long saved = download.TaskMag.LoadTaskData(data.ConfigFileName).DownloadSize;
            Assert.True(saved > held);

            m_Server.DelayPerChunk = 0;
            Download again = new Download();
            again.AddDownloadTask(again.TaskMag.LoadTaskData(data.ConfigFileName));
            DTask resumed = again.TaskMag.TaskList[0];
            // A Download built from the progress file starts at the saved size.
            Assert.Equal(saved, resumed.DownloadSize);
            again.Start();
            WaitFor(() => resumed.TaskState == DTaskState.Completed);
            again.Dispose();
            Assert.Equal(content, File.ReadAllBytes(data.FileName));
            // The resumed request must ask for exactly saved through the last byte. For example,
            // saved 120000 of 400000 gives bytes=120000-399999.
            Assert.Contains(m_Server.Requests, r => r == "resume.bin bytes=" + saved + "-" + (content.Length - 1));
        }

        [Fact]
        public void TaskList_IsSavedAndLoaded()
        {
            DTaskMag mag = new DTaskMag();
            mag.Add(Serve("a.bin", new byte[1], 1));
            mag.Add(Serve("b.bin", new byte[1], 2));
            string listFile = Path.Combine(m_Dir, "tasks.xml");
            mag.SaveTaskList(listFile);

            DTaskMag loaded = new DTaskMag();
            loaded.LoadTaskList(listFile);
            // URLs, file names and Num must all survive saving and loading, in order.
            Assert.Equal(new[] { TestServer.Root + "a.bin", TestServer.Root + "b.bin" }, loaded.TaskList.Select(t => t.URL));
            Assert.Equal(mag.TaskList.Select(t => t.FileName), loaded.TaskList.Select(t => t.FileName));
            Assert.Equal(2, loaded.TaskList[1].Num);

            DTaskMag other = new DTaskMag();
            other.Add(Serve("c.bin", new byte[1], 1));
            string otherFile = Path.Combine(m_Dir, "other.xml");
            other.SaveTaskList(otherFile);
            // Loading a second list into the same manager must replace its tasks, not append to
            // them.
            loaded.LoadTaskList(otherFile);
            Assert.Equal(new[] { TestServer.Root + "c.bin" }, loaded.TaskList.Select(t => t.URL));
        }
    }
}
