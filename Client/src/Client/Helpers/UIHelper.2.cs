/*
 * Fills GTK combo boxes with connections from the application's engines and maps nullable booleans
 * to status icons. Several credential lists include a placeholder entry with ID Guid.Empty,
 * labelled with the prompt-on-connection text. The Load methods append rows of display name and
 * connection object to the combo's model, which is cast to a ListStore, so the model must be a
 * ListStore with those two columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Drawing = Daldevel.Drawing;

namespace Client.Helpers
{
    public static class UIHelper
    {
        /// <summary>
        /// Merges the placeholder with the data source's credential entries and sorts them all by
        /// ordinal comparison of GetNameFull. The placeholder is therefore not pinned to the top;
        /// its place depends on its full name compared with the others.
        /// </summary>
        public static List<Connection> GetAvailableCredentials()
        {
            List<Connection> credentials = new List<Connection>();

            Connection connectionOnDemand = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false, true);
            connectionOnDemand.ID = Guid.Empty;
            connectionOnDemand.Name = "--- " + UIResources.lblPromptOnConnection + " ---";
            credentials.Add(connectionOnDemand);

            EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries.ForEach(credential => { credentials.Add(credential); });
            credentials.Sort((a, b) => string.Compare(a.GetNameFull(), b.GetNameFull(), StringComparison.Ordinal));

            return credentials;
        }

        /// <summary>
        /// Same as GetAvailableCredentials, but reads the private connection engine.
        /// </summary>
        public static List<Connection> GetAvailablePersonalCredentials()
        {
            List<Connection> credentials = new List<Connection>();

            Connection connectionOnDemand = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false, true);
            connectionOnDemand.ID = Guid.Empty;
            connectionOnDemand.Name = "--- " + UIResources.lblPromptOnConnection + " ---";
            credentials.Add(connectionOnDemand);

            PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries.ForEach(credential => { credentials.Add(credential); });
            credentials.Sort((a, b) => string.Compare(a.GetNameFull(), b.GetNameFull(), StringComparison.Ordinal));

            return credentials;
        }

        /// <summary>
        /// Keeps only OTP credentials, adds no placeholder, and sorts with the culture-sensitive
        /// string CompareTo instead of ordinal comparison.
        /// </summary>
        public static List<Connection> GetAvailableOTPEntries(ConnectionEngine engine)
        {
            List<Connection> credentials = new List<Connection>();

            engine.CredentialsAndCredentialDataEntries.Where(credential => credential.Credentials.CredentialType == CredentialResolverConnectionType.OTP).ForEach(credential => { credentials.Add(credential); });
            credentials.Sort((a, b) => a.GetNameFull().CompareTo(b.GetNameFull()));

            return credentials;
        }

        /// <summary>
        /// Does nothing unless the combo has a ListStore model. Contacts from the given array, or
        /// the data source's contacts when none is given, come first, then the global contacts. The
        /// same type filter applies to both sources, and a null filter keeps every contact.
        /// </summary>
        public static void LoadContactSessions(ComboBox combo, Connection[] connections = null, ContactConnectionType? filter = null)
        {
            if (combo?.Model is not ListStore list)
                return;

            list.Clear();

            connections ??= EngineCurrencyManager.DataSourceEngine.Contacts;

            foreach (var c in connections)
            {
                if (filter != null && c.MetaInformation.ContactType != filter)
                    continue;
                list.AppendValues(c.GetNameFull(), c);
            }

            var emailConnections = EngineCurrencyManager.GlobalEngine.GlobalContacts;
            if (filter != null)
                emailConnections = emailConnections.Where(c => c.MetaInformation.ContactType == filter).ToArray();

            if (!ArrayUtils.IsNullOrEmpty(emailConnections))
                foreach (var c in emailConnections)
                {
                    list.AppendValues(c.GetNameFull(), c);
                }
        }

        public static void LoadCredentialSessions(ComboBox combo, Connection[] connections = null, bool addPromptOnConnection = true)
        {
            if (combo == null || EngineCurrencyManager.DataSourceEngine == null)
                return;

            if (combo.Model is not ListStore list)
                return;

            list.Clear();

            if (connections == null)
                connections = EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries;

            // Token and OP credentials are removed from whichever list is used.
            connections = connections?.Where(c => c.Credentials.CredentialType != CredentialResolverConnectionType.Token && c.Credentials.CredentialType != CredentialResolverConnectionType.OP).ToArray();
            if (connections == null)
                return;

            foreach (var c in connections)
            {
                list.AppendValues(c.GetNameFull(), c);
            }

            if (!addPromptOnConnection)
                return;

            // After the list is filled, the placeholder is inserted at position 0 and made the
            // active item. When addPromptOnConnection is false, no item is selected here.
            Connection connectionOnDemand = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.RDPConfigured, false);
            connectionOnDemand.ID = Guid.Empty;
            connectionOnDemand.Name = "--- " + UIResources.lblPromptOnConnection + " ---";
            TreeIter iterPromptOnConnection = list.InsertWithValues(0, connectionOnDemand.Name, connectionOnDemand);
            combo.SetActiveIter(iterPromptOnConnection);
        }

        /// <summary>
        /// Appends to the model without clearing it, so calling it twice lists each tool twice.
        /// Data source tools come before global ones. The item whose ID string equals
        /// selectedConnectionID becomes active, and a later match would replace an earlier one.
        /// </summary>
        public static void LoadMacroScriptTools(ComboBox combo, string selectedConnectionID = null)
        {
            if (combo == null)
                return;
            var lstScriptTools = EngineCurrencyManager.DataSourceEngine.MacroScriptTools.Concat(EngineCurrencyManager.GlobalEngine.GlobalMacroScriptTools).ToArray();

            var lstModel = (ListStore)combo.Model;
            foreach (var s in lstScriptTools)
            {
                var iter = lstModel.AppendValues(s.GetNameFull(), s);
                if (selectedConnectionID != null)
                {
                    if (selectedConnectionID == s.ID.ToString())
                        combo.SetActiveIter(iter);
                }
            }
        }

        /// <summary>
        /// Appends only JavaScript tools from both engines, without clearing the model or checking
        /// the combo for null.
        /// </summary>
        public static void LoadJavaScriptSessions(ComboBox combo)
        {
            var lstScriptTools = EngineCurrencyManager.DataSourceEngine.MacroScriptTools.Concat(EngineCurrencyManager.GlobalEngine.GlobalMacroScriptTools).Where(c => c.Tools.ConnectionType == SessionToolConnectionType.Javascript).ToArray();

            foreach (var s in lstScriptTools)
            {
                ((ListStore)combo.Model).AppendValues(s.GetNameFull(), s);
            }
        }

        /// <summary>
        /// Clears the list, then shows the given connections or, when none are given, every
        /// RDPConfigured connection the connection manager holds.
        /// </summary>
        public static void LoadRDPSessions(ComboBox combo, Connection[] connections = null)
        {
            if (combo?.Model is not ListStore list)
                return;

            list.Clear();
            connections ??= ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.RDPConfigured).ToArray();
            connections.ForEach(c => list.AppendValues(c.GetNameFull(), c));
        }



        public static void SetBoolPicture(this Image image, bool? value)
        {
            if (image == null)
                return;

            image.Pixbuf = (Gdk.Pixbuf)GetBoolPictureValue(value);
        }

        /// <summary>
        /// Null maps to the information icon, true to the success icon and false to the failure
        /// icon; SetBoolPicture casts the result to a Gdk Pixbuf.
        /// </summary>
        public static Drawing.Image GetBoolPictureValue(bool? value)
        {
            if (value == null)
                return ImageResources.StatusInformationSmall;

            return (bool)value ? ImageResources.StatusSuccessSmall : ImageResources.StatusFailSmall;
        }
    }
}
