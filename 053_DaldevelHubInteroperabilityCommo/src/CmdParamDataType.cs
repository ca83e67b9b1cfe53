using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum CmdParamDataType : int
    {
        Unused = 0,
        Text = 1
    }
}
