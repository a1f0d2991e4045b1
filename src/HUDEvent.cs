using System;

public class HUDEvent
{
    private Action _delegate = new Action(() => { });

    public void SetDelegate(Action newDelegate)
    {
        _delegate = newDelegate;
    }

    public void RemoveDelegate(Action rDelegate)
    {
        _delegate -= rDelegate;
    }
    public void RemoveDelegates()
    {
        _delegate = new Action(() => { });
    }

    public void AddDelegate(Action newDelegate)
    {
        _delegate -= newDelegate;
        _delegate += newDelegate;
    }

    public void ToDo()
    {
        // Removing the last handler with -= leaves null, hence the check.
        if (_delegate != null) _delegate();
    }
}
