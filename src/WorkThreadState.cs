/*
 * States of a single task worker thread. There is no waiting or aborted state, unlike DTaskState.
 */
namespace Setup
{
    /// <summary>
    /// 任务工作线程的状态
    /// </summary>
    public enum WorkThreadState
    {
        Stopped,
        Started,
        Completed,
        Failed
    }
}
