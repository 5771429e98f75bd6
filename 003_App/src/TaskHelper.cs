/*
 * Provides a cancellable delay built from a threading Timer and a TaskCompletionSource. Per call,
 * a DelayState holds the timer, the completion source and the token registration. The timer
 * callback disposes the registration and the timer, while cancellation disposes only the timer.
 * The Try methods make a second attempt to finish the task a no-op.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public static class TaskHelper
{
	/// <summary>
	/// One shared, already-finished task is returned for every zero delay.
	/// </summary>
	private static readonly Task CompletedTask = CreateCompletedTask();

	private static readonly Task CanceledTask = CreateCanceledTask();

	public static Task Delay(int millisecondsDelay, CancellationToken cancellationToken)
	{
		DelayState state = new DelayState();
		// The value -1 means no timeout: the timer never fires, so the task finishes only on
		// cancellation. Values below -1 throw.
		if (millisecondsDelay < -1)
		{
			throw new ArgumentOutOfRangeException(StringTable.Lookup(303953927), StringTable.Lookup(303953938));
		}
		if (cancellationToken.IsCancellationRequested)
		{
			return CanceledTask;
		}
		if (millisecondsDelay == 0)
		{
			return CompletedTask;
		}
		state.completionSource = new TaskCompletionSource<object>();
		state.registration = default(CancellationTokenRegistration);
		// With only a callback, the Timer passes itself as the callback state, which
		// OnTimerElapsed casts and disposes. The timer does not run until Change is called.
		state.timer = new Timer(state.OnTimerElapsed);
		if (cancellationToken.CanBeCanceled)
		{
			state.registration = cancellationToken.Register(state.OnCanceled);
		}
		// A period of -1 makes the timer fire once after the delay.
		state.timer.Change(millisecondsDelay, -1);
		return state.completionSource.Task;
	}

	private static Task CreateCanceledTask()
	{
		TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();
		taskCompletionSource.TrySetCanceled();
		return taskCompletionSource.Task;
	}

	private static Task CreateCompletedTask()
	{
		TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();
		taskCompletionSource.TrySetResult(null);
		return taskCompletionSource.Task;
	}

	private sealed class DelayState
	{
		public CancellationTokenRegistration registration;

		public TaskCompletionSource<object> completionSource;

		public Timer timer;

		internal void OnTimerElapsed(object state)
		{
			registration.Dispose();
			((Timer)state).Dispose();
			completionSource.TrySetResult(null);
		}

		internal void OnCanceled()
		{
			timer.Dispose();
			completionSource.TrySetCanceled();
		}
	}
}
