/*
 * Shows an exception in one error dialog, with its message and, as detail text, the inner
 * exception followed by the stack trace; either part is left out when absent.
 */
using System;

public static class ExceptionReporter
{
    public static void ReportException(Exception ex)
    {
        string innerExceptionStr = ex.InnerException == null ? string.Empty : ex.InnerException.ToString() + Environment.NewLine;
        string messageStr = string.IsNullOrEmpty(ex.Message) ? string.Empty : ex.Message;
        if (ex.StackTrace != null)
        {
            innerExceptionStr += Environment.NewLine + ex.StackTrace.ToString();
        }

        MessageBoxHelper.ShowMessage("Application encountered an error:", "Error:",
            messageStr, innerExceptionStr, true);
    }
}
