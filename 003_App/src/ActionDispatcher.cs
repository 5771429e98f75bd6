using System;
using System.Threading.Tasks;

/// <summary>
/// Runs queued work (database writes of map layers) one task after another on a background
/// thread, in the order queued, so the map does not wait for the database.
/// </summary>
public static class ActionDispatcher
{
    private static readonly object queueLock = new object();
    private static Task lastTask = Task.FromResult(0);

    /// <summary>
    /// A task that fails does not stop the ones queued after it.
    /// </summary>
    public static Task QueueUserInteractiveTask(Action action)
    {
        lock (queueLock)
        {
            lastTask = lastTask.ContinueWith(_ => action(), TaskScheduler.Default);
            return lastTask;
        }
    }

    /// <summary>
    /// Runs the action after everything queued before it and waits for it.
    /// </summary>
    public static void Invoke(Action action)
    {
        QueueUserInteractiveTask(action).Wait();
    }
}
