using System.IO;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Turns a file path into whether that file exists (to enable a button once a chosen file is there).
    /// </summary>
    public class FileExistsTransformer : NSValueTransformer
    {
        public override NSObject TransformedValue(NSObject value)
        {
            var path = value?.ToString();
            return NSNumber.FromBoolean(!string.IsNullOrEmpty(path) && File.Exists(path));
        }
    }
}
