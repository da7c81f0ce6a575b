/*
 * Keeps a list of download tasks alongside a serializable DTaskDataList, which holds their
 * DTaskData and is written to or read from an XML task-list file; each task's own data goes to its
 * config file. Loading deserializes that list, builds one DTask per entry through Add, hooks each
 * task's events once in TaskInit and rebuilds the list view control. Task events come back into
 * private handlers that update byte counters, save the list and task files, refresh the view and,
 * unless the event args are cancelled, re-raise public events. Separate locks serialize writes to
 * the list file and to task files. EventProxy is a lock-guarded queue of parameterless callbacks
 * that DoEvents takes as one batch and runs outside the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace Setup
{
    /// <summary>
    /// 任务管理器。
    /// </summary>
    public class DTaskMag
    {

        /// <summary>
        /// 指定缓冲块（任务）从内存写到磁盘的最大错误累计数。
        /// （默认为100）
        /// </summary>
        public static int MaxErrorCount
        {
            // Static, so one value is shared by every manager in the process; the setter stores
            // any int as given, with no range check.
            get { return s_MaxErrorCount; }
            set { s_MaxErrorCount = value; }
        }
        private static int s_MaxErrorCount = 100;

        /// <summary>
        /// 指定缓冲块（任务）从内存写到磁盘的最小容量阈值。（字节数）
        /// （默认为102400字节）
        /// </summary>
        public static int MinSize
        {
            // Static like MaxErrorCount, so changing it affects all managers; the setter takes any
            // int, including zero or negative values.
            get { return s_MinSize; }
            set { s_MinSize = value; }
        }
        private static int s_MinSize = 102400;

        #region ===================== 成员变量 =====================

        /// <summary>
        /// 用于同步访问任务列表信息文件的锁对象引用
        /// </summary>
        private readonly object m_taskListFileLock = new object(); //for thread synchronization;

        /// <summary>
        /// 用于同步访问任务信息文件的锁对象引用
        /// </summary>
        private readonly object m_taskFileLock = new object(); //for thread synchronization;

        /// <summary>
        /// 是否暂停一切活动。（默认为false）
        /// </summary>
        private bool m_holding;

        /// <summary>
        /// 当前缓冲空间中已下载及未保存到磁盘文件中的字节数。
        /// </summary>
        private long m_MemoryCount;

        /// <summary>
        /// 所有任务的已下载字节数总数。
        /// </summary>
        private long m_TotalCount;

        /// <summary>
        /// 当前管理器中所有任务的已下载字节数总数。
        /// </summary>
        private long m_CurCount;

        /// <summary>
        /// 已加载任务列表信息文件的路径。
        /// </summary>
        private String m_TaskListFile;

        /// <summary>
        /// 任务列表。
        /// </summary>
        private List<DTask> m_TaskList;

        /// <summary>
        /// Serializable mirror of m_TaskList that doSaveTaskList writes; Add and onTaskAborted keep
        /// the two lists in step by adding or removing a task's TaskData together with the task.
        /// </summary>
        private DTaskDataList m_TaskDataList;
        #endregion

        #region ===================== 属性 =====================

        #region TaskList属性实现
        /// <summary>
        /// 任务列表。
        /// </summary>
        public List<DTask> TaskList
        {
            get { return m_TaskList; }
        }
        #endregion

        #region TaskListControl属性实现
        /// <summary>
        /// 任务列表视图控件。
        /// </summary>
        public TaskListControl TaskListControl
        {
            get
            {
                // The constructor already creates the control, so this guard only matters if the
                // field is null; it keeps the getter from ever returning null.
                if (m_TaskListControl == null)
                {
                    m_TaskListControl = new TaskListControl();
                }
                return m_TaskListControl;
            }

        }
        private TaskListControl m_TaskListControl;
        #endregion

        #region Holding属性实现
        /// <summary>
        /// 是否暂停一切活动。（默认为false）
        /// </summary>
        public bool Holding
        {
            get
            {
                return m_holding;
            }

            set
            {
                m_holding = value;
            }
        }
        #endregion

        #region MemoryCount属性实现
        /// <summary>
        /// 当前缓冲空间中已下载及未保存到磁盘文件中的字节数。
        /// </summary>
        public long MemoryCount
        {
            get
            {
                return m_MemoryCount;
            }
        }
        #endregion

        #region TotalCount属性实现
        /// <summary>
        /// 所有任务的已下载字节数总数。
        /// </summary>
        public long TotalCount
        {
            get
            {
                return m_TotalCount;
            }
        }
        #endregion

        #region CurCount属性实现
        /// <summary>
        /// 当前管理器中所有任务的已下载字节数总数。
        /// （用于统计使用）
        /// </summary>
        public long CurCount
        {
            get
            {
                return m_CurCount;
            }

            set
            {
                // Only this counter can be set from outside, so a caller can reset it for
                // statistics without affecting MemoryCount or TotalCount.
                m_CurCount = value;
            }
        }
        #endregion

        #region TaskListFile属性实现
        /// <summary>
        /// 已加载任务列表信息文件的路径。
        /// </summary>
        public String TaskListFile
        {
            get
            {
                return m_TaskListFile;
            }
        }
        #endregion

        #endregion

        #region ===================== 构造函数 =====================
        /// <summary>
        /// 创建一个空的任务管理器实例。
        /// </summary>
        public DTaskMag()
        {
            // All collaborators are created here so Add and the event handlers can use the fields
            // without null checks; m_TaskListFile stays null, so Load and Save do nothing until a
            // path is given.
            m_TaskList = new List<DTask>();
            m_TaskDataList = new DTaskDataList();
            m_TaskListControl = new TaskListControl();
            m_EventProxy = new EventProxy();
        }

        /// <summary>
        /// 创建一个给定任务列表信息文件路径的任务管理器实例。
        /// </summary>
        /// <param name="taskListFileName">任务列表信息文件路径。</param>
        public DTaskMag(String taskListFileName)
            : this()
        {
            // Only stores the path; nothing is read until LoadTaskList() is called.
            m_TaskListFile = taskListFileName;
        }
        #endregion

        #region ===================== 一般方法 =====================
        /// <summary>
        /// 从任务列表文件中加载任务列表信息。
        /// </summary>
        /// <param name="taskListFileName">任务列表文件名（非空）</param>
        public void LoadTaskList(String taskListFileName)
        {
            // The stored path is replaced before loading, so passing null or an empty string
            // clears it and the load below then does nothing.
            m_TaskListFile = taskListFileName;
            LoadTaskList();
        }

        /// <summary>
        /// 用现有的文件名（m_TaskListFile）加载任务列表。
        /// </summary>
        public void LoadTaskList()
        {
            // A null or empty path is a silent no-op, while a missing file or bad XML throws out
            // of doLoadTaskList before TaskListInit runs.
            if (m_TaskListFile != null && m_TaskListFile.Length > 0)
            {
                doLoadTaskList(m_TaskListFile);
                // Runs after doLoadTaskList has already added each task to the control through
                // Add; TaskListInit rebuilds the control so it shows exactly the loaded tasks.
                TaskListInit();
            }
        }

        /// <summary>
        /// 初始化所有任务并刷新任务列表视图控件。
        /// </summary>
        private void TaskListInit()
        {
            // Clearing first drops entries from any earlier load, so the control ends up holding
            // only the tasks now in m_TaskList.
            this.TaskListControl.Clear();
            foreach (DTask task in this.m_TaskList)
            {
                // Tasks created by Add are already marked initialized, so for them this call
                // subscribes nothing and no handler is hooked twice.
                TaskInit(task);
                this.TaskListControl.AutoAdd(task);
            }
        }

        /// <summary>
        /// 把任务列表信息存入现有的任务信息文件中。
        /// </summary>
        public void SaveTaskList()
        {
            // Same no-op rule as LoadTaskList: with no stored path nothing is written and no error
            // is raised.
            if (m_TaskListFile != null && m_TaskListFile.Length > 0)
                doSaveTaskList(m_TaskListFile);
        }

        /// <summary>
        /// 把任务列表信息存入指定的任务信息文件中。
        /// </summary>
        /// <param name="taskListFileName">任务列表信息文件路径。</param>
        public void SaveTaskList(string taskListFileName)
        {
            // The stored path changes before saving, so it keeps the new value even if the write
            // then throws.
            m_TaskListFile = taskListFileName;
            SaveTaskList();
        }

        /// <summary>
        /// 执行保存任务列表信息的操作。
        /// </summary>
        /// <param name="fileName">任务列表信息文件名。</param>
        protected internal void doSaveTaskList(string fileName)
        {
            // The serializer is built outside the lock; only the file write below is serialized.
            XmlSerializer serializer = new XmlSerializer(typeof(DTaskDataList));
            // Several handlers call SaveTaskList, so this lock keeps concurrent callers on this
            // instance from writing the list file at the same time.
            Monitor.Enter(m_taskListFileLock);
            try
            {
                // FileMode.Create makes a new file or truncates an existing one, so each save
                // replaces the whole list file.
                using (FileStream myFileStream = new FileStream(fileName, FileMode.Create))
                {
                    serializer.Serialize(myFileStream, this.m_TaskDataList);
                }
            }
            finally
            {
                // Exiting in finally releases the lock even when opening the file or serializing
                // throws.
                Monitor.Exit(m_taskListFileLock);
            }
        }

        /// <summary>
        /// 执行加载任务列表信息文件的操作。
        /// </summary>
        /// <param name="fileName">任务列表信息文件名。</param>
        protected internal void doLoadTaskList(string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(DTaskDataList));
            // FileShare.Read lets other readers open the file at the same time; a missing file
            // throws FileNotFoundException to the caller.
            using (FileStream myFileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The data list is replaced only after Deserialize succeeds, so on failure both
                // m_TaskDataList and m_TaskList keep their old contents.
                m_TaskDataList = (DTaskDataList)serializer.Deserialize(myFileStream);
            }
            // The loaded list replaces the tasks of an earlier load, and one new DTask is added per
            // loaded entry.
            this.m_TaskList.Clear();
            foreach (DTaskData taskData in this.m_TaskDataList.TaskDataList)
            {
                // Add's Contains check keeps entries from being appended a second time to the list
                // just deserialized, and each entry gets a new DTask with its events hooked.
                this.Add(taskData);
            }
        }

        /// <summary>
        /// 保存一个任务信息到其配置文件中。
        /// </summary>
        /// <param name="task">任务。</param>
        public void SaveTask(DTask task)
        {
            // Uses m_taskFileLock rather than the list-file lock, so writing a task file and
            // writing the list file do not wait on each other.
            XmlSerializer serializer = new XmlSerializer(typeof(DTaskData));
            Monitor.Enter(m_taskFileLock);
            try
            {
                // The target path comes from the task itself, and FileMode.Create overwrites any
                // earlier version of that file.
                using (FileStream myFileStream = new FileStream(task.ConfigFileName, FileMode.Create))
                {
                    serializer.Serialize(myFileStream, task.TaskData);
                }
            }
            finally
            {
                Monitor.Exit(m_taskFileLock);
            }
        }

        /// <summary>
        /// 从指定的文件中加载一个任务。
        /// </summary>
        /// <param name="filename">任务配置信息文件路径。</param>
        /// <returns>一个任务实例。</returns>
        public DTask LoadTask(string filename)
        {
            // Any exception, from a missing file, bad XML or the DTask constructor, is swallowed
            // and null is returned; the task returned is neither added to TaskList nor passed
            // through TaskInit.
            DTask ret = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DTaskData));
                using (FileStream myFileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    ret = new DTask(this, (DTaskData)serializer.Deserialize(myFileStream));
                }
                return ret;
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Like LoadTask but returns only the deserialized DTaskData, which can then be passed to
        /// Add; any failure is swallowed and yields null.
        /// </summary>
        public DTaskData LoadTaskData(string filename)
        {
            DTaskData ret = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DTaskData));
                using (FileStream myFileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    ret = (DTaskData)serializer.Deserialize(myFileStream);
                }
                return ret;
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// 把任务列表中列出的所有任务信息保存到磁盘文件中。
        /// </summary>
        public void WriteToFiles()
        {
            // Tasks are flushed in list order; an exception from one task's WriteToFile stops the
            // loop, so later tasks are not flushed.
            foreach (DTask task in this.m_TaskList)
            {
                task.WriteToFile();
            }
        }

        /// <summary>
        /// 添加一个新任务。
        /// </summary>
        /// <param name="taskData">新任务的任务信息。</param>
        public void Add(DTaskData taskData)
        {
            // A new DTask is built on every call, even when taskData is already listed; calling
            // Add twice with the same data gives two tasks but one data entry.
            DTask newTask = new DTask(this, taskData);
            this.TaskInit(newTask);
            // List.Contains compares with Equals, which keeps duplicates out of the saved list
            // when a loaded entry is re-added.
            if (!this.m_TaskDataList.TaskDataList.Contains(taskData))
                this.m_TaskDataList.TaskDataList.Add(taskData);
            this.m_TaskList.Add(newTask);
            // Uses the field directly; the constructor has already created the control, so it is
            // not null here.
            this.m_TaskListControl.AutoAdd(newTask);
        }

        private void TaskInit(DTask task)
        {
            // Only tasks owned by this manager and not yet initialized are hooked; setting
            // IsInitialized last stops a second call from subscribing again, which would, for
            // example, count each written 4096 bytes twice in onTaskWriteToMemoryStream.
            if (task.TaskMag.Equals(this) && !task.IsInitialized)
            {
                task.TaskCompleted +=
                    new EventHandler<DTaskEventArgs>(onTaskCompleted);
                task.TaskFailed +=
                    new EventHandler<DTaskEventArgs>(onTaskFailed);
                task.TaskStopped +=
                    new EventHandler<DTaskEventArgs>(onTaskStopped);
                task.TaskStarted +=
                    new EventHandler<DTaskEventArgs>(onTaskStarted);
                task.TaskAborted +=
                    new EventHandler<DTaskEventArgs>(onTaskAborted);
                task.TaskWriteToMemoryStream +=
                    new EventHandler<WriteToStreamEventArgs>(onTaskWriteToMemoryStream);
                task.TaskWriteToFileStream +=
                    new EventHandler<WriteToStreamEventArgs>(onTaskWriteToFileStream);
                task.TaskError +=
                    new EventHandler<TaskErrorEventArgs>(onTaskError);
                task.TaskStateChanged +=
                    new EventHandler<TaskStateChangedEventArgs>(onTaskStateChanged);
                task.TaskThreadInitialized +=
                    new EventHandler<TaskInitializedEventArgs>(onTaskThreadInitialized);
                task.IsInitialized = true;
            }
        }

        #endregion

        #region ===================== 事件 =====================

        #region TaskCompleted事件实现
        /// <summary>
        /// Private backing event; the public accessor below forwards to it, and the handlers check
        /// it for null before raising it.
        /// </summary>
        private event EventHandler<DTaskEventArgs> e_TaskCompleted;
        /// <summary>
        /// 当任务完成时发生。
        /// </summary>
        public event EventHandler<DTaskEventArgs> TaskCompleted
        {
            add
            {
                this.e_TaskCompleted += value;
            }
            remove
            {
                this.e_TaskCompleted -= value;
            }
        }
        #endregion

        #region TaskFailed事件实现
        private event EventHandler<DTaskEventArgs> e_TaskFailed;
        /// <summary>
        /// 当任务失败时发生。
        /// </summary>
        public event EventHandler<DTaskEventArgs> TaskFailed
        {
            add
            {
                this.e_TaskFailed += value;
            }
            remove
            {
                this.e_TaskFailed -= value;
            }
        }
        #endregion

        #region TaskStarted事件实现
        private event EventHandler<DTaskEventArgs> e_TaskStarted;
        /// <summary>
        /// 当任务开始时发生。
        /// </summary>
        public event EventHandler<DTaskEventArgs> TaskStarted
        {
            add
            {
                this.e_TaskStarted += value;
            }
            remove
            {
                this.e_TaskStarted -= value;
            }
        }
        #endregion

        #region TaskStopped事件实现
        private event EventHandler<DTaskEventArgs> e_TaskStopped;
        /// <summary>
        /// 当任务暂停后发生。
        /// </summary>
        public event EventHandler<DTaskEventArgs> TaskStopped
        {
            add
            {
                this.e_TaskStopped += value;
            }
            remove
            {
                this.e_TaskStopped -= value;
            }
        }
        #endregion

        #region TaskAborted事件实现
        private event EventHandler<DTaskEventArgs> e_TaskAborted;
        /// <summary>
        /// 当任务停止时发生（停止后任务将从管理器的列表中删除）。
        /// </summary>
        public event EventHandler<DTaskEventArgs> TaskAborted
        {
            add
            {
                this.e_TaskAborted += value;
            }
            remove
            {
                this.e_TaskAborted -= value;
            }
        }
        #endregion

        #region TaskError事件实现
        private event EventHandler<TaskErrorEventArgs> e_TaskError;
        public event EventHandler<TaskErrorEventArgs> TaskError
        {
            add
            {
                this.e_TaskError += value;
            }
            remove
            {
                this.e_TaskError -= value;
            }
        }
        #endregion

        #region TaskStateChanged事件实现
        private event EventHandler<TaskStateChangedEventArgs> e_TaskStateChanged;
        /// <summary>
        /// 当任务状态改变时发生。
        /// </summary>
        public event EventHandler<TaskStateChangedEventArgs> TaskStateChanged
        {
            add
            {
                this.e_TaskStateChanged += value;
            }
            remove
            {
                this.e_TaskStateChanged -= value;
            }
        }
        #endregion

        #region TaskInitialized事件实现
        private event EventHandler<TaskInitializedEventArgs> e_TaskInitialized;
        /// <summary>
        /// 当任务线程初始化完成时发生。
        /// </summary>
        public event EventHandler<TaskInitializedEventArgs> TaskInitialized
        {
            add
            {
                this.e_TaskInitialized += value;
            }
            remove
            {
                this.e_TaskInitialized -= value;
            }
        }
        #endregion


        private void onTaskWriteToFileStream(object sender, WriteToStreamEventArgs e)
        {
            // A flush moves bytes out of memory, so only the memory counter drops; CurCount and
            // TotalCount keep counting everything downloaded.
            this.m_MemoryCount -= e.Length;
            // Saves the list first and then the sender's own config file, so both files on disk
            // reflect the flush.
            this.SaveTaskList();
            this.SaveTask((DTask)sender);
        }

        private void onTaskWriteToMemoryStream(object sender, WriteToStreamEventArgs e)
        {
            // All three counters grow by the same length, but only m_MemoryCount shrinks on a
            // flush. For example, two 4096-byte writes and one 8192-byte flush leave MemoryCount
            // at 0 and TotalCount at 8192.
            this.m_CurCount += e.Length;
            this.m_MemoryCount += e.Length;
            this.m_TotalCount += e.Length;
        }

        private void onTaskCompleted(object sender, DTaskEventArgs e)
        {
            // A cancelled event is not passed on to subscribers, but FinishTask still runs for the
            // task either way.
            if (this.e_TaskCompleted != null && !e.Cancel)
            {
                this.e_TaskCompleted(sender, e);
            }
            this.m_TaskListControl.FinishTask((DTask)sender);
        }

        private void onTaskFailed(object sender, DTaskEventArgs e)
        {
            if (this.e_TaskFailed != null && !e.Cancel)
            {
                this.e_TaskFailed(sender, e);
            }
        }

        /// <summary>
        /// Internal, so other classes in the assembly can call it directly as well as through the
        /// task event.
        /// </summary>
        internal void onTaskError(object sender, TaskErrorEventArgs e)
        {
            // The failed worker thread is handed to the control even when no one subscribes to
            // TaskError.
            this.m_TaskListControl.AddWaitingWorkThread(e.ErrorThread);
            // Unlike the other handlers, this one has no Cancel check before raising the public
            // event.
            if (e_TaskError != null)
            {
                e_TaskError(sender, e);
            }
        }

        private void onTaskStarted(object sender, DTaskEventArgs e)
        {
            if (this.e_TaskStarted != null && !e.Cancel)
            {
                this.e_TaskStarted(sender, e);
            }
        }

        private void onTaskStopped(object sender, DTaskEventArgs e)
        {
            if (this.e_TaskStopped != null && !e.Cancel)
            {
                this.e_TaskStopped(sender, e);
            }
        }

        private void onTaskAborted(object sender, DTaskEventArgs e)
        {
            DTask task =
                (DTask)sender;
            // The task and its data are removed before, and regardless of, the Cancel check;
            // Cancel only suppresses the public event.
            this.m_TaskList.Remove(task);
            // Removing the data here keeps the aborted task out of the next saved task list.
            this.m_TaskDataList.TaskDataList.Remove(task.TaskData);
            if (this.e_TaskAborted != null && !e.Cancel)
            {
                this.e_TaskAborted(sender, e);
            }
        }

        private void onTaskStateChanged(object sender, TaskStateChangedEventArgs e)
        {
            if (this.e_TaskStateChanged != null && !e.Cancel)
            {
                this.e_TaskStateChanged(sender, e);
            }
            // The control is refreshed with the sender after every state change, even when the
            // public event was cancelled.
            this.m_TaskListControl.AutoAdd((DTask)sender);
        }

        private void onTaskThreadInitialized(object sender, TaskInitializedEventArgs e)
        {
            if (this.e_TaskInitialized != null)
            {
                // No Cancel check here, and the task list is saved after every thread
                // initialization whether or not anyone subscribes.
                this.e_TaskInitialized(sender, e);
            }
            this.SaveTaskList();
        }
        #endregion

        #region EventProxy
        internal EventProxy EventProxy
        {
            // Created once in the constructor, so all callers inside the assembly share one queue
            // per manager.
            get { return m_EventProxy; }
        }
        private EventProxy m_EventProxy;
        #endregion
    }

    /// <summary>
    /// Queue of deferred callbacks: AddEvent may be called from any thread, and DoEvents runs
    /// everything queued so far on the thread that calls it.
    /// </summary>
    internal class EventProxy
    {
        internal EventProxy()
        {
            m_EventList = new List<EventInvoke>();
        }
        private readonly object m_eventLock = new object();
        private List<EventInvoke> m_EventList;
        internal void DoEvents()
        {
            // Count is read without the lock as a quick exit; a callback added just after this
            // check runs on the next DoEvents call.
            if (m_EventList.Count > 0)
            {
                EventInvoke[] evtList;
                Monitor.Enter(m_eventLock);
                try
                {
                    // Swapping in a fresh list under the lock lets callbacks run outside it, so
                    // other threads can keep adding while this batch runs.
                    evtList = m_EventList.ToArray();
                    // Callbacks added while this batch runs go into the new list and wait for the
                    // next DoEvents call.
                    m_EventList = new List<EventInvoke>();
                }
                finally
                {
                    Monitor.Exit(m_eventLock);
                }

                if (evtList.Length != 0)
                {
                    for (int i = 0; i < evtList.Length; i++)
                    {
                        // Callbacks run in the order they were added; if one throws, the rest of
                        // this batch is not run and, having already been taken off the queue, is
                        // not retried.
                        evtList[i]();
                    }
                }
            }
        }

        /// <summary>
        /// Takes no arguments and returns nothing, so any state a callback needs must be captured
        /// when it is created.
        /// </summary>
        internal delegate void EventInvoke();

        internal void AddEvent(EventInvoke evt)
        {
            // The same lock as DoEvents, so an add cannot interleave with the swap of the list.
            Monitor.Enter(m_eventLock);
            try
            {
                this.m_EventList.Add(evt);
            }
            finally
            {
                Monitor.Exit(m_eventLock);
            }
        }
    }
}
