/*
 * Two command-line mode enums, both with Default at 0 as the unset value, matching
 * AssetPropertyType member names.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum CommandLineCaptureOutputMode : int
    {
        Default = 0,
        File = 1
    }

    [AngularModelGenerator]
    public enum CommandLineExecutionMode : int
    {
        Default = 0,
        KeepOpen = 1,
        Capture = 2
    }
}
