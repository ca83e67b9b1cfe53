/*
 * Fills a GTK combo box with social login choices and maps the chosen row back onto a connection's
 * credential fields. LoadItems writes each row as four store values (display text, a
 * SocialLoginItem, a separator flag and an icon), so GetSelectedItem and the separator callback
 * read columns by index and the store must hold those columns in that order. Provider rows come
 * first, in enum order, followed by a separator and the web browser connections sorted by name.
 * The chosen item's Save sets either a provider or a linked website ID on the connection and
 * resets the other.
 */
using Daldevel.Drawing;
using Daldevel.Images;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings.Logins;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Managers;

/// <summary>
/// Base of the two row kinds: DisplayName is the text shown in the combo, and Save writes the
/// choice into a connection.
/// </summary>
internal abstract class SocialLoginItem
{
    public abstract string DisplayName { get; }

    public abstract void Save(Connection connection);
}

internal sealed class SocialLoginProviderItem(SocialLoginProvider provider) : SocialLoginItem
{
    public SocialLoginProvider Provider { get; } = provider;

    public override string DisplayName => LocalizationManager.GetEnumText(this.Provider);

    public override void Save(Connection connection)
    {
        // Picking a provider clears any linked website, so only one of the two credential sources
        // stays set.
        connection.CredentialSocialLoginProvider = this.Provider;
        connection.CredentialSocialLoginWebsiteConnectionID = string.Empty;
    }
}

internal sealed class SocialLoginWebsiteItem(Connection connection) : SocialLoginItem
{
    public Connection Connection { get; } = connection;

    public override string DisplayName => this.Connection.NameToString;

    public override void Save(Connection connection)
    {
        // This is the reverse of the provider item: the provider is reset to None, and the website
        // is stored as the linked connection's ID string, which LoadItems later compares with
        // selectedWebsiteID.
        connection.CredentialSocialLoginProvider = SocialLoginProvider.None;
        connection.CredentialSocialLoginWebsiteConnectionID = this.Connection.IDString;
    }
}

internal static class SocialLoginManager
{
    /// <summary>
    /// These are column indices into the rows that LoadItems builds; column 0 holds the display
    /// text and column 3 the icon.
    /// </summary>
    private const int COLUMN_IS_SEPARATOR = 2;
    private const int COLUMN_ITEM = 1;

    public static SocialLoginItem? GetSelectedItem(ComboBox comboBox)
    {
        // With no active row, for example after Active is set to -1, the result is null.
        if (!comboBox.GetActiveIter(out var iter))
        {
            return null;
        }

        // The separator row stores null in this column, so the as cast also yields null for it.
        return comboBox.Model.GetValue(iter, COLUMN_ITEM) as SocialLoginItem;
    }

    /// <summary>
    /// Rebuilds the list from scratch and preselects the row matching selectedProvider or
    /// selectedWebsiteID; websites are appended after providers, so a website match overrides a
    /// provider match. Connections in excludedConnectionIDs are left out, and validateLinkedWebsite
    /// turns the final check on or off.
    /// </summary>
    public static void LoadItems(ConnectionEngine engine, ListStore store, ComboBox comboBox, SocialLoginProvider selectedProvider = SocialLoginProvider.None, string selectedWebsiteID = "", HashSet<Guid>? excludedConnectionIDs = null, bool validateLinkedWebsite = true)
    {
        store.Clear();

        var activeIter = TreeIter.Zero;
        var hasActiveItem = false;

        // None is skipped so it never becomes a row; a provider without an icon still gets a row
        // with a null image.
        foreach (var provider in Enum.GetValues<SocialLoginProvider>().Where(p => p != SocialLoginProvider.None))
        {
            var item = new SocialLoginProviderItem(provider);

            var image = GetProviderImage(provider);
            var iter = store.AppendValues(item.DisplayName, item, false, image);

            if (selectedProvider == provider)
            {
                activeIter = iter;
                hasActiveItem = true;
            }
        }

        var websites = new List<SocialLoginWebsiteItem>();
        var excluded = excludedConnectionIDs != null ? new HashSet<Guid>(excludedConnectionIDs) : null;

        // Skip WebBrowser connections of known providers to avoid duplicates
        var knownDomains = SocialLoginProviderConsts.KnownDomains.Values.SelectMany(domains => domains).ToArray();

        foreach (var conn in engine.Connections.Where(c => c.ConnectionType == ConnectionType.WebBrowser))
        {
            if (excluded != null && excluded.Contains(conn.ID))
            {
                continue;
            }

            // A null URL is matched as an empty string.
            var url = conn.WebBrowserUrl ?? string.Empty;

            if (knownDomains.Any(domain => WebHelper.UrlMatchesDomain(url, domain)))
            {
                continue;
            }

            websites.Add(new SocialLoginWebsiteItem(conn));
        }

        // Sorting happens before any row is added, and the separator is added only when at least
        // one website remains, so no trailing separator appears under the providers.
        var sortedWebsites = websites.OrderBy(item => item.Connection.NameToString).ToArray();
        if (sortedWebsites.Length > 0)
        {
            // Separator
            store.AppendValues(string.Empty, null, true, null);

            foreach (var website in sortedWebsites)
            {
                var img = ImageManager.GetSmallImage(engine, website.Connection)?.ToPixbuf();
                var iter = store.AppendValues(website.DisplayName, website, false, img);

                if (website.Connection.IDString == selectedWebsiteID)
                {
                    activeIter = iter;
                    hasActiveItem = true;
                }
            }
        }

        if (hasActiveItem)
        {
            comboBox.SetActiveIter(activeIter);
        }

        // Validate that the linked website still exists
        if (validateLinkedWebsite && !string.IsNullOrEmpty(selectedWebsiteID))
        {
            // Example: selectedWebsiteID names a connection that was deleted, was excluded or now
            // matches a known domain; no website row becomes active, even if a provider row did,
            // so the user is warned and the selection is cleared.
            if (!(comboBox.GetActiveIter(out var iter) && store.GetValue(iter, COLUMN_ITEM) is SocialLoginWebsiteItem))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionThisSettingWillBeLost);
                comboBox.Active = -1;
            }
        }
    }

    public static void SetupSeparatorFunc(ComboBox comboBox)
    {
        // Rows whose column 2 flag is true are drawn as separators; the cast needs every row to
        // store a bool there, which LoadItems does for each row it adds.
        comboBox.RowSeparatorFunc = (model, iter) => (bool)model.GetValue(iter, COLUMN_IS_SEPARATOR)!;
    }

    private static Pixbuf? GetProviderImage(SocialLoginProvider provider)
    {
        // Maps each provider to an icon resource name; providers not listed get no icon.
        var svgName = provider switch
        {
            SocialLoginProvider.Google => "Google",
            SocialLoginProvider.Facebook => SvgNames.Facebook,
            SocialLoginProvider.Microsoft => "Microsoft",
            SocialLoginProvider.Apple => "Apple",
            SocialLoginProvider.Amazon => "Amazon",
            SocialLoginProvider.GitHub => "Github",
            SocialLoginProvider.Twitter => SvgNames.Twitter,
            SocialLoginProvider.Discord => "Discord",
            SocialLoginProvider.Slack => "Slack",
            _ => null,
        };

        if (svgName == null)
        {
            return null;
        }

        var image = ImageResources.GetSvgSmallImage(svgName, ImagePaletteType.Color);
        return image?.ToPixbuf();
    }
}
