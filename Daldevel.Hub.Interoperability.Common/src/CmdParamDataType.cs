/*
 * Only three distinct values exist, 0 to 2: String aliases Text, and three other names alias
 * TextPassword.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum CmdParamDataType : int
    {
        Unused = 0,
        Text = 1,
        String = Text,
        TextPassword = 2,
        PasswordValue = TextPassword,
        Protected = TextPassword,
        SecurelyStored = TextPassword,
    }
}
