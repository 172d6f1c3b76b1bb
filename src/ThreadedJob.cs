/*
 * Runs ThreadFunction on a background thread. The caller polls Update, which runs OnFinished on
 * the caller's thread once the work is done.
 */
using System.Threading;

public class ThreadedJob
{
    private volatile bool isDone;

    public void Start()
    {
        isDone = false;
        var thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    public bool Update()
    {
        // Every call after the work is done runs OnFinished again, so polling should stop at the
        // first true.
        if (!isDone)
            return false;

        OnFinished();
        return true;
    }

    protected virtual void ThreadFunction()
    {
    }

    protected virtual void OnFinished()
    {
    }

    private void Run()
    {
        ThreadFunction();
        isDone = true;
    }
}
