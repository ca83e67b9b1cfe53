using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager;
/// <summary>
/// To use a image as a column.
/// </summary>
public class ImageColumnBinding : ColumnBinding
{
    /// <summary>
    /// Marks the image as taken from the connection ID.
    /// </summary>
    public bool FromConnectionID { get; set; }
    
}
