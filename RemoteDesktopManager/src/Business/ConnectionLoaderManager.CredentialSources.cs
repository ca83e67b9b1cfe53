/*
 * Copies one XML element's value into a CredentialsConnection per call. Each method captures the
 * element name, consumes its text, compares the name with decoded constants and stores the parsed
 * text in the one matching property. A name that matches nothing is still consumed and leaves the
 * connection unchanged. The reader must be positioned on an element when a method is called.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	using System.Web;
	using System.Xml;
	using PasswordManagers.Common;

    /// <summary>Business object ConnectionLoaderManager</summary>
    public static partial class ConnectionLoaderManager
    {
        private static void LoadConnectionPasswordsFromSource(CredentialsConnection connection, XmlReader reader)
        {
            // The name is captured first because ReadElementContentAsString moves the reader past
            // the element, after which reader.Name would describe the next node.
            string name = reader.Name;
            // The content is read before any comparison, so even an unrecognised element is
            // consumed and the caller's read loop still advances.
            string elementText = reader.ReadElementContentAsString();
            // The branches are tried in order and at most one assignment happens; each integer
            // field is parsed by ParseInteger.
            if (name == StringDecoder.Decode(123454))
            {
                connection.AuthAnvilPasswordServerOrganizationID = ParseInteger(elementText);
            }
            else if (name == StringDecoder.Decode(115917))
            {
                connection.OTPTimeStep = ParseInteger(elementText);
            }
            else if (name == StringDecoder.Decode(123529))
            {
                connection.PassPortalPasswordClientID = ParseInteger(elementText);
            }
            else if (name == StringDecoder.Decode(123582))
            {
                connection.PassPortalPasswordID = ParseInteger(elementText);
            }
            else if (name == StringDecoder.Decode(123623))
            {
                connection.PasswordstatePasswordID = ParseInteger(elementText);
            }
            else if (name == StringDecoder.Decode(123670))
            {
                connection.PasswordstatePasswordListID = ParseInteger(elementText);
            }
            else if (name == StringDecoder.Decode(123725))
            {
                connection.PasswordstatePort = ParseInteger(elementText);
            }
            else if (name == StringDecoder.Decode(123760))
            {
                connection.PMProPort = ParseInteger(elementText);
            }
            else if (name == StringDecoder.Decode(123779))
            {
                connection.WebFillerPort = ParseInteger(elementText);
            }
        }

        private static void LoadStickyPasswordFromSource(CredentialsConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string elementText = reader.ReadElementContentAsString();
            if (name == StringDecoder.Decode(123806))
            {
                // This field takes ParseAccountId rather than ParseInteger.
                connection.StickyPasswordAccountId = ParseAccountId(elementText);
            }
        }

        private static void LoadHubCredentialFromSource(CredentialsConnection connection, XmlReader reader)
        {
            string name = reader.Name;
            string elementText = reader.ReadElementContentAsString();
            if (name == StringDecoder.Decode(123853))
            {
                // This identifier is parsed as a Guid by ParseGuid.
                connection.DaldevelHubCredentialID = ParseGuid(elementText);
            }
        }
    }
}
