/*
 * Fills GTK combo boxes and images in editors with connections taken from the current data source
 * and global engines. Combo loaders append rows that pair a connection's full display name with
 * the Connection object to a ListStore model. Credential and OTP lists are filtered and sorted by
 * full name before they reach a combo. GetRootText picks the label for the tree's root, and the
 * bool picture helpers map a three-state value to an icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Image = Daldevel.Drawing.Image;

namespace Client.Helpers;

public static partial class UIHelper
{
    /// <summary>
    /// Builds the list shown in credential pickers: an optional prompt-on-connection placeholder,
    /// then every credential entry of the engine except the sealed-credential and NTLM-hash entry
    /// types. Entries whose seal is active are dropped unless includeSealedCredentials is set.
    /// </summary>
    public static IList<Connection> GetAvailableCredentials(ConnectionEngine engine, bool addPromptOnConnection = true, bool includeSealedCredentials = false)
    {
        var credentials = new List<Connection>();

        if (addPromptOnConnection)
        {
            var promptCredentials = ConnectionManager.CreateConnectionInstance(engine, ConnectionType.RDPConfigured, false, true);
            promptCredentials.ID = Guid.Empty;
            // The leading dashes sort ordinally ahead of names starting with a letter or digit, so
            // the placeholder usually stays on top after the sort below.
            promptCredentials.Name = "--- " + UIResources.lblPromptOnConnection + " ---";
            credentials.Add(promptCredentials);
        }

        engine.CredentialsAndCredentialDataEntries.Where(c => c.Credentials.CredentialType != CredentialResolverConnectionType.DataEntrySealedCredentials
                                                              && c.Credentials.CredentialType != CredentialResolverConnectionType.DataEntryNtlmHash
                                                              && (includeSealedCredentials || c.SealState != SealState.Active)).ForEach(credential => { credentials.Add(credential); });

        // Ordinal comparison sorts by character code and is case-sensitive, so "Zeta" comes before
        // "alpha".
        credentials.Sort((a, b) => string.Compare(a.GetNameFull(engine), b.GetNameFull(engine), StringComparison.Ordinal));

        return credentials;
    }

    public static List<Connection> GetAvailableOTPEntries(ConnectionEngine engine)
    {
        var credentials = new List<Connection>();

        // The user's vault engine is null when the data source has no private vault (ConnectionEngine.UserVaultEngine);
        // the editor's OTP page then lists no private entries.
        engine?.CredentialsAndCredentialDataEntries.Where(credential => credential.Credentials.CredentialType == CredentialResolverConnectionType.DataEntryTOTP).ForEach(credential =>
        {
            credentials.Add(credential);
        });

        // With a null engine the list stays empty and the sort has nothing to compare.
        credentials.Sort((a, b) => string.Compare(a.GetNameFull(engine), b.GetNameFull(engine),
            StringComparison.Ordinal));

        return credentials;
    }

    /// <summary>
    /// Picks the label for the tree's root node. With the data-source-name option off, it is the
    /// generic session-list label. Otherwise it starts from the data source's name, which is kept
    /// when the engine or source isn't ready or there is no root connection.
    /// </summary>
    public static string GetRootText(ConnectionEngine engine)
    {
        if (!OptionManager.Options.ShowDataSourceNameInTreeView)
            return UIResources.gbSessionList;

        BaseConnectionDataSource ds = engine.DataSource;
        string text = ds.Name;

        if (!engine.IsReadyOrOffline || !ds.IsReady)
            return text;

        Connection rootConnection = engine.HasRootConnection || ds.SupportDynamicRootCreation ? engine.RootConnection : null;
        if (rootConnection == null)
            return text;

        // A root that is unnamed or still carries the default name, in any casing, takes a
        // vault-based label; a root with its own name shows that name.
        if (string.Equals(rootConnection.Name, RootConnectionManager.DEFAULT_ROOT_NAME, StringComparison.OrdinalIgnoreCase) || String.IsNullOrEmpty(rootConnection.Name))
        {
            if (engine.IsNoneRepository)
            {
                text = UIResources.lblNoSharedVaultsAvailable;
            }
            else if (engine.Repository != null)
            {
                // The application option applies when it is set to anything but None; otherwise
                // the data source's setting decides.
                var defaultVaultRootLabel = OptionManager.Options.DefaultVaultRootLabel != VaultRootLabel.None ? OptionManager.Options.DefaultVaultRootLabel : engine.DataSourceSettings.DefaultVaultRootLabel;
                if (defaultVaultRootLabel == VaultRootLabel.DataSourceName)
                {
                    text = RepositoryManager.GetRepositoryName(engine);
                }
                else if (defaultVaultRootLabel != VaultRootLabel.VaultName)
                {
                    // For data source "Main" and vault "Ops" this gives "Main (Ops)"; a vault
                    // named with the default label, or unnamed, adds nothing.
                    if (engine.Repository.Name != UIResources.lblDefault && !string.IsNullOrEmpty(engine.Repository.Name))
                        text += " (" + engine.Repository.Name + ")";
                }
            }
        }
        else
        {
            text = rootConnection.Name;
        }

        return text;
    }

    /// <summary>
    /// Fills the combo with contacts of the given type. It takes the passed array, or the current
    /// data source's contacts, first and then the global contacts of that type. Nothing happens
    /// unless the combo's model is a ListStore.
    /// </summary>
    public static void LoadContactSessions(ComboBox combo, ConnectionEngine engine, Connection[] connections = null, ContactConnectionType filter = ContactConnectionType.None)
    {
        if (!(combo?.Model is ListStore store))
            return;

        store.Clear();
        if (connections == null)
            connections = EngineCurrencyManager.DataSourceEngine.Contacts;

        foreach (var c in connections)
        {
            // Only contacts whose type equals the filter are listed, so the default None filter
            // lists contacts of type None.
            if (c.MetaInformation.ContactType == filter)
                store.AppendValues(c.GetNameFull(engine), c);
        }

        connections = EngineCurrencyManager.GlobalEngine.GlobalContacts;
        connections = connections.Where(c => c.MetaInformation.ContactType == filter).ToArray();
        if (!connections.IsNullOrEmpty())
        {
            foreach (var c in connections)
            {
                store.AppendValues(c.GetNameFull(engine), c);
            }
        }
    }

    /// <summary>
    /// Replaces the combo's rows with the given connections or the available credentials. It then
    /// selects the first row, so the combo shows an entry whenever it has rows.
    /// </summary>
    public static void LoadCredentialSessions(ConnectionEngine engine, ComboBox combo, Connection[] connections = null, bool addPromptOnConnection = true, bool includeSealedCredentials = false)
    {
        if (!(combo?.Model is ListStore store))
            return;

        store.Clear();

        if (connections == null)
            connections = GetAvailableCredentials(engine, addPromptOnConnection, includeSealedCredentials).ToArray();

        foreach (var c in connections)
        {
            store.AppendValues(c.GetNameFull(engine), c);
        }

        if (combo.Model.GetIterFirst(out var iter))
            combo.SetActiveIter(iter);
    }

    /// <summary>
    /// Appends the data source's macro and script tools, followed by the global ones, and selects
    /// the one whose ID text equals selectedConnectionID. The store isn't cleared, so existing rows
    /// stay.
    /// </summary>
    public static void LoadMacroScriptTools(ConnectionEngine engine, ComboBox combo, string selectedConnectionID = null)
    {
        if (combo == null)
            return;

        var connections = EngineCurrencyManager.DataSourceEngine.MacroScriptTools.Concat(EngineCurrencyManager.GlobalEngine.GlobalMacroScriptTools).ToArray();

        var store = (ListStore)combo.Model;

        foreach (var connection in connections)
        {
            var iter = store.AppendValues(connection.GetNameFull(engine), connection);
            if (selectedConnectionID != null)
            {
                // IDs are compared as strings, so selectedConnectionID must use the Guid's default
                // text format.
                if (selectedConnectionID == connection.ID.ToString())
                    combo.SetActiveIter(iter);
            }
        }
    }

    /// <summary>
    /// Appends only JavaScript tools from both engines; like the macro loader, it keeps existing
    /// rows.
    /// </summary>
    public static void LoadJavaScriptSessions(ConnectionEngine engine, ComboBox combo)
    {
        var connections = EngineCurrencyManager.DataSourceEngine.MacroScriptTools.Concat(EngineCurrencyManager.GlobalEngine.GlobalMacroScriptTools).Where(c => c.Tools.ConnectionType == SessionToolConnectionType.JavaScript).ToArray();

        foreach (var c in connections)
        {
            ((ListStore)combo.Model).AppendValues(c.GetNameFull(engine), c);
        }
    }

    /// <summary>
    /// Replaces the combo's rows with the RDP connections from ConnectionManager when none are
    /// passed.
    /// </summary>
    public static void LoadRDPSessions(ConnectionEngine engine, ComboBox combo, Connection[] connections = null)
    {
        var model = combo?.Model;
        if (!(model is ListStore store))
            return;

        store.Clear();

        if (connections == null)
            connections = ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.RDPConfigured).ToArray();

        connections.ForEach(c =>
        {
            store.AppendValues(c.GetNameFull(engine), c);
        });
    }

    public static void SetBoolPicture(this Gtk.Image image, bool? value)
    {
        if (image == null)
            return;

        image.Pixbuf = (Gdk.Pixbuf)GetBoolPictureValue(value);
    }

    /// <summary>
    /// No value gives the information icon, true the green success icon and false the orange error
    /// icon.
    /// </summary>
    public static Image GetBoolPictureValue(bool? value)
    {
        if (!value.HasValue)
            return ImageResources.GetSvgSmallImage(SvgNames.Information, ImagePaletteType.DarkTheme);
        if (value.Value)
            return ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.DaldevelGreen);

        return ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.DaldevelOrange);
    }
}
