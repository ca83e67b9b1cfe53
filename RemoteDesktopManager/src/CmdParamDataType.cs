using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum CmdParamDataType
    {
        /// <summary>
        /// Data kind of a command parameter; Secured marks values to be kept hidden.
        /// </summary>
        Unused,
        Text,
        Secured,
        String = Text,
        TextPassword = Secured,
        PasswordValue = TextPassword,
        Protected = TextPassword,
        SecurelyStored = TextPassword,
        None = Unused,
        Password = Secured,
        Undefined = Unused,
        NotSet = Unused,
        PlainText = Text,
        HiddenValue = Secured,
        Sensitive = Secured,
        // The kinds the GTK parameter editor shows in clear text.
        Number = 3,
        Boolean = 4,
        // Asked for when the entry opens (the GTK command line editor); it keeps no default.
        Prompt = 5,
    }
}
