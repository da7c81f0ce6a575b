/*
 * A ListView with one row per DTask, found through the task object stored in the row's Tag. Each
 * update refreshes the name, the size, the downloaded bytes and the state text. Calls from other
 * threads are moved to the UI thread. It also restarts a failed worker after that worker's wait,
 * using a background thread.
 */
using System.Threading;
using System.Windows.Forms;

namespace Setup
{
    /// <summary>
    /// 任务列表视图控件：每个任务一行，显示名称、大小、已下载与状态；
    /// 出错的工作线程等待后重新启动。调用来自工作线程。
    /// </summary>
    public class TaskListControl : ListView
    {
        private readonly object m_itemLock = new object();

        /// <summary>
        /// 任务不在列表中时添加，并刷新其显示
        /// </summary>
        public void AutoAdd(DTask task)
        {
            ShowTask(task, task.TaskState.ToString());
        }

        /// <summary>
        /// 标记任务已完成
        /// </summary>
        public void FinishTask(DTask task)
        {
            ShowTask(task, "完成");
        }

        private void ShowTask(DTask task, string state)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling worker until the row has been updated on the UI
                // thread.
                this.Invoke(new ShowTaskCallBack(ShowTask), task, state);
                return;
            }
            lock (m_itemLock)
            {
                ListViewItem item = null;
                // The loop always runs to the end, and ShowTask adds a row only when none carries
                // this task, so each task has one row.
                foreach (ListViewItem i in this.Items)
                {
                    if (i.Tag == task)
                        item = i;
                }
                if (item == null)
                {
                    // Four empty cells are created up front, so that SubItems 0 to 3 exist before
                    // they are filled.
                    item = new ListViewItem(new string[] { "", "", "", "" });
                    item.Tag = task;
                    this.Items.Add(item);
                }
                item.SubItems[0].Text = task.Name;
                item.SubItems[1].Text = task.Size.ToString();
                item.SubItems[2].Text = task.DownloadSize.ToString();
                item.SubItems[3].Text = state;
            }
        }

        /// <summary>
        /// 出错停止的工作线程，等待其Waittime后重新启动
        /// </summary>
        public void AddWaitingWorkThread(DTaskConfig dtc)
        {
            Thread thread = new Thread(delegate()
            {
                // Sleeps on its own thread so the caller returns at once. Waittime is passed
                // straight to Thread.Sleep.
                Thread.Sleep(dtc.Waittime);
                dtc.ReStart();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private delegate void ShowTaskCallBack(DTask task, string state);
    }
}
