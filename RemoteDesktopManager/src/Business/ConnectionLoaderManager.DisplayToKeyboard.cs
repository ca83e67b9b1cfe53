/*
 * Registers connection property names from the display settings through the keyboard shortcuts,
 * tagging each one with a ConnectionLoaderPropertyType of String, Int, Bool or Enum. It does this
 * by adding name and type pairs to the static collection c445e8d24a49144b95b3f52d1ecaba08a, and
 * the one method here only writes to that collection and returns nothing.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Makes one Add call per property, in the order written. It does no check of its own
        /// before each Add, so calling it a second time passes every name to Add again.
        /// </summary>
        private static void RegisterDisplayToKeyboardPropertyTypes()
        {
            // Both colour entries are tagged Enum rather than String, so each is typed as an
            // enumeration value.
            c445e8d24a49144b95b3f52d1ecaba08a.Add("DisplayBackgroundColor", ConnectionLoaderPropertyType.Enum);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("DisplayForegroundColor", ConnectionLoaderPropertyType.Enum);
            // The three password character names differ only in their suffix (D, E or none), and
            // each is a separate key with its own Enum tag.
            c445e8d24a49144b95b3f52d1ecaba08a.Add("DisplayPasswordPasswordCharD", ConnectionLoaderPropertyType.Enum);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("DisplayPasswordPasswordCharE", ConnectionLoaderPropertyType.Enum);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("DisplayPasswordPasswordChar", ConnectionLoaderPropertyType.Enum);
            // The factor identifier is tagged String, its type identifier on the next line Enum,
            // and the validation mode after that Int.
            c445e8d24a49144b95b3f52d1ecaba08a.Add("DynamicAuthenticationFactorId", ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("DynamicAuthenticationFactorTypeId", ConnectionLoaderPropertyType.Enum);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("DynamicAuthenticationFactorValidationMode", ConnectionLoaderPropertyType.Int);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("DynamicConnectionFilePathSecured", ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("ErrorType", ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("ExecutionPath", ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("FirstRunAfterImport", ConnectionLoaderPropertyType.Int);
            // The detected-host, detected-username and proxy flags are all Bool, while the plain
            // Host entry below is a String key of its own.
            c445e8d24a49144b95b3f52d1ecaba08a.Add("HostDetectedHost", ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("HostDetectedUsername", ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("HostIsProxyAutoDetected", ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("Host", ConnectionLoaderPropertyType.String);
            // HttpHeaders is tagged Int, not String.
            c445e8d24a49144b95b3f52d1ecaba08a.Add("HttpHeaders", ConnectionLoaderPropertyType.Int);
            // Id is tagged Enum rather than String.
            c445e8d24a49144b95b3f52d1ecaba08a.Add("Id", ConnectionLoaderPropertyType.Enum);
            // From here to the keyboard entries, each key is the string that
            // A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c returns for
            // the given integer. Searching the source for a property's text will not find these
            // entries, and changing one means changing its integer argument or its tag rather than
            // a literal.
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(143811), ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(145932), ConnectionLoaderPropertyType.Enum);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(172397), ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(172414), ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(172443), ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(172456), ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(146341), ConnectionLoaderPropertyType.String);
            // This call-derived key is tagged Int, one of only two in this run with that type; the
            // other is the 172360 entry.
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(60925), ConnectionLoaderPropertyType.Int);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(145963), ConnectionLoaderPropertyType.Enum);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(144138), ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(146029), ConnectionLoaderPropertyType.Enum);
            // This entry and the 145703 entry are the only Bool tags among the call-derived keys.
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(145662), ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(112491), ConnectionLoaderPropertyType.String);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(145703), ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(146066), ConnectionLoaderPropertyType.Enum);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(172360), ConnectionLoaderPropertyType.Int);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(172292), ConnectionLoaderPropertyType.Enum);
            c445e8d24a49144b95b3f52d1ecaba08a.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(146099), ConnectionLoaderPropertyType.Enum);
            // From here through the Alt key, each keyboard shortcut name is tagged Bool, giving
            // one on/off flag per name.
            c445e8d24a49144b95b3f52d1ecaba08a.Add("KeyboardShortcutsSendRWinKey", ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("KeyboardShortcutsSendShiftCtrlEscKey", ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("KeyboardShortcutsSendShiftKey", ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("KeyboardShortcutsSendTabKey", ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("KeyboardShortcutsSendCtrlKey", ConnectionLoaderPropertyType.Bool);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("KeyboardShortcutsSendAltKey", ConnectionLoaderPropertyType.Bool);
            // The Alt+F4, Alt+Tab and three-state Tab combination entries are tagged Enum, not
            // Bool like the keys above, so each takes one of several values instead of a single
            // flag.
            c445e8d24a49144b95b3f52d1ecaba08a.Add("KeyboardShortcutsSendAltF4Key", ConnectionLoaderPropertyType.Enum);
            c445e8d24a49144b95b3f52d1ecaba08a.Add("KeyboardShortcutsSendAltTabKey", ConnectionLoaderPropertyType.Enum);
            // This is the last registration, so a new keyboard property would need another Add
            // with its name and tag.
            c445e8d24a49144b95b3f52d1ecaba08a.Add("KeyboardShortcutsSendTabKeyCombination3State", ConnectionLoaderPropertyType.Enum);
        }
    }
}
