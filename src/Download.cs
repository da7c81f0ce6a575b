/*
 * Drives one DTaskMag. Start starts every task and, only once, a background worker. Every 100 ms
 * the worker writes buffered data to disk and runs the queued task events on its own thread, and
 * about once a second it raises SpeedChange. Stop halts the tasks and ends the loop, while Dispose
 * only ends the loop. Either way, the worker runs the event queue one last time. Completed relays
 * DTaskMag.TaskCompleted, so its handlers run on the worker thread.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Setup
{
    /// <summary>
    /// 一个下载：管理一个任务管理器，并在启动后不断处理其事件队列、把缓冲写入磁盘、统计速度。
    /// </summary>
    public class Download : IDisposable
    {
        public delegate void SpeedEventHandler(object sender, SpeedEventArgs e);

        #region 成员变量
        private DTaskMag m_TaskMag;
        private Thread m_Thread;
        /// <summary>
        /// Volatile because Stop and Dispose clear it from other threads while Work polls it.
        /// </summary>
        private volatile bool m_Running;
        #endregion

        public Download()
        {
            m_TaskMag = new DTaskMag();
            m_TaskMag.TaskCompleted += new EventHandler<DTaskEventArgs>(TaskMag_TaskCompleted);
        }

        #region 属性与事件
        public DTaskMag TaskMag
        {
            get { return m_TaskMag; }
        }

        /// <summary>
        /// 任务下载完成
        /// </summary>
        public event EventHandler<DTaskEventArgs> Completed;

        /// <summary>
        /// 约每秒一次，速度单位为KB/s
        /// </summary>
        public event SpeedEventHandler SpeedChange;
        #endregion

        #region 方法
        public void AddDownloadTask(DTaskData data)
        {
            m_TaskMag.Add(data);
        }

        public void Start()
        {
            foreach (DTask task in m_TaskMag.TaskList.ToArray())
            {
                task.Start();
            }
            // This guard keeps a second Start from launching another worker, although the tasks
            // are still started again.
            if (!m_Running)
            {
                m_Running = true;
                m_Thread = new Thread(Work);
                // A background thread, so a running loop never keeps the process alive.
                m_Thread.IsBackground = true;
                m_Thread.Start();
            }
        }

        public void Stop()
        {
            m_Running = false;
            foreach (DTask task in m_TaskMag.TaskList.ToArray())
            {
                task.Stop();
            }
        }

        /// <summary>
        /// 结束工作线程；可在本下载的事件处理中调用
        /// </summary>
        public void Dispose()
        {
            m_Running = false;
        }

        private void Work()
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (m_Running)
            {
                m_TaskMag.WriteToFiles();
                m_TaskMag.EventProxy.DoEvents();
                // Checked again so that no speed event fires after Stop or Dispose cleared the
                // flag during this pass.
                if (m_Running && watch.ElapsedMilliseconds >= 1000)
                {
                    // CurCount holds the bytes received since the last reset. For example, 524288
                    // bytes over 1.024 s gives 512 / 1.024 = 500 KB/s, rounded to 2 places.
                    decimal speed = m_TaskMag.CurCount / 1024m / (decimal)watch.Elapsed.TotalSeconds;
                    // Reset together with the stopwatch, so that each report covers only its own
                    // interval.
                    m_TaskMag.CurCount = 0;
                    watch.Reset();
                    watch.Start();
                    if (SpeedChange != null)
                    {
                        SpeedChange(this, new SpeedEventArgs(decimal.Round(speed, 2)));
                    }
                }
                // This pause sets both how often data reaches the disk and how late a speed report
                // can be.
                Thread.Sleep(100);
            }
            //停止后排队的事件（关闭文件等）
            m_TaskMag.EventProxy.DoEvents();
        }

        private void TaskMag_TaskCompleted(object sender, DTaskEventArgs e)
        {
            if (Completed != null)
            {
                // Forwards the sender given by TaskMag unchanged, not this Download.
                Completed(sender, e);
            }
        }
        #endregion
    }
}
