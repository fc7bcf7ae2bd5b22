/*
 * Holds a load-progress message, a flag for whether the loaded item was a model, and the time the
 * load took. The values are fixed by the constructors and exposed read-only.
 */
using System;
using System.Text;

public struct LoadStatusEventArgs
{
    StringBuilder _msg;
    TimeSpan _LoadTime;
    bool _IsModel;

    /// <summary>
    /// This overload keeps the caller's StringBuilder itself, so later edits to that builder show
    /// through Message.
    /// </summary>
    public LoadStatusEventArgs(StringBuilder msg, bool IsModel, TimeSpan LoadTime)
    {
        _msg = msg;
        _IsModel = IsModel;
        _LoadTime = LoadTime;
    }

    public LoadStatusEventArgs(string msg, bool IsModel, TimeSpan LoadTime)
    {
        _msg = new StringBuilder(msg);
        _IsModel = IsModel;
        _LoadTime = LoadTime;
    }

    public StringBuilder Message { get { return _msg; } }
    public TimeSpan LoadTime { get { return _LoadTime; } }
    public bool IsModel { get { return _IsModel; } }
}
