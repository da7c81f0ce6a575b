/*
 * Runs one download as one or more DTaskConfig segments, each covering a byte range. The segments
 * write into a shared temporary file. The constructor loads saved progress and calls TaskInit,
 * which rebuilds segments from saved ranges or creates a single fresh segment. Start runs them.
 * When the first segment reports the remote file, TaskWorkThreadInit creates the temporary file,
 * splits the file into up to Num ranges, adds and starts the extra segments. Segment callbacks add
 * to two byte counters, and the completion handler moves the temporary file to its final name once
 * the counts match. The State setter raises events, some right away and some queued through the
 * manager's EventProxy. Access to the temporary file is serialized by m_fstreamLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;


namespace Setup
{
    public class DTask
    {
        /// <summary>
        /// Bytes the segments have reported into memory. It starts from the saved DownloadSize and
        /// is reset to 0 when the download restarts without resumable ranges. It is raised
        /// atomically by TaskWorkThreadWriteToMemoryStream and drives IsCompleted and the
        /// completion check.
        /// </summary>
        private long m_DownloadSize;
        private DTaskData m_TaskData;
        private UserInfo m_UserInfo;
        private DTaskState m_State;
        private List<DTaskConfig> m_TaskConfigs;
        /// <summary>
        /// Guards the lazy open of the temporary file in the TaskFileStream getter.
        /// </summary>
        private readonly object m_fileLock = new object();
        /// <summary>
        /// Guards subscribe and unsubscribe on every event below. Raising an event reads the
        /// private field without this lock.
        /// </summary>
        private readonly object m_eventLock = new object();
        /// <summary>
        /// Serializes writing, creating, closing and deleting the temporary file across segment
        /// threads.
        /// </summary>
        private readonly object m_fstreamLock = new object();
        private string _uuid = string.Empty;
        /// <summary>
        /// Lets TaskInit build segments only once. Only ResetTaskData clears it.
        /// </summary>
        private bool m_IsDataInitialized;
        private bool m_IsInitialized;
        private DTaskMag m_TaskMag;
        private FileStream m_TaskFileStream;
        private int _downloadid = 0;

        /// <summary>
        /// The state starts as Stopped. TaskInit may then set it to Completed through the field, so
        /// no event fires during construction.
        /// </summary>
        internal DTask(DTaskMag taskMag, DTaskData taskData)
        {
            m_TaskConfigs = new List<DTaskConfig>();
            m_TaskMag = taskMag;
            m_TaskData = taskData;

            if (!string.IsNullOrEmpty(taskData.UserInfo))
            {
                m_UserInfo = new UserInfo(taskData.UserInfo);
            }

            m_DownloadSize = taskData.DownloadSize;
            m_State = DTaskState.Stopped;
            _uuid = taskData.UUID;
            _downloadid = taskData.DownLoadID;
            TaskInit();
        }

        /// <summary>
        /// The getter opens an existing temporary file for writing on first use, with a
        /// double-checked lock. It returns null if the file is missing or the open throws, because
        /// the exception is swallowed. The setter skips the lock.
        /// </summary>
        protected FileStream TaskFileStream
        {
            set
            {
                m_TaskFileStream = value;
            }
            get
            {
                if (m_TaskFileStream == null && File.Exists(m_TaskData.TmpFileName))
                {
                    lock (m_fileLock)
                    {
                        if (m_TaskFileStream == null)
                        {
                            try
                            {
                                m_TaskFileStream = File.Open(m_TaskData.TmpFileName, FileMode.Open, FileAccess.Write);
                            }
                            catch
                            {

                            }
                        }
                    }
                }

                return m_TaskFileStream;
            }
        }

        public DTaskMag TaskMag
        {
            get { return m_TaskMag; }
        }

        public bool IsInitialized
        {
            get
            {
                return m_IsInitialized;
            }
            set
            {
                m_IsInitialized = value;
            }
        }

        public DTaskData TaskData
        {
            get { return m_TaskData; }
        }

        public long Size
        {
            get { return m_TaskData.FileSize; }
        }
        public int DownLoadID
        {
            get { return _downloadid; }
            set { _downloadid = value; }
        }

        public int Num
        {
            get
            {
                return m_TaskData.Num;
            }
            set
            {
                m_TaskData.Num = value;
            }
        }
        public ulong CRC32
        {
            get { return m_TaskData.CRC32; }
        }

        public long DownloadSize
        {
            get { return m_DownloadSize; }
        }

        public string Name
        {
            get { return m_TaskData.Name; }
            set { m_TaskData.Name = value; }
        }

        public string URL
        {
            get { return m_TaskData.URL; }
        }

        public string TmpFileName
        {
            get { return m_TaskData.TmpFileName; }
        }


        public string UUID
        {
            set { _uuid = value; }
            get { return _uuid; }
        }

        public string FileName
        {
            get { return m_TaskData.FileName; }
        }

        public string ConfigFileName
        {
            get { return m_TaskData.ConfigFileName; }
        }

        public bool SaveMode
        {
            get { return m_TaskData.SaveMode; }
        }

        /// <summary>
        /// A zero count is never complete. For example, 1000 counted bytes against a Size of 1000
        /// gives true, but 0 against 0 gives false.
        /// </summary>
        public bool IsCompleted
        {
            get { return DownloadSize > 0 && DownloadSize == Size; }
        }


        public List<DTaskConfig> TaskConfigs
        {
            get { return m_TaskConfigs; }
            set { m_TaskConfigs = value; }
        }


        public DTaskState TaskState
        {
            get { return m_State; }
        }

        /// <summary>
        /// The new state is stored before TaskStateChanged is raised, and a handler may set Cancel,
        /// which is passed on in DTaskEventArgs. Aborted, Completed and Failed close the stream and
        /// raise their events at once on the calling thread. Started and Stopped are queued on the
        /// manager's EventProxy, so the progress save and close for Stopped happen later. Waiting
        /// has no case and raises only TaskStateChanged.
        /// </summary>
        protected DTaskState State
        {
            get { return m_State; }
            set
            {
                DTaskState oldState = m_State;
                m_State = value;

                TaskStateChangedEventArgs a = null;

                if (e_TaskStateChanged != null)
                {
                    a = new TaskStateChangedEventArgs(oldState, m_State);
                    e_TaskStateChanged(this, a);
                }

                bool cancel = a != null && a.Cancel;

                switch (m_State)
                {
                    case DTaskState.Aborted:
                        FileStreamClose();
                        if (e_TaskAborted != null) e_TaskAborted(this, new DTaskEventArgs(cancel));
                        break;
                    case DTaskState.Completed:
                        FileStreamClose();
                        if (e_TaskCompleted != null) e_TaskCompleted(this, new DTaskEventArgs(cancel));
                        break;
                    case DTaskState.Failed:
                        FileStreamClose();
                        if (e_TaskFailed != null) e_TaskFailed(this, new DTaskEventArgs(cancel));
                        break;
                    case DTaskState.Started:
                        m_TaskMag.EventProxy.AddEvent(delegate()
                        {
                            if (e_TaskStarted != null) e_TaskStarted(this, new DTaskEventArgs(cancel));
                        });
                        break;
                    case DTaskState.Stopped:
                        m_TaskMag.EventProxy.AddEvent(delegate()
                        {
                            WriteToFile();
                            FileStreamClose();
                            if (e_TaskStopped != null) e_TaskStopped(this, new DTaskEventArgs(cancel));
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing if the task is already Started or has no manager. TaskInit is a no-op after
        /// its first run unless ResetTaskData cleared the flag. If the saved data shows the file
        /// complete, the state becomes Completed and no segment is started.
        /// </summary>
        public void Start()
        {
            if (m_State != DTaskState.Started && m_TaskMag != null)
            {
                TaskInit();
                if (m_State != DTaskState.Completed)
                    StartAll();
            }
        }
        /// <summary>
        /// Marks the task as Waiting unless it is running or finished. This raises only
        /// TaskStateChanged.
        /// </summary>
        public void ReadyToStart()
        {
            if (m_State != DTaskState.Started && m_State != DTaskState.Completed)
            {
                this.State = DTaskState.Waiting;
            }


        }

        /// <summary>
        /// Segments are stopped before the state change. The queued Stopped handler then writes
        /// their buffered data to the temporary file.
        /// </summary>
        public void Stop()
        {


            foreach (DTaskConfig t in m_TaskConfigs)
            {
                t.Stop();
            }

            State = DTaskState.Stopped;
        }

        /// <summary>
        /// Same as Stop, but Aborted closes the stream right away without calling WriteToFile.
        /// </summary>
        public void Abort()
        {


            foreach (DTaskConfig t in m_TaskConfigs)
            {
                t.Stop();
            }

            State = DTaskState.Aborted;
        }


        /// <summary>
        /// Any existing segments are stopped and dropped first. If the server accepts ranges and
        /// saved ranges exist, one segment is rebuilt per saved range so the download resumes.
        /// Otherwise one segment through the configured proxy downloads the whole file from
        /// scratch. A completed task gets its state set through the field, so no events fire.
        /// </summary>
        private void TaskInit()
        {
            if (!m_IsDataInitialized)
            {
                if (m_TaskConfigs.Count > 0)
                {
                    foreach (DTaskConfig t in m_TaskConfigs)
                    {
                        t.Stop();
                    }

                    m_TaskConfigs.Clear();
                }

                if (IsCompleted)
                {
                    m_State = DTaskState.Completed;
                }
                else
                {
                    if (m_TaskData.AcceptRanges && m_TaskData.TaskConfigDatas.Count > 0)
                    {
                        foreach (DTaskConfigData t in m_TaskData.TaskConfigDatas)
                        {
                            m_TaskConfigs.Add(new DTaskConfig(m_TaskMag, m_TaskData.Location, t));
                        }
                    }
                    else
                    {
                        // A single segment starts again at byte 0, so bytes counted earlier no
                        // longer apply.
                        m_DownloadSize = 0;
                        m_TaskConfigs.Add(new DTaskConfig(m_TaskMag, m_TaskData.Location, m_TaskData.Proxy));
                    }

                    foreach (DTaskConfig t in m_TaskConfigs)
                    {
                        WorkThreadInit(t);
                    }
                }

                m_IsDataInitialized = true;
            }
        }

        /// <summary>
        /// The IsInitialized flag on the segment keeps handlers from being attached twice, which
        /// would count each written block twice.
        /// </summary>
        private void WorkThreadInit(DTaskConfig dtc)
        {
            if (!dtc.IsInitialized)
            {
                dtc.TaskInit += TaskWorkThreadInit;
                dtc.Completed += TaskWorkThreadCompleted;
                dtc.WriteToMemoryStream += TaskWorkThreadWriteToMemoryStream;
                dtc.WriteToFileStream += TaskWorkThreadWriteToFileStream;
                dtc.Error += TaskThreadError;
                dtc.IsInitialized = true;
            }
        }

        /// <summary>
        /// Also called from TaskWorkThreadInit once the added segments exist, which raises Started
        /// again.
        /// </summary>
        private void StartAll()
        {
            foreach (DTaskConfig t in m_TaskConfigs)
            {
                t.Start();
            }

            State = DTaskState.Started;
        }

        /// <summary>
        /// Detaches every subscriber and clears IsInitialized. Task data, segments and files are
        /// left as they are.
        /// </summary>
        internal void ResetTask()
        {
            e_TaskCompleted = null;
            e_TaskStarted = null;
            e_TaskError = null;
            e_TaskStateChanged = null;
            e_TaskStopped = null;
            e_TaskFailed = null;
            e_TaskAborted = null;
            e_TaskThreadInitialized = null;
            e_TaskWriteToFileStream = null;
            e_TaskWriteToMemoryStream = null;
            m_IsInitialized = false;
        }

        /// <summary>
        /// Stops the task and deletes the final, temporary and config files. It clears segments,
        /// counters and saved ranges, so the next TaskInit builds a single fresh segment.
        /// </summary>
        internal void ResetTaskData()
        {
            Stop();
            CleanFiles(true);
            m_TaskConfigs.Clear();
            m_DownloadSize = 0;
            m_TaskData.DownloadSize = 0;
            m_TaskData.TaskConfigDatas.Clear();
            m_IsDataInitialized = false;
        }

        /// <summary>
        /// Type 1 deletes the temporary and config files and keeps the final file. Type 2 also
        /// deletes the final file. Any other value deletes nothing. In every case, subscribers are
        /// detached.
        /// </summary>
        internal void Remove(int type)
        {
            if (type == 1)
            {
                CleanFiles(false);
            }
            else if (type == 2)
            {
                CleanFiles(true);
            }

            ResetTask();
        }

        /// <summary>
        /// Iterates over an array copy, so segments added to m_TaskConfigs meanwhile do not break
        /// the loop. Every segment writes into the same stream while holding m_fstreamLock, and
        /// that stream is null when the temporary file does not exist.
        /// </summary>
        public void WriteToFile()
        {
            DTaskConfig[] taskConfigs = m_TaskConfigs.ToArray();
            lock (m_fstreamLock)
            {
                foreach (DTaskConfig t in taskConfigs)
                {
                    t.WriteToFile(TaskFileStream);
                }
            }

        }

        /// <summary>
        /// Returns 0 for any task that is not Completed, since the final file only exists after
        /// onTaskCompleted.
        /// </summary>
        public ulong GetFileCRC32()
        {
            if (m_State == DTaskState.Completed)
            {
                return Setup.CRC32.FileCRC(m_TaskData.FileName);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// A stored CRC32 of 0 means no expected value, so any completed file passes.
        /// </summary>
        public bool CheckCRC32()
        {
            return m_State == DTaskState.Completed && (m_TaskData.CRC32 == 0 || m_TaskData.CRC32 == GetFileCRC32());
        }


        /// <summary>
        /// Always returns the same path. When SaveMode is false, an existing file there is deleted,
        /// and deletion repeats until the file is gone. When SaveMode is true, the file stays.
        /// </summary>
        private string GetNewFileName(string filename)
        {
            if (File.Exists(filename) && !m_TaskData.SaveMode)
            {


                FileInfo f = new FileInfo(filename);
                do
                {
                    f.Delete();
                } while (File.Exists(filename));
            }

            return filename;
        }

        /// <summary>
        /// Takes no lock itself. CleanFiles and onTaskCompleted call it while holding
        /// m_fstreamLock; the State setter does not.
        /// </summary>
        private void FileStreamClose()
        {
            if (m_TaskFileStream != null)
            {
                m_TaskFileStream.Close();

                m_TaskFileStream = null;
            }
        }

        /// <summary>
        /// The stream is closed first so the temporary file can be deleted. File.Delete raises no
        /// error for a file that does not exist.
        /// </summary>
        private void CleanFiles(bool downloaded)
        {
            lock (m_fstreamLock)
            {
                FileStreamClose();
                if (downloaded)
                {
                    File.Delete(m_TaskData.FileName);
                }

                File.Delete(m_TaskData.TmpFileName);

                File.Delete(m_TaskData.ConfigFileName);
            }
        }












        /// <summary>
        /// Each public event below wraps a private field the same way: add and remove run under
        /// m_eventLock, and the class raises the private field.
        /// </summary>
        internal event EventHandler<DTaskEventArgs> TaskCompleted
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskCompleted += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskCompleted -= value;
                }
            }
        }

        private event EventHandler<DTaskEventArgs> e_TaskCompleted;

        internal event EventHandler<DTaskEventArgs> TaskFailed
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskFailed += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskFailed -= value;
                }
            }
        }

        private event EventHandler<DTaskEventArgs> e_TaskFailed;

        internal event EventHandler<DTaskEventArgs> TaskStarted
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskStarted += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskStarted -= value;
                }
            }
        }

        private event EventHandler<DTaskEventArgs> e_TaskStarted;

        internal event EventHandler<DTaskEventArgs> TaskStopped
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskStopped += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskStopped -= value;
                }
            }
        }

        private event EventHandler<DTaskEventArgs> e_TaskStopped;

        internal event EventHandler<DTaskEventArgs> TaskAborted
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskAborted += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskAborted -= value;
                }
            }
        }

        private event EventHandler<DTaskEventArgs> e_TaskAborted;

        internal event EventHandler<WriteToStreamEventArgs> TaskWriteToMemoryStream
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskWriteToMemoryStream += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskWriteToMemoryStream -= value;
                }
            }
        }

        private event EventHandler<WriteToStreamEventArgs> e_TaskWriteToMemoryStream;

        internal event EventHandler<WriteToStreamEventArgs> TaskWriteToFileStream
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskWriteToFileStream += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskWriteToFileStream -= value;
                }
            }
        }

        private event EventHandler<WriteToStreamEventArgs> e_TaskWriteToFileStream;

        internal event EventHandler<TaskErrorEventArgs> TaskError
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskError += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskError -= value;
                }
            }
        }

        private event EventHandler<TaskErrorEventArgs> e_TaskError;

        internal event EventHandler<TaskStateChangedEventArgs> TaskStateChanged
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskStateChanged += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskStateChanged -= value;
                }
            }
        }

        private event EventHandler<TaskStateChangedEventArgs> e_TaskStateChanged;

        internal event EventHandler<TaskInitializedEventArgs> TaskThreadInitialized
        {
            add
            {
                lock (m_eventLock)
                {
                    e_TaskThreadInitialized += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    e_TaskThreadInitialized -= value;
                }
            }
        }

        private event EventHandler<TaskInitializedEventArgs> e_TaskThreadInitialized;


        /// <summary>
        /// A segment calls this once it has learned the remote file's details. Under m_fstreamLock,
        /// any old temporary file is cleared unless SaveMode is set. A new one is created and, when
        /// the size is known, pre-sized to FileSize. On failure the user sees a message box, the
        /// task becomes Failed and the segment is stopped.
        /// </summary>
        private void TaskWorkThreadInit(object sender, TaskInitializedEventArgs e)
        {
            DTaskConfig dtc = (DTaskConfig)sender;

            m_TaskData.RemoteFile = e.RemoteFile;


            lock (m_fstreamLock)
            {
                m_TaskData.TmpFileName = GetNewFileName(m_TaskData.TmpFileName);


     
                try
                {
                    m_TaskFileStream = File.Open(m_TaskData.TmpFileName, FileMode.Create);
                    if (m_TaskData.FileSize > 0)
                    {
                        m_TaskFileStream.SetLength(m_TaskData.FileSize);
                        m_TaskFileStream.Flush();
                    }
                }
                catch (Exception x)
                {
                    MessageBox.Show(String.Format("{0}", x.Message), "错误");
                    State = DTaskState.Failed;
                    dtc.Stop();
                    return;
                }

            }

            // Splitting needs a known size larger than MinSize, more than one requested part, and
            // range support on the remote file. Otherwise the one existing segment fetches
            // everything.
            if (m_TaskData.FileSize > 0 && m_TaskData.Num > 1 && m_TaskData.FileSize > DTaskMag.MinSize && e.RemoteFile.AcceptRanges)
            {
                // Caps parts so each is roughly MinSize or more. For example, with FileSize
                // 2,500,000 and MinSize 1,000,000, 2.5 rounds to 2 under decimal.Round's default
                // round-half-to-even, so a requested Num of 5 becomes 2.
                int j = (int)(decimal.Round((decimal)m_TaskData.FileSize / DTaskMag.MinSize, 0));
                m_TaskData.Num = m_TaskData.Num > j ? j : m_TaskData.Num;

                // Integer division leaves a remainder, which goes to the last range. For example,
                // 10 bytes in 3 parts gives a gap of 3 and ranges 0-2, 3-5 and 6-9.
                long gap = m_TaskData.FileSize / m_TaskData.Num;
                // Num can drop to 1 after the cap, because the ratio exceeds 1 and can round to 1.
                // Then the first segment keeps the whole file.
                if (m_TaskData.Num > 1)
                {
                    // The first segment keeps the first range, and each new segment gets the next
                    // one. Every range is added to TaskConfigDatas so a restart can resume them.
                    dtc.SetConfigData(0, gap - 1);
                    m_TaskData.TaskConfigDatas.Add(dtc.TaskConfigData);
                    for (int i = 1; i < m_TaskData.Num; i++)
                    {
                        DTaskConfig t = new DTaskConfig(m_TaskMag, m_TaskData.Location, m_TaskData.Proxy);
                        m_TaskConfigs.Add(t);
                        WorkThreadInit(t);
                        if (i != m_TaskData.Num - 1)
                        {
                            t.SetConfigData(gap * i, gap * (i + 1) - 1);
                        }
                        else
                        {
                            t.SetConfigData(gap * i, m_TaskData.FileSize - 1);
                        }
                        m_TaskData.TaskConfigDatas.Add(t.TaskConfigData);
                    }

                    StartAll();
                }
                else
                {
                    dtc.SetConfigData(0, e.RemoteFile.FileSize - 1);
                    m_TaskData.TaskConfigDatas.Add(dtc.TaskConfigData);
                }
            }
            else
            {
                // Forced to a single part so Num matches the one saved range.
                m_TaskData.Num = 1;
                dtc.SetConfigData(0, e.RemoteFile.FileSize - 1);
                m_TaskData.TaskConfigDatas.Add(dtc.TaskConfigData);
            }

            // Queued on the manager's EventProxy. RemoteFile is read when the queued call runs.
            if (e_TaskThreadInitialized != null)
            {
                m_TaskMag.EventProxy.AddEvent(
                    delegate()
                    {
                        e_TaskThreadInitialized(this, new TaskInitializedEventArgs(m_TaskData.RemoteFile));
                    });
            }
        }

        /// <summary>
        /// Runs each time a segment finishes. Its buffered data is flushed first. When the size was
        /// unknown (0 or less), the counted bytes are recorded as the remote file's size.
        /// Finalizing waits until the counted bytes equal FileSize, so earlier finishing segments
        /// only flush.
        /// </summary>
        private void TaskWorkThreadCompleted(object sender, DTaskEventArgs e)
        {
            WriteToFile();

            if (m_TaskData.FileSize <= 0)
            {
                m_TaskData.RemoteFile.FileSize = m_DownloadSize;
            }


            if (m_DownloadSize == m_TaskData.FileSize)
            {
                WriteToFile();
                onTaskCompleted();



            }
        }

        /// <summary>
        /// Guarded by the file-stream byte count and by the state not already being Completed. The
        /// stream is flushed and closed, and any existing final file is removed. The temporary file
        /// is then moved to the final name and the config file deleted before Completed is raised.
        /// The TaskFileStream getter reopens the temporary file if the field was null.
        /// </summary>
        private void onTaskCompleted()
        {
            if (m_TaskData.DownloadSize == m_TaskData.FileSize && m_State != DTaskState.Completed)
            {
                lock (m_fstreamLock)
                {
                    TaskFileStream.Flush();
                    TaskFileStream.Close();
                    m_TaskFileStream = null;
                    m_TaskData.FileName = GetNewFileName(m_TaskData.FileName);
                    File.Delete(m_TaskData.FileName);
                    File.Move(m_TaskData.TmpFileName, m_TaskData.FileName);
                    File.Delete(m_TaskData.ConfigFileName);
                }
                State = DTaskState.Completed;
            }
        }

        /// <summary>
        /// Below MaxErrorCount, the error is passed to TaskError at once on the calling thread. At
        /// or above it, the task fails only when no other segment's thread is alive. Otherwise the
        /// remaining segments carry on and the error is not reported.
        /// </summary>
        private void TaskThreadError(object sender, TaskThreadErrorEventArgs e)
        {
            DTaskConfig t = (DTaskConfig)sender;

            if (t.ErrorCount >= DTaskMag.MaxErrorCount)
            {
                bool isAbort = true;
                foreach (DTaskConfig dtc in m_TaskConfigs)
                {
                    if (!t.Equals(dtc) && dtc.IsThreadAlive)
                    {
                        isAbort = false;
                        break;
                    }
                }
                if (isAbort)
                {
                    State = DTaskState.Failed;
                }
            }
            else
            {
                if (e_TaskError != null)
                {
                    e_TaskError(this, new TaskErrorEventArgs(t, e.Error));
                }
            }
        }

        /// <summary>
        /// Counts bytes written to the file, which onTaskCompleted checks against FileSize. This is
        /// a separate counter from m_DownloadSize.
        /// </summary>
        private void TaskWorkThreadWriteToFileStream(object sender, WriteToStreamEventArgs e)
        {
            m_TaskData.DownloadSize += e.Length;
            if (e_TaskWriteToFileStream != null)
            {
                e_TaskWriteToFileStream(this, e);
            }
        }

        private void TaskWorkThreadWriteToMemoryStream(object sender, WriteToStreamEventArgs e)
        {
            // Interlocked keeps the count exact when several segment threads report at the same
            // time.
            System.Threading.Interlocked.Add(ref m_DownloadSize, e.Length);
            if (e_TaskWriteToMemoryStream != null)
            {
                e_TaskWriteToMemoryStream(this, e);
            }
        }

    }
}
