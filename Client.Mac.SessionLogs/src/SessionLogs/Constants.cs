namespace SessionLogs
{
    /// <summary>
    /// The extensions of session files: logs and recordings, as the session logs manager lists them.
    /// </summary>
    public static class Constants
    {
        public const string LogFileExtension = "log";
        public const string RecordingFileExtension = "recording";
    }
}
