/*
 * Runs the application on an STA thread, reports any exception that escapes, and then rethrows it.
 */
using System;

internal sealed class Program
{
    [STAThread]
    private static void Main()
    {
        try
        {
            var app = new Views.DirectXSupport();
            app.InitializeComponent();
            app.Run();
        }
        catch (Exception ex)
        {
            ExceptionReporter.ReportException(ex);
            throw ex;
        }
    }
}
