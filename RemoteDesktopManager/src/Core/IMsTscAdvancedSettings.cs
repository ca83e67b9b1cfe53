/*
 * Declares advanced RDP client settings: switches held as int values rather than bool, plus
 * keyboard layout, plugin DLL and icon file strings with an icon index.
 */
namespace Core
{
    public interface IMsTscAdvancedSettings
    {
        int Compress { get; set; }
        int BitmapPeristence { get; set; }
        int allowBackgroundInput { get; set; }
        string KeyBoardLayoutStr { get; set; }
        string PluginDlls { get; set; }
        string IconFile { get; set; }
        int IconIndex { get; set; }
        int ContainerHandledFullScreen { get; set; }
        int DisableRdpdr { get; set; }
    }
}
