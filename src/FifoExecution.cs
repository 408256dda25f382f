/*
 * Runs queued callbacks one at a time on the thread pool, in the order they were queued, each
 * under the execution context captured when it was queued. A flag read and written under a lock on
 * the queue keeps only one drain loop scheduled or running at a time.
 */
using System.Collections.Generic;
using System.Threading;

namespace DalveVo
{
  class FifoWorkItem
  {
    public WaitCallback Callback;
    public object CallbackParam;
    public ExecutionContext Context;

    // "inlined ContextCallback delegate" cached and reused rather than allocated on each ExecutionContext.Run.
    private static ContextCallback _contextCallback = (object s) =>
    {
      // The work item itself is the state, so one static delegate serves every item.
      FifoWorkItem item = (FifoWorkItem)s;
      item.Callback(item.CallbackParam);
    };
    public void Execute()
    {
      if (Context != null)
      {
        ExecutionContext.Run(Context, _contextCallback, this);
      }
      else
      {
        Callback(CallbackParam);
      }
    }
  }

  // Class to send/queue callbacks and get them back on the same thread and in fifo order
  class FifoExecution
  {
    private Queue<FifoWorkItem> _workItems = new Queue<FifoWorkItem>();
    /// <summary>
    /// This is true from scheduling a drain until that drain finds the queue empty.
    /// </summary>
    private bool _delegateQueuedOrRunning = false;

    // Copied internally from System/Threading/ThreadPool
    public void QueueUserWorkItem(WaitCallback callback, object cbParam)
    {
      FifoWorkItem workitem = new FifoWorkItem()
      {
        Callback = callback,
        CallbackParam = cbParam,
        Context = ExecutionContext.Capture(),
      };

      lock (_workItems)
      {
        _workItems.Enqueue(workitem);

        if (!_delegateQueuedOrRunning)
        {
          _delegateQueuedOrRunning = true;
          ThreadPool.QueueUserWorkItem(ProcessQueuedItems, null);
        }
      }
    }

    // Copied internally from System/Threading/ThreadPool
    private void ProcessQueuedItems(object ignored)
    {
      while (true)
      {
        FifoWorkItem workItem = null;
        lock (_workItems)
        {
          // The flag is cleared under the same lock as the emptiness check. A racing enqueue
          // therefore either lands before the check and is drained, or sees false and schedules a
          // new drain.
          if (_workItems.Count == 0)
          {
            _delegateQueuedOrRunning = false;
            break;
          }

          workItem = _workItems.Dequeue();
        }

        try
        {
          // The callback runs outside the lock, so it can queue more items without blocking.
          workItem.Execute();
        }
        catch
        {
          // A new drain is scheduled before rethrowing, and the flag stays true, so the remaining
          // items still run.
          ThreadPool.QueueUserWorkItem(ProcessQueuedItems, null);
          throw;
        }
      }
    }
  }
}
