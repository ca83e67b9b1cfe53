/*
 * Holds decoded AVSP reply values: resolution and platform, DVC mode, and video connect status.
 */
using System.Buffers.Binary;
using PririLix.Avocent.Video;

namespace PririLix.Avocent.Protocol.Avsp;

internal readonly record struct AvspResolutionResponse(
    ushort Width,
    ushort Height,
    AvspPlatformType Platform);

internal readonly record struct AvspDvcModeResponse(
    AvocentDvcMode Mode,
    bool ReferenceFrameRequested);

internal readonly record struct AvspVideoConnectStatus(byte Status)
{
    /// <summary>
    /// Only status byte zero counts as connected.
    /// </summary>
    internal bool IsConnected => Status is 0x00;
}
