using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;

namespace Yargis
{
  /// <summary>
  /// Allows a non-main thread to Execute an action with respect
  /// to the XNA/MG game thread.
  /// 
  /// Since all XNA calls must run on the main thread, when an action thread needs to change the state
  /// of XNA, the thread can enqueue an Action to this object, which will run it on the main thread.
  /// </summary>
  public class Invoker
  {
    ConcurrentQueue<Action> tasks = new ConcurrentQueue<Action>();

    public Invoker()
    {

    }
    /// <summary>
    /// Gets the number of pending tasks on the tasks queue.
    /// </summary>
    public int Count
    {
      get
      {
        // This is a snapshot only: other threads may enqueue or dequeue right after it is read.
        return tasks.Count;
      }
    }

    /// <summary>
    /// Queues up an action to be called from the main thread.
    /// </summary>
    public void Invoke(Action task)
    {
      // Safe to call from any thread, because the queue is a concurrent collection. The task runs
      // later, on whichever thread calls Update.
      tasks.Enqueue(task);
    }// Invoke
    /// <summary>
    /// Executes all the actions queued up using Invoke()
    /// </summary>
    public void Update()
    {
      Action act;
      // An action queued while this loop is running is picked up in the same pass. If an action
      // throws, the loop stops and the remaining actions stay queued for the next Update.
      while (tasks.TryDequeue(out act))
      {
        act();
      }
    }
    /// <summary>
    /// Stops the current thread until the Main/event thread can 
    /// process the entire queue.
    /// </summary>
    public bool Wait()
    {
      // The marker action is queued behind every task already waiting. The queue runs in FIFO
      // order, so once the marker sets the event, every task queued before this call has already
      // run.
      ManualResetEvent markerRan = new ManualResetEvent(false);
      Invoke(() =>
      {
        markerRan.Set();
      });
      // There is no timeout, so this must not be called on the thread that runs Update. That
      // thread would block before it could run the marker, and the call would never return.
      return markerRan.WaitOne();

    }
    /// <summary>
    /// Stops the current thread until the Main/event thread can
    /// Execute the entire queue, or until 'timeoutMs' expires.
    /// </summary>
    public bool Wait(int timeoutMs)
    {
      ManualResetEvent markerRan = new ManualResetEvent(false);
      Invoke(() =>
      {
        markerRan.Set();
      });
      // Returns false if the timeout expires first. The marker stays queued and will still set the
      // event whenever Update next runs.
      return markerRan.WaitOne(timeoutMs);
    }
  }
}
