/*
 * These are the states a download task reports. TaskListControl shows them through ToString, and
 * the tests wait for Completed.
 */
namespace Setup
{
    /// <summary>
    /// 下载任务的状态
    /// </summary>
    public enum DTaskState
    {
        Stopped,
        Waiting,
        Started,
        Completed,
        Failed,
        Aborted
    }
}
