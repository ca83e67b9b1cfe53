/*
 * Exposes session-recording decisions for one connection by passing each question on to static
 * managers: whether the connection is ready and supports recording, which recording mode and
 * target apply, and where the recording file goes. To find the file name, the code takes the first
 * recording data directory and adds the connection log ID as a subfolder. It creates that
 * subfolder if it is absent, then hands it to the file-name formatter. A failure at any of these
 * steps logs the problem, shows an error message and returns early. Instances keep no state, so
 * Get just returns a new one.
 */
using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager;

public class BusinessSessionRecordingParameters : IBusinessSessionRecordingParameters
{
    public static BusinessSessionRecordingParameters Get()
    {
        return new BusinessSessionRecordingParameters();
    }

    public bool IsReadyToOpen(Connection connection)
    {
        return ConnectionManager.IsReadyToOpen(connection);
    }

    /// <summary>
    /// A null connection reports no support instead of reaching the type lookup, which reads its
    /// type and subtype.
    /// </summary>
    public bool IsSessionRecordingSupported(Connection connection)
    {
        if (connection == null)
        {
            return false;
        }

        return ConnectionTypeManager.SupportSessionRecording(connection.ConnectionType, connection.ConnectionSubType);
    }

    public FormatFileNameResult ResolveSessionRecordingFileName(Connection connection, string connectionLogID, SessionRecordingType recordingType, SessionRecordingMode sessionRecordingMode)
    {
        FormatFileNameResult result = new();

        // Only the first directory is used, and an empty list stops the method before any path is
        // built.
        string[] dirs = FileManager.RecordingDataDirectories.ToArray();
        if (dirs.IsNullOrEmpty())
        {
            LogManager.LogDebug($"StartRecording: Unable to find recording directories.", DebugLevel.Error);
            UIManager.ShowErrorMessage(MsgResources.UnableToStartRecording);
            // On failure the result is marked cancelled only for the Disabled or
            // DisabledForSession modes. For any other mode it is returned with its default values.
            result.IsCancelled = sessionRecordingMode == SessionRecordingMode.Disabled || sessionRecordingMode == SessionRecordingMode.DisabledForSession;
            return result;
        }

        // Each connection log ID gets its own subfolder under the first recording directory.
        string recordingFolderPath = FileUtils.Combine(dirs[0], connectionLogID);

        if (string.IsNullOrWhiteSpace(recordingFolderPath))
        {
            LogManager.LogDebug($"StartRecording: Folder path is empty.", DebugLevel.Error);
            UIManager.ShowErrorMessage(MsgResources.UnableToStartRecording);
            result.IsCancelled = sessionRecordingMode == SessionRecordingMode.Disabled || sessionRecordingMode == SessionRecordingMode.DisabledForSession;
            return result;
        }

        // A failure to create the folder is caught and handled like the earlier failures.
        try
        {
            DirectoryInfo di = new(recordingFolderPath);

            if (!di.Exists)
            {
                di.Create();
            }
        }
        catch (Exception e)
        {
            LogManager.LogDebug(e);
            UIManager.ShowErrorMessage(MsgResources.UnableToStartRecording);
            result.IsCancelled = sessionRecordingMode == SessionRecordingMode.Disabled || sessionRecordingMode == SessionRecordingMode.DisabledForSession;
            return result;
        }

        return SessionRecordingManager.FormatFileName(recordingFolderPath, connection, connectionLogID, recordingType);
    }

    public SessionRecordingMode ResolveSessionRecordingMode(Connection connection)
    {
        // Mode and target are both resolved against the engine that EngineOrDefault picks for the
        // connection.
        return SessionRecordingManager.ResolveSessionRecordingMode(connection, EngineCurrencyManager.EngineOrDefault(connection));
    }

    public SessionRecordingTarget ResolveSessionRecordingTarget(Connection connection)
    {
        return SessionRecordingManager.ResolveSessionRecordingTarget(connection, EngineCurrencyManager.EngineOrDefault(connection));
    }
}
