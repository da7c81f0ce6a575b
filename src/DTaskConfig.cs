/*
 * Downloads one byte range of a remote resource on a worker thread and buffers the bytes in memory
 * until a caller flushes them to a file. Start launches ThreadWorkInit, which takes one of two
 * paths. If no range exists, it fetches file info and lets a TaskInit handler, or the default
 * whole-file range, call SetConfigData. If a range exists, it opens a stream from CurMIndex to
 * EndIndex. ThreadWork then reads 512-byte blocks into the memory stream, and WriteToFile swaps
 * that buffer out and writes it at CurIndex, so CurIndex counts flushed bytes and CurMIndex counts
 * flushed plus buffered bytes. An EndIndex below zero means the length is unknown and only the end
 * of the stream completes the task.
 */
using System;
using System.Threading;
using System.IO;

namespace Setup
{
    /// <summary>
    /// 任务配置类
    /// </summary>

    public class DTaskConfig : IDisposable
    {
        #region 成员变量

        private ResourceLocation m_Location;//创建任务的资源位置对象
        /// <summary>
        /// True once a begin/end range exists, set by the second constructor or by SetConfigData;
        /// ThreadWorkInit uses it to choose between fetching file info and resuming.
        /// </summary>
        private bool m_IsDataInitialized = false;//配置数据是否初始化
        private DTaskConfigData m_TaskConfigData;//配置数据

        /// <summary>
        /// Incremented only inside the queued Error delegate, so it counts errors only when an
        /// Error handler is attached, and it changes when the EventProxy runs that delegate.
        /// </summary>
        private int m_ErrorCount;//错误发生次数
        private Thread m_Thread;//线程对象
        private readonly object m_eventLock = new object();//用于添加和移除事件容器的锁
        private readonly object m_mstreamLock = new object();//写内存流锁
        private readonly object m_mstreamCountLock = new object();//读取写入内存流长度锁
        private readonly object m_threadLock = new object();//线程锁

        private DTaskMag m_TaskMag;//任务管理器引用

        /// <summary>
        /// Holds bytes read from the network but not yet flushed; WriteToFile replaces it with a
        /// new instance on each flush, and SetConfigData replaces it when it is non-empty.
        /// </summary>
        private MemoryStream m_mstream;//内存流队列
        private bool m_IsInitialized = false;//是否已初始化
        private int m_Waittime;//等待时间
        /// <summary>
        /// Only updated in onTaskInit, so a config built from existing data keeps true unless file
        /// info is fetched again.
        /// </summary>
        private bool m_AcceptRanges = true;//指示是否支持分段下载
        private bool m_isCompleted = false;//下载是否完成，仅在EndIndex小于0时使用
        private bool m_disposed = false;
        /// <summary>
        /// The State setter raises events, while Stop and onError sometimes assign this field
        /// directly so that no event fires.
        /// </summary>
        private WorkThreadState m_State = WorkThreadState.Stopped;//当前线程状态

        #endregion

        #region 构造器

        /// <summary>
        /// 创建未初始化的任务配置对象类实例
        /// </summary>
        internal DTaskConfig(DTaskMag taskMag, ResourceLocation location, ProxySettings proxy)
        {
            // With no range data the worker thread must fetch file info first, and the range is
            // set later through onTaskInit.
            m_mstream = new MemoryStream();
            m_TaskMag = taskMag;
            m_Location = location;
            m_TaskConfigData = new DTaskConfigData();
            m_TaskConfigData.Proxy = proxy;
        }

