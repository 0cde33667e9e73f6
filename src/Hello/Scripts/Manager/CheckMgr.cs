/*
 * Computes MD5 hashes of files on one background worker thread and reports results on the main
 * thread. AddTask puts a path and its optional callbacks on a queue and signals an AutoResetEvent.
 * The worker wakes, empties the queue one entry at a time, hashes each file with
 * utils.GetMD5FromFile, and posts the begin and end callbacks through LoomMgr. Once the queue is
 * empty it posts the one-shot _AllFinish callback. Awake starts the thread, Stop drops pending
 * work, and OnDestroy ends the thread; every read or change of the queue happens under a lock on
 * the queue itself.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using System;

public class CheckMgr : TSubUnitySingleton<CheckMgr>
{
    /// <summary>
    /// One unit of work. _CB_Begin is posted with the path and _CB_End with the MD5 string, both on
    /// the main thread through LoomMgr.
    /// </summary>
    private class CheckEntry
    {
        public string _Path;
        public Action<object> _CB_Begin;
        public Action<object> _CB_End;
    }

    /// <summary>
    /// Shared by the calling thread and the worker; it doubles as its own lock object.
    /// </summary>
    private Queue<CheckEntry> _AllCheckEntries = new Queue<CheckEntry>();
    /// <summary>
    /// Created signaled, so the worker's first WaitOne returns at once and picks up anything queued
    /// before the thread ran. Several Set calls made before the worker waits again count as one
    /// wake-up, which is enough because one pass empties the whole queue.
    /// </summary>
    private AutoResetEvent _AutoEvent = new AutoResetEvent(true);
    private bool _bRun = false;
    private bool _bStop = false;
    private Thread _Thread;
    /// <summary>
    /// Taken with Interlocked.Exchange at the end of a pass, so each assignment fires at most once.
    /// If a pass ends while stopped, the callback is still cleared without being posted.
    /// </summary>
    public Action<object> _AllFinish;

    /// <summary>
    /// Guarded by _bRun, so repeated calls while the worker is running do not start a second
    /// thread.
    /// </summary>
    public void Init()
    {
        if (!_bRun)
        {
            _bRun = true;
            _bStop = false;
            _Thread = new Thread(ThreadTask);
            _Thread.Start();
        }
    }

    public void Done()
    {
        if (_bRun)
        {
            _Thread.Abort();
            _Thread = null;
            _bRun = false;
            _bStop = true;
        }
    }

    /// <summary>
    /// Clears the queue and makes the worker leave its current pass. A file already being hashed
    /// finishes hashing, but its end callback is skipped. The next AddTask clears the flag again
    /// through StartTask.
    /// </summary>
    public void Stop()
    {
        _bStop = true;
        lock (_AllCheckEntries)
        {
            _AllCheckEntries.Clear();
        }
    }

    public void ThreadTask()
    {
        while (_bRun)
        {
            try
            {
                // Blocks here between batches until StartTask signals the event.
                _AutoEvent.WaitOne();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                continue;
            }

            {
                // The count is read again after every entry, so entries added during a pass are
                // handled in that same pass.
                int count = 0;
                lock (_AllCheckEntries)
                {
                    count = _AllCheckEntries.Count;
                }
                while (count > 0)
                {
                    if (_bStop)
                        break;

                    CheckEntry entry = null;
                    lock (_AllCheckEntries)
                    {
                        try
                        {
                            // Dequeue on an empty queue throws InvalidOperationException. It is
                            // logged and the count refreshed instead of ending the thread.
                            entry = _AllCheckEntries.Dequeue();
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e);
                            lock (_AllCheckEntries)
                            {
                                count = _AllCheckEntries.Count;
                            }
                            continue;
                        }
                    }

                    try
                    {
                        if (_bStop)
                            break;
                        if (entry._CB_Begin != null)
                        {
                            TUnitySingleton<LoomMgr>.Ins.QueueOnMainThread(entry._CB_Begin, entry._Path);
                        }

                        // Hashing runs outside the lock, so AddTask is not held up while a file is
                        // being read.
                        string md5 = utils.GetMD5FromFile(entry._Path);
                        if (_bStop)
                            break;

                        if (entry._CB_End != null)
                        {
                            TUnitySingleton<LoomMgr>.Ins.QueueOnMainThread(entry._CB_End, md5);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one entry is logged and the loop moves on to the next
                        // entry.
                        Debug.Log(e);
                    }

                    lock (_AllCheckEntries)
                    {
                        count = _AllCheckEntries.Count;
                    }
                }

                {
                    Action<object> allFinish = Interlocked.Exchange(ref _AllFinish, null);
                    // A stop that happened during the pass suppresses the finish notification.
                    if (allFinish != null && !_bStop)
                    {
                        TUnitySingleton<LoomMgr>.Ins.QueueOnMainThread(allFinish, null);
                    }
                }
            }
        }
    }

    public void AddTask(string path, Action<object> cb_begin = null, Action<object> cb_end = null)
    {
        lock (_AllCheckEntries)
        {
            CheckEntry entry = new CheckEntry();
            entry._Path = path;
            entry._CB_Begin = cb_begin;
            entry._CB_End = cb_end;
            _AllCheckEntries.Enqueue(entry);
        }
        StartTask();
    }
    /// <summary>
    /// Clearing _bStop first lets new work run after an earlier Stop.
    /// </summary>
    public void StartTask()
    {
        _bStop = false;
        _AutoEvent.Set();
    }

    public override void Awake()
    {
        base.Awake();
        Init();
    }

    void OnDestroy()
    {
        Done();
    }
}
