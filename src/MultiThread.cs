using System.Threading;

/// <summary>
/// A job run on a worker thread: Start runs ThreadFunction there, and Update, polled from the
/// main thread, calls OnFinished once when the job is done and then returns true.
/// </summary>
public abstract class MultiThread
{
    bool m_IsDone = false;
    readonly object m_Handle = new object();
    Thread m_Thread = null;

    public bool IsDone
    {
        get { lock (m_Handle) { return m_IsDone; } }
        set { lock (m_Handle) { m_IsDone = value; } }
    }

    public virtual void Start()
    {
        m_Thread = new Thread(Run);
        m_Thread.IsBackground = true;
        m_Thread.Start();
    }

    protected virtual void ThreadFunction() { }

    protected virtual void OnFinished() { }

    public virtual bool Update()
    {
        if (IsDone)
        {
            OnFinished();
            return true;
        }
        return false;
    }

    void Run()
    {
        ThreadFunction();
        IsDone = true;
    }
}