        /// <summary>
        /// 创建已初始化的任务配置对象类实例
        /// </summary>
        internal DTaskConfig(DTaskMag taskMag, ResourceLocation location, DTaskConfigData taskConfigData)
        {
            m_mstream = new MemoryStream();
            m_TaskMag = taskMag;
            m_Location = location;
            // Reusing saved range data lets Start resume from CurIndex plus buffered bytes instead
            // of fetching file info.
            m_TaskConfigData = taskConfigData;
            m_IsDataInitialized = true;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 错误发生的总次数;错误包括连接错误、超时等
        /// </summary>
        public int ErrorCount
        {
            get
            {
                return this.m_ErrorCount;
            }
        }

        /// <summary>
        /// 已初始化状态
        /// </summary>
        internal bool IsInitialized
        {
            get
            {
                return this.m_IsInitialized;
            }
            set
            {
                this.m_IsInitialized = value;
            }
        }

        /// <summary>
        /// 等待时间
        /// </summary>
        internal int Waittime
        {
            get
            {
                return this.m_Waittime;
            }
            set
            {
                this.m_Waittime = value;
            }
        }

        /// <summary>
        /// 获取任务管理器
        /// </summary>
        internal DTaskMag TaskMag
        {
            get
            {
                return m_TaskMag;
            }
        }

        /// <summary>
        /// 下载到内存但未写入磁盘的字节数
        /// </summary>
        internal long MemoryCount
        {
            get
            {
                lock (this.m_mstreamCountLock)
                {
                    // Taken under the count lock so it waits for any flush that WriteToFile has in
                    // progress.
                    return this.m_mstream != null ? this.m_mstream.Length : 0;
                }
            }
        }

        /// <summary>
        /// 当前下载到的位置
        /// </summary>
        internal long CurMIndex
        {
            get
            {
                lock (this.m_mstreamCountLock)
                {
                    // Offset of the next byte to read from the network: CurIndex 500 with 200
                    // buffered bytes gives 700.
                    return this.m_TaskConfigData.CurIndex + (this.m_mstream != null ? this.m_mstream.Length : 0);
                }
            }
        }

        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                // With a known end, complete means every byte has been flushed: for the range
                // 0..999, CurIndex must reach 1000. Otherwise it needs the end of the stream seen
                // and an empty buffer.
                if (this.m_TaskConfigData.EndIndex > 0)
                {
                    return this.m_TaskConfigData.CurIndex == this.m_TaskConfigData.EndIndex + 1;
                }
                else
                {
                    return this.m_isCompleted && this.MemoryCount == 0;
                }
            }
        }

