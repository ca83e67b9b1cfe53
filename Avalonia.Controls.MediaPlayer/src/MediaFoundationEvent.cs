/*
 * Carries Media Foundation engine notifications to subscribers as EventArgs. The base type holds
 * only the event code. The error subtype adds a readable message, the engine error code, the raw
 * HRESULT and a details map that its constructor builds once.
 */
using System;
using System.Collections.Generic;

using Vortice.MediaFoundation;

internal class MediaEngineEventArgs : EventArgs
{
    private readonly MediaEngineEvent _mediaEngineEvent;

    public MediaEngineEventArgs(MediaEngineEvent mediaEngineEvent)
    {
        _mediaEngineEvent = mediaEngineEvent;
    }

    public MediaEngineEvent Event => _mediaEngineEvent;
}

internal class MediaEngineErrorEventArgs : MediaEngineEventArgs
{
    private readonly string _message;
    private readonly MediaEngineErr _errorCode;
    private readonly int _hresult;
    private readonly IReadOnlyDictionary<string, string?> _additionalData;

    public MediaEngineErrorEventArgs(
        MediaEngineEvent mediaEngineEvent,
        string message,
        MediaEngineErr errorCode,
        int hresult)
        : base(mediaEngineEvent)
    {
        _message = message;
        _errorCode = errorCode;
        _hresult = hresult;
        // Keys compare ordinally, and the HRESULT is written as eight uppercase hex digits: for
        // example, -1072889830 becomes C00D001A.
        _additionalData = new Dictionary<string, string?>(StringComparer.Ordinal)
        {
            [nameof(MediaEngineErr)] = errorCode.ToString(),
            ["HRESULT"] = hresult.ToString("X8")
        };
    }

    /// <summary>
    /// The new Event hides the base member, so through this type it returns the message string,
    /// while a MediaEngineEventArgs reference still yields the event code.
    /// </summary>
    public new string Event => _message;
    public MediaEngineErr Error => _errorCode;
    public int HResult => _hresult;
    public IReadOnlyDictionary<string, string?> Details => _additionalData;
}
