/*
 * Lets worker code run on the thread pool and hand actions back to Unity's main thread. RunAsync
 * limits running pool tasks to _MaxThreads by blocking the caller. QueueOnMainThread adds items to
 * a locked list, and Update drains that list once per frame on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

//X C# 线程调用主线程
public class LoomMgr : TUnitySingleton<LoomMgr>
{
    /// <summary>
    /// Cap on concurrent RunAsync tasks; _NumThreads is compared against it.
    /// </summary>
    private int _MaxThreads = 8;
    private struct NoDelayedQueueItem
    {
        public Action<object> _Action;
        public object _Param;
    }

    /// <summary>
    /// Shared between any thread that queues and the main thread; every access that changes it
    /// holds a lock on this list.
    /// </summary>
    private List<NoDelayedQueueItem> _Actions = new List<NoDelayedQueueItem>();
    /// <summary>
    /// Main-thread-only buffer, so actions run outside the lock and may queue new actions without
    /// deadlocking.
    /// </summary>
    private List<NoDelayedQueueItem> _CurrentActions = new List<NoDelayedQueueItem>();
    private int _NumThreads;

    public void QueueOnMainThread(Action<object> action, object param)
    {
        lock (_Actions)
        {
            NoDelayedQueueItem p = new NoDelayedQueueItem { _Action = action, _Param = param };
            _Actions.Add(p);
        }
    }

    public void QueueOnMainThread(Action<object> action)
    {
        QueueOnMainThread(action, null);
    }

    public void RunAsync(Action<object> action, object param)
    {
        // Blocks the calling thread in 100 ms sleeps while 8 tasks are running, so calling this
        // from the main thread stalls the frame.
        while (_NumThreads >= _MaxThreads)
        {
            Thread.Sleep(100);
        }
        Interlocked.Increment(ref _NumThreads);
        NoDelayedQueueItem d = new NoDelayedQueueItem() { _Action = action, _Param = param };
        // The item is boxed into the WaitCallback state and unboxed in RunActionTask.
        ThreadPool.QueueUserWorkItem(new WaitCallback(RunActionTask), d);
    }

    //Thread pool task
    private void RunActionTask(object action)
    {
        // Any exception from the action is caught and dropped; the finally block still releases
        // the slot, so a failing task cannot permanently lower capacity.
        try
        {
            NoDelayedQueueItem a = (NoDelayedQueueItem)action;
            a._Action(a._Param);
        }
        catch
        {
        }

        finally
        {
            Interlocked.Decrement(ref _NumThreads);
        }
    }

    public override void Awake()
    {
        //X unity awake call
        base.Awake();
    }

    void Update()
    {
        //X in main thread call action
        if (_Actions.Count > 0)
        {

            // Swaps the pending items into _CurrentActions under the lock, then runs them after
            // the lock is released; items queued during this loop run next frame.
            lock (_Actions)
            {
                _CurrentActions.Clear();
                _CurrentActions.AddRange(_Actions);
                _Actions.Clear();
            }
            for (int i = 0; i < _CurrentActions.Count; i++)
            {
                _CurrentActions[i]._Action(_CurrentActions[i]._Param);
            }
        }
    }


}
