/*
 * Wraps a multicast Action: registering the same callback twice makes it run twice, and Dispatch
 * with no callbacks registered does nothing.
 */
using System;

public class EventCallback
{
    protected Action _callbacks;

    public void Register(Action callback)
    {
        _callbacks += callback;
    }

    public void Unregister(Action callback)
    {
        _callbacks -= callback;
    }

    public void Dispatch()
    {
        _callbacks?.Invoke();
    }
}
