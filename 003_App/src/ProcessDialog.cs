/*
 * Wraps an external process for a dialog: it starts the process, closes the dialog when the
 * process exits, and lets an Abort command kill it.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

public sealed class ProcessDialog: ViewModelBase
{
    private Process process;
    private bool isCompleted;
    public ProcessDialog()
    {
    }



    public ICommand Abort
    {
        get { return new RelayCommand(new Action<object>(OnAbort)); }
    }

    private void OnAbort(object parameter)
    {
        
        StopProcess();

    }

    public void StopProcess()
    {

        if (this.process != null)
        {
            try
            {
                // Kill throws if the process has already exited or never started; that exception
                // is ignored, so Close and setting DialogResult still happen.
                process.Kill();
            }
            catch (Exception)
            { }
            finally { process.Close(); }
        }
        DialogResult = true;

    }

    public void StartProcess(Process process)
    {
        try
        {
            this.process = process;
            // Exited is raised only when EnableRaisingEvents is true, and attaching the handler
            // before Start means an immediate exit is not missed.
            this.process.EnableRaisingEvents = true;
            this.process.Exited += this.OnProcessExited;
            this.process.Start();
        }
        catch (Exception e)
        {
            ExceptionReporter.ReportException(e);
            this.StopProcess();
        }
    }

    public bool completed
    {
        get { return isCompleted; }
        set { isCompleted = value; }
    }

    private void OnProcessExited(object sender, EventArgs e)
    {
        completed = true;
        if (this.process != null) this.process.Close();
        DialogResult = true;

    }

}
