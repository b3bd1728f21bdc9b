/*
 * The same as EventCallback, but every registered callback receives the dispatched value.
 */
using System;

public class EventCallback<T>
{
    protected Action<T> _callbacks;

    public void Register(Action<T> callback)
    {
        _callbacks += callback;
    }

    public void Unregister(Action<T> callback)
    {
        _callbacks -= callback;
    }

    public void Dispatch(T value)
    {
        _callbacks?.Invoke(value);
    }
}
