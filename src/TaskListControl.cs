using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Setup
{
    /// <summary>
    /// 任务列表视图控件：每个任务一行，显示名称、大小、进度与状态；
    /// 出错的工作线程等待后重新启动。调用来自工作线程。
    /// </summary>
    public class TaskListControl : ListView
    {
        private readonly object m_itemLock = new object();
        private Dictionary<DTask, ListViewItem> m_Items = new Dictionary<DTask, ListViewItem>();

        public TaskListControl()
        {
            this.View = View.Details;
            this.Columns.Add("名称");
            this.Columns.Add("大小");
            this.Columns.Add("已下载");
            this.Columns.Add("状态");
        }

        /// <summary>
        /// 清空任务列表
        /// </summary>
        public new void Clear()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new NoArgCallBack(Clear));
                return;
            }
            lock (m_itemLock)
            {
                m_Items.Clear();
                this.Items.Clear();
            }
        }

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
                this.Invoke(new ShowTaskCallBack(ShowTask), task, state);
                return;
            }
            lock (m_itemLock)
            {
                ListViewItem item;
                if (!m_Items.TryGetValue(task, out item))
                {
                    item = new ListViewItem(new string[] { "", "", "", "" });
                    m_Items.Add(task, item);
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
                Thread.Sleep(dtc.Waittime);
                dtc.ReStart();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private delegate void NoArgCallBack();
        private delegate void ShowTaskCallBack(DTask task, string state);
    }
}
