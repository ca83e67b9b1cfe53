namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Where the client program of an entry kind is installed: the setting that holds its path,
    /// its default path and file name, and where to download it.
    /// </summary>
    public class InstallationPathInfo
    {
        public InstallationPathInfo(string applicationName, object connectionType, string settingName, string defaultPath, string fileName, string description, string category, string downloadUrl, string svgName, bool isDirectory, bool isX86, bool isOptional, string key = null)
        {
            ApplicationName = applicationName;
            ConnectionType = connectionType;
            SettingName = settingName;
            DefaultPath = defaultPath;
            FileName = fileName;
            Description = description;
            Category = category;
            DownloadUrl = downloadUrl;
            SvgName = svgName;
            IsDirectory = isDirectory;
            IsX86 = isX86;
            IsOptional = isOptional;
            Key = key ?? applicationName;
        }

        public string ApplicationName { get; }
        public object ConnectionType { get; }
        public string SettingName { get; }
        public string DefaultPath { get; }
        public string FileName { get; }
        public string Description { get; }
        public string Category { get; }
        public string DownloadUrl { get; }
        public string SvgName { get; }
        public bool IsDirectory { get; }
        public bool IsX86 { get; }
        public bool IsOptional { get; }
        public string Key { get; }
        /// <summary>The application names the client is looked for by, the first found taken.</summary>
        public string[] CheckFileNames { get; init; }
    }
}
