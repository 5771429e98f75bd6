using System;
using System.Threading;
using System.Threading.Tasks;

namespace Views
{
    /// <summary>
    /// Runs long work (rendering a map for export) away from the window's thread. The work gets a
    /// thread of its own in a single-threaded apartment, because it builds WPF visuals.
    /// </summary>
    public static class BackgroundRunner
    {
        /// <summary>
        /// Completes when the work ends; an exception from the work faults the task.
        /// </summary>
        public static Task Run(Action work)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            Thread thread = new Thread(() =>
            {
                try
                {
                    work();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return done.Task;
        }
    }
}