        /// <summary>
        /// 是否已下载
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                // Unlike IsCompleted this counts buffered bytes through CurMIndex, so it becomes
                // true when reading is done even if WriteToFile has not flushed yet.
                if (this.m_TaskConfigData.EndIndex > 0)
                {
                    return this.CurMIndex == this.m_TaskConfigData.EndIndex + 1;
                }
                else
                {
                    return this.m_isCompleted;
                }
            }
        }

        /// <summary>
        /// 当前线程是否Running
        /// </summary>
        private bool IsCurrentRunning
        {
            get
            {
                // Lets the worker notice that it was stopped or replaced: Stop clears m_Thread, so
                // an older thread no longer matches and leaves its read loop.
                return this.State == WorkThreadState.Started && Thread.CurrentThread.Equals(this.m_Thread);
            }
        }

        /// <summary>
        /// 工作线程对象
        /// </summary>
        internal Thread WorkThread
        {
            get
            {
                return this.m_Thread;
            }
        }

        /// <summary>
        /// 线程是否存活
        /// </summary>
        internal bool IsThreadAlive
        {
            get
            {
                return this.m_Thread != null && this.m_Thread.IsAlive;
            }
        }

        /// <summary>
        /// 线程工作属性，内部使用
        /// </summary>
        internal DTaskConfigData TaskConfigData
        {
            get
            {
                return this.m_TaskConfigData;
            }
        }

        /// <summary>
        /// 已经获取数据
        /// </summary>
        public bool IsDataInitialized
        {
            get
            {
                return this.m_IsDataInitialized;
            }
        }

        /// <summary>
        /// 任务的开始位置
        /// </summary>
        public long BeginIndex
        {
            get
            {
                return this.m_TaskConfigData.BeginIndex;
            }
        }

        /// <summary>
        /// 任务的结束位置
        /// </summary>
        public long EndIndex
        {
            get
            {
                return this.m_TaskConfigData.EndIndex;
            }
        }
        /// <summary>
        /// 任务的当前位置
        /// </summary>
        public long CurIndex
        {
            get
            {
                return this.m_TaskConfigData.CurIndex;
            }
        }

        /// <summary>
        /// 已下载的文件大小
        /// </summary>
        public long DownloadSize
        {
            get
            {
                // Includes buffered bytes: BeginIndex 100 and CurMIndex 700 give 600.
                return this.CurMIndex - this.m_TaskConfigData.BeginIndex;
            }
        }

        private event EventHandler<TaskInitializedEventArgs> e_TaskInit;
        /// <summary>
        /// 当任务初始化之后
        /// </summary>
        internal event EventHandler<TaskInitializedEventArgs> TaskInit
        {
            add
            {
                // Every event below uses the same pattern of adding and removing handlers under
                // m_eventLock.
                lock (this.m_eventLock)
                    this.e_TaskInit += value;
            }
            remove
            {
                lock (this.m_eventLock)
                    this.e_TaskInit -= value;
            }
        }


        private event EventHandler<WriteToStreamEventArgs> e_WriteToMemoryStream;
        /// <summary>
        /// 写入到内存流
        /// </summary>
        internal event EventHandler<WriteToStreamEventArgs> WriteToMemoryStream
        {
            add
            {
                lock (this.m_eventLock)
                    this.e_WriteToMemoryStream += value;
            }
            remove
            {
                lock (this.m_eventLock)
                    this.e_WriteToMemoryStream -= value;
            }
        }


        private event EventHandler<WriteToStreamEventArgs> e_WriteToFileStream;
        /// <summary>
        /// 写入到文件流
        /// </summary>
        internal event EventHandler<WriteToStreamEventArgs> WriteToFileStream
        {
            add
            {
                lock (this.m_eventLock)
                    this.e_WriteToFileStream += value;
            }
            remove
            {
                lock (this.m_eventLock)
                    this.e_WriteToFileStream -= value;
            }
        }

        private event EventHandler<DTaskEventArgs> e_Started;
        /// <summary>
        /// 线程启动
        /// </summary>
        internal event EventHandler<DTaskEventArgs> Started
        {
            add
            {
                lock (this.m_eventLock)
                    this.e_Started += value;
            }
            remove
            {
                lock (this.m_eventLock)
                    this.e_Started -= value;
            }
        }

        private event EventHandler<DTaskEventArgs> e_Stopped;
        /// <summary>
        /// 当前任务的工作线程已终止
        /// </summary>
        internal event EventHandler<DTaskEventArgs> Stopped
        {
            add
            {
                lock (this.m_eventLock)
                    this.e_Stopped += value;
            }
            remove
            {
                lock (this.m_eventLock)
                    this.e_Stopped -= value;
            }
        }

        private event EventHandler<DTaskEventArgs> e_Completed;
        /// <summary>
        /// 当任务完成之后
        /// </summary>
        internal event EventHandler<DTaskEventArgs> Completed
        {
            add
            {
                lock (this.m_eventLock)
                    this.e_Completed += value;
            }
            remove
            {
                lock (this.m_eventLock)
                    this.e_Completed -= value;
            }
        }

        private event EventHandler<TaskThreadErrorEventArgs> e_Error;
        /// <summary>
        /// 错误，错误发生后，线程将终止
        /// </summary>
        internal event EventHandler<TaskThreadErrorEventArgs> Error
        {
            add
            {
                lock (this.m_eventLock)
                    this.e_Error += value;
            }
            remove
            {
                lock (this.m_eventLock)
                    this.e_Error -= value;
            }
        }

        private event EventHandler<DTaskEventArgs> e_Failed;
        /// <summary>
        /// 当任务执行失败之后
        /// </summary>
        internal event EventHandler<DTaskEventArgs> Failed
        {
            add
            {
                lock (this.m_eventLock)
                    this.e_Failed += value;
            }
            remove
            {
                lock (this.m_eventLock)
                    this.e_Failed -= value;
            }
        }

        #endregion

        #region 事件与事件辅助方法

        /// <summary>
        /// 线程状态
        /// </summary>
        public WorkThreadState ThreadState
        {
            get
            {
                return this.m_State;
            }
        }


        //线程状态接口
        protected WorkThreadState State
        {
            get
            {
                return this.m_State;
            }

            set
            {
                // The field is assigned before any handler runs, so handlers already see the new
                // state.
                this.m_State = value;
                switch (this.m_State)
                {
                    case WorkThreadState.Stopped://线程终止
                        // Stopped and Started handlers run synchronously on whichever thread set
                        // the state.
                        if (this.e_Stopped != null)
                        {
                            this.e_Stopped(this, new DTaskEventArgs());
                        }
                        break;
                    case WorkThreadState.Started://线程启动
                        if (this.e_Started != null)
                        {
                            this.e_Started(this, new DTaskEventArgs());
                        }
                        break;
                    case WorkThreadState.Completed://线程完成任务
                        if (this.e_Completed != null)
                        {
                            // Completed is queued on the manager's EventProxy rather than invoked
                            // here, so its handlers run later and not on the worker's stack.
                            this.m_TaskMag.EventProxy.AddEvent(delegate { this.e_Completed(this, new DTaskEventArgs()); });
                        }
                        // Clearing m_Thread makes IsCurrentRunning false for the worker and lets
                        // Start create a new thread.
                        this.m_Thread = null;
                        break;
                    case WorkThreadState.Failed://线程无法完成任务
                        if (this.e_Failed != null)
                        {
                            this.m_TaskMag.EventProxy.AddEvent(delegate { this.e_Failed(this, new DTaskEventArgs()); });
                        }
                        this.m_Thread = null;
                        break;
                }
            }
        }

        //线程工作错误接口
        private void onError(Exception exp)
        {
            // Errors from a thread that was stopped or replaced are ignored, which also swallows
            // the exception that ThreadWork throws when it left its loop because it was stopped.
            if (this.IsCurrentRunning)
            {
                // Assigned directly so that no Stopped event fires; Error is the only
                // notification.
                this.m_State = WorkThreadState.Stopped;
                if (this.e_Error != null)
                {
                    this.m_TaskMag.EventProxy.AddEvent(
                        delegate
                        {
                            this.m_ErrorCount++;
                            this.e_Error(this, new TaskThreadErrorEventArgs(exp));
                        }
                     );
                }
            }
        }

        //获取任务的长度事件接口
        private void onTaskInit(RemoteFileInfo fileInfo)
        {
            // Stored before the running check so that a later resume knows whether a ranged stream
            // can be requested.
            this.m_AcceptRanges = fileInfo.AcceptRanges;
            if (this.IsCurrentRunning)
            {
                if (this.e_TaskInit != null)
                {
                    //触发并允许修改起始位置
                    this.e_TaskInit(this, new TaskInitializedEventArgs(fileInfo));
                }
                else
                {
                    //直接初始化
                    SetConfigData(0, fileInfo.FileSize - 1);
                }
            }
        }

        #endregion

        #region 线程操作方法

        /// <summary>
        /// 启动线程
        /// </summary>
        public void Start()
        {
            // Checked once without the lock and again inside it, so only one caller creates the
            // worker thread.
            if (this.m_State != WorkThreadState.Started && !this.IsThreadAlive && !this.IsCompleted)
            {
                lock (this.m_threadLock)
                {
                    if (this.m_State != WorkThreadState.Started && !this.IsThreadAlive && !this.IsCompleted)
                    {
                        this.m_Thread = new Thread(this.ThreadWorkInit);
                        this.m_Thread.Start();
                        // State becomes Started after the thread is launched, and the setter
                        // raises Started on the calling thread.
                        this.State = WorkThreadState.Started;
                    }
                }
            }
        }


        /// <summary>
        /// 重启下载线程
        /// </summary>
        public void ReStart()
        {
            // Start does nothing once IsCompleted is true, so a finished task is not restarted.
            this.Stop();
            this.Start();
        }

        /// <summary>
        /// 终止线程
        /// </summary>
        public void Stop()
        {
            if (this.m_State == WorkThreadState.Started && this.IsThreadAlive)
            {
                lock (this.m_threadLock)
                {
                    if (this.m_State == WorkThreadState.Started && this.IsThreadAlive)
                    {
                        // Abort shows up as ThreadAbortException in the worker, which
                        // ThreadWorkInit catches without reporting; ThreadWork's finally block
                        // still closes the stream.
                        this.m_Thread.Abort();
                        this.m_Thread = null;
                        this.State = WorkThreadState.Stopped;
                    }
                    else
                    {
                        // The thread has already ended, so the state is reset without a Stopped
                        // event.
                        this.m_Thread = null;
                        if (this.m_State == WorkThreadState.Started)
                        {
                            this.m_State = WorkThreadState.Stopped;
                        }
                    }
                }
            }
            else
            {
                this.m_Thread = null;
                if (this.m_State == WorkThreadState.Started)
                {
                    this.m_State = WorkThreadState.Stopped;
                }
            }
        }

        /// <summary>
        /// 重置所有事件
        /// </summary>
        internal void Reset()
        {
            // Only subscribers and the IsInitialized flag are cleared; range data, the buffer and
            // the thread state stay as they are.
            this.e_Completed = null;
            this.e_Error = null;
            this.e_Failed = null;
            this.e_Started = null;
            this.e_Stopped = null;
            this.e_TaskInit = null;
            this.e_WriteToFileStream = null;
            this.e_WriteToMemoryStream = null;
            this.m_IsInitialized = false;
        }

        /// <summary>
        /// 重新下载文件
        /// </summary>
        internal void Redownload()
        {
        }

        /// <summary>
        /// 线程工作初始化方法
        /// </summary>
        private void ThreadWorkInit()
        {
            try
            {
                // With no range yet, the provider returns file info plus an open stream, and the
                // range must be fixed before that stream is read.
                if (!this.m_IsDataInitialized)
                {
                    //未初始化，获取远程数据
                    IProtocolProvider provider = ProtocolProviderFactory.GetProvider(this.m_Location.URL);
                    System.IO.Stream ns;
                    RemoteFileInfo fileInfo = provider.GetFileInfo(this.m_Location, this.m_TaskConfigData.Proxy, out ns);
                    try
                    {
                        onTaskInit(fileInfo);
                        // The TaskInit handler or the default path must call SetConfigData, otherwise
                        // the stream is not read, only closed.
                        if (this.m_IsDataInitialized && this.IsCurrentRunning)
                        {
                            ThreadWork(ns);
                        }
                    }
                    finally
                    {
                        // Closed here too, even when ThreadWork has already closed it in its own
                        // finally block.
                        ns.Close();
                    }
                }
                else if ((this.EndIndex > -1 && this.CurMIndex <= this.EndIndex) || this.EndIndex < 0 && !this.m_isCompleted)
                {
                    ////已初始化
                    IProtocolProvider provider = ProtocolProviderFactory.GetProvider(this.m_Location.URL);
                    // Reached only when bytes remain (CurMIndex at or below a known EndIndex) or,
                    // for an unknown length, the end of the stream was not yet seen; otherwise the
                    // thread ends without reading. With range support the stream resumes at
                    // CurMIndex.
                    if (this.m_AcceptRanges)
                    {
                        System.IO.Stream ns = provider.CreateStream(this.m_Location, this.m_TaskConfigData.Proxy,
                            this.CurMIndex, this.EndIndex);
                        ThreadWork(ns);
                        //工作线程
                    }
                    else
                    {
                        // Without range support the whole resource is read again: SetConfigData
                        // moves BeginIndex and CurIndex to 0 and drops buffered bytes, so the new
                        // stream starts at 0.
                        this.SetConfigData(0, this.EndIndex);
                        System.IO.Stream ns = provider.CreateStream(this.m_Location, this.m_TaskConfigData.Proxy,
                            this.CurMIndex, this.EndIndex);
                        ThreadWork(ns);
                        //工作线程
                    }
                }
            }
            catch (System.Security.SecurityException sec)
            {
                // Security and other failures both go through onError, which reports them only
                // while this thread is still the current worker.
                onError(sec);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exp)
            {
                onError(exp);
            }
        }

        private void ThreadWork(System.IO.Stream ns)
        {
            try
            {
                byte[] buf = new byte[512];
                // Checked before reading so a range that is already fully buffered issues no read;
                // with EndIndex below zero only the end of the stream can set it.
                this.m_isCompleted = this.EndIndex > -1 && this.CurMIndex > this.EndIndex;
                while (!this.m_isCompleted && this.IsCurrentRunning)
                {
                    // Caps the read at the bytes left in the range: EndIndex 999 and CurMIndex 800
                    // leave 200, so at most 200 bytes are read; with an unknown length the full
                    // 512 are requested.
                    int pos = this.EndIndex > 0 && buf.Length > (int)(1 + this.EndIndex - this.CurMIndex)
                        ? (int)(1 + this.EndIndex - this.CurMIndex) : buf.Length;
                    pos = ns.Read(buf, 0, pos);
                    if (pos > 0)
                    {
                        WriteToMemory(buf, 0, pos);
                        this.m_isCompleted = this.EndIndex > -1 && this.CurMIndex > this.EndIndex;
                    }
                    else
                    {
                        // A zero-byte read means the stream ended; for a known range, IsDownloaded
                        // below decides whether that end came too early.
                        this.m_isCompleted = true;
                    }
                    // Pauses between blocks while the manager holds all tasks, polling every 100
                    // ms.
                    while (this.m_TaskMag.Holding)
                    {
                        Thread.Sleep(100);
                    }
                }
                // Also reached when the loop ended because this thread was stopped; the exception
                // below then goes to onError, which ignores it for a thread that is no longer
                // current.
                if (this.IsDownloaded)
                {
                    if (this.IsCurrentRunning)
                    {
                        // Only the thread that is still current sets Completed, which queues the
                        // Completed event and clears m_Thread.
                        this.State = WorkThreadState.Completed;//线程完成
                    }
                }
                else
                {
                    // The stream ended before EndIndex + 1 bytes were buffered.
                    throw new Exception("非正常的数据结尾！");
                }
                return;
            }
            finally
            {
                ns.Close();//关闭流
            }
        }


        #endregion

        #region 任务数据管理


        /// <summary>
        /// 设置任务配置数据
        /// </summary>
        /// <param name="beginIndex">任务开始位置</param>
        /// <param name="endIndex">任务结束位置</param>
        public void SetConfigData(long beginIndex, long endIndex)
        {
            // Taking the buffer lock keeps a concurrent WriteToMemory or WriteToFile swap from
            // touching the stream while it is replaced.
            lock (this.m_mstreamLock)
            {
                this.m_TaskConfigData.BeginIndex = beginIndex;
                this.m_TaskConfigData.CurIndex = beginIndex;
                this.m_TaskConfigData.EndIndex = endIndex;
                if (this.m_mstream.Length > 0)
                {
                    // Unflushed bytes are dropped because they belong to the old range.
                    this.m_mstream = new MemoryStream();
                }
                this.m_IsDataInitialized = true;
            }
        }

        /// <summary>
        /// 写入数据缓冲区
        /// </summary>
        public void WriteToMemory(byte[] buffer, int offset, int count)
        {
            lock (this.m_mstreamLock)
            {
                this.m_mstream.Write(buffer, offset, count);
            }
            // Raised outside the lock, on the writer's thread, with the number of bytes just
            // written.
            if (this.e_WriteToMemoryStream != null)
            {
                this.e_WriteToMemoryStream(this, new WriteToStreamEventArgs(count));
            }
        }

        /// <summary>
        /// 写入到本地磁盘文件
        /// </summary>

        public void WriteToFile(System.IO.FileStream fs)
        {
            // A check without a lock; the length is read again after the swap.
            if (this.m_mstream.Length > 0 && !this.IsCompleted)
            {
                MemoryStream mstemp;
                // The count lock is taken before the buffer lock. Holding it through the file
                // write keeps CurMIndex readers from seeing the new empty buffer before CurIndex
                // has advanced.
                lock (this.m_mstreamCountLock)
                {
                    lock (this.m_mstreamLock)
                    {
                        // Swapping in a new buffer lets the worker keep writing while the old
                        // bytes go to disk.
                        mstemp = this.m_mstream;
                        this.m_mstream = new MemoryStream();
                    }
                    long len = mstemp.Length;
                    if (len > 0)
                    {
                        // CurIndex 1000 with 300 buffered bytes writes file offsets 1000..1299 and
                        // moves CurIndex to 1300.
                        fs.Seek(this.m_TaskConfigData.CurIndex, SeekOrigin.Begin);
                        fs.Write(mstemp.ToArray(), 0, (int)len);
                        this.m_TaskConfigData.CurIndex += len;
                        mstemp.Close();
                        if (this.e_WriteToFileStream != null)
                        {
                            this.e_WriteToFileStream(this, new WriteToStreamEventArgs(len));
                        }
                    }
                }
            }
        }
        #endregion
        #region IDisposable 成员

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (!this.m_disposed)
            {
                // The memory stream is closed only on an explicit Dispose, not from the finalizer.
                if (disposing && this.m_mstream != null)
                {
                    this.m_mstream.Close();
                    this.m_mstream.Dispose();
                }
                this.m_disposed = true;
            }
        }

        ~DTaskConfig()
        {
            // On the finalizer path only the disposed flag is set.
            this.Dispose(false);
        }

        #endregion

        private delegate void work();
    }

}
