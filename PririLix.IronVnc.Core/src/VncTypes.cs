/*
 * Immutable value records that describe remote directory entries, drives, and the start, progress
 * and command results of file transfers.
 */
namespace PririLix.IronVnc.Core;

/// <summary>
/// Size and LastModified are nullable, so a missing value stays distinct from zero or any real
/// time.
/// </summary>
public readonly record struct VncRemoteItem(string Name, bool IsDirectory, ulong? Size, DateTimeOffset? LastModified);

public readonly record struct VncRemoteDrive(string Letter, VncDriveKind Kind);

public readonly record struct VncFileTransferStart(string FileName, long Size, VncFileTransferDirection Direction);

public readonly record struct VncFileTransferProgress(long BytesTransferred, long TotalBytes);

public readonly record struct VncFileTransferCommandResult(VncFileTransferCommand Command, string? Item, bool Succeeded);

public readonly record struct VncRemoteDirectoryListing(string? Path, IReadOnlyList<VncRemoteItem> Entries);
