using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// A Royal TS document of the first file format, as read by RoyalTSImporter: its categories, each holding its
    /// connections. Level tells how the file's passwords are protected. All values stay the strings read.
    /// </summary>
    [Serializable]
    [XmlRoot("RTSDocument")]
    public class RTSDocument
    {
        [XmlArrayItem("RTSCategory")]
        public RTSDocumentCategoriesRTSCategory[] Categories { get; set; }

        public string Level { get; set; }
    }

    [Serializable]
    public class RTSDocumentCategoriesRTSCategory
    {
        public string CategoryName { get; set; }

        [XmlArrayItem("RTSConnection")]
        public RTSDocumentCategoriesRTSCategoryConnectionsRTSConnection[] Connections { get; set; }
    }

    [Serializable]
    public class RTSDocumentCategoriesRTSCategoryConnectionsRTSConnection
    {
        public string AllowThemes { get; set; }
        public string AllowWallpaper { get; set; }
        public string AudioSetting { get; set; }
        public string AutoExpand { get; set; }
        public string BitmapCaching { get; set; }
        public string ColorDepth { get; set; }
        public string ConnectionName { get; set; }
        public string ConnectToConsole { get; set; }
        public string Description { get; set; }
        public string DesktopComposition { get; set; }
        public string DesktopHeight { get; set; }
        public string DesktopWidth { get; set; }
        public string Domain { get; set; }
        public string EnableWindowsKeys { get; set; }
        public string ExternalWindow { get; set; }
        public string FontSmoothing { get; set; }
        public string Host { get; set; }
        public string PhysicalAddress { get; set; }
        public string RdpPort { get; set; }
        public string RedirectDisks { get; set; }
        public string RedirectPorts { get; set; }
        public string RedirectPrinters { get; set; }
        public string RedirectSmartCard { get; set; }
        public string SavedPassword { get; set; }
        public string SmartSize { get; set; }
        public string StartProgram { get; set; }
        public string User { get; set; }
        public string WorkDir { get; set; }
    }
}
