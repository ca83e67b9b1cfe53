/*
 * Records, in two separate static tables, which Session property names the connection loader
 * handles and the value kind of each: String, StringArray, Bool, Int or Enum. Each Initialize
 * method fills one table with name and type pairs and reads nothing back, so the tables hold none
 * of these entries until the methods run.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        #region Initialization

        /// <summary>
        /// Fills the first table with credential and identity fields; nameof(Session.Comment)
        /// yields just "Comment", so renaming a Session property also changes the stored key.
        /// </summary>
        private static void InitializeConnectionProperties()
        {
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.Comment), ConnectionLoaderPropertyType.String);
            // Color is the only StringArray entry in either table.
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.Color), ConnectionLoaderPropertyType.StringArray);
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.CredentialConnectionName), ConnectionLoaderPropertyType.String);
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.CredentialConnectionId), ConnectionLoaderPropertyType.String);
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.ConnectionId), ConnectionLoaderPropertyType.String);
            // nameof(Type) yields the plain text "Type" and is not tied to a Session member, so
            // renaming a property on Session would not update this key.
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Type), ConnectionLoaderPropertyType.String);
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.CredentialGenericUserValue), ConnectionLoaderPropertyType.String);
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.CredentialType), ConnectionLoaderPropertyType.String);
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.CredentialExternalValuePath), ConnectionLoaderPropertyType.String);
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.CredentialTokenPassword), ConnectionLoaderPropertyType.Bool);
            c111bb6e67dcd74de0f58712261f186ac.Add(nameof(Session.CredentialsTokenHost), ConnectionLoaderPropertyType.String);
        }

        /// <summary>
        /// Fills the second table with connection state and display fields; ConnectionId, Type and
        /// CredentialType also appear in the first table, so the two tables share those names.
        /// </summary>
        private static void InitializeGeneralProperties()
        {
            // ConnexionStatus is the only Enum entry, and nameof keeps its key spelled exactly as
            // the Session property is declared.
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.ConnexionStatus), ConnectionLoaderPropertyType.Enum);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.Connected), ConnectionLoaderPropertyType.Bool);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.CaptureWindow), ConnectionLoaderPropertyType.Bool);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.ConnectionId), ConnectionLoaderPropertyType.String);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Type), ConnectionLoaderPropertyType.String);
            // Port is the only Int entry in either table.
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.Port), ConnectionLoaderPropertyType.Int);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.CredentialType), ConnectionLoaderPropertyType.String);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.Url), ConnectionLoaderPropertyType.String);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.VirtualConsole), ConnectionLoaderPropertyType.Bool);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.FolderName), ConnectionLoaderPropertyType.String);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.FileNameWithExtraParams), ConnectionLoaderPropertyType.Bool);
            cfbfea862633dfe0bf49931c4fc953505.Add(nameof(Session.VaultId), ConnectionLoaderPropertyType.String);
        }

        #endregion

    }
}
