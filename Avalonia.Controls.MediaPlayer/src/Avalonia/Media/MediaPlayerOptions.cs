/*
 * Groups per-backend option records with an optional log callback; every member is nullable and
 * starts unset, so callers set only what they need.
 */
using System;

namespace Avalonia.Media;

public record MediaPlayerOptions
{
    public AvFoundationMediaPlayerOptions? AvFoundationOptions { get; set; }

    public MFMediaPlayerOptions? MFMediaPlayerOptions { get; set; }

    public Action<MediaPlayerLogEntry>? LogSink { get; set; }

    public VlcMediaPlayerOptions? VlcOptions { get; set; }
}
