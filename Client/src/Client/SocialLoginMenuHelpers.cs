/*
 * Fills a popup button with social login choices and writes the chosen one back to a connection.
 * Each menu item carries a SocialLoginItem in RepresentedObject: a provider item for each
 * SocialLoginProvider except NotSet, or a website item for each web browser entry whose URL
 * matches a known provider domain. Save on either item sets one of the connection's two social
 * login fields and clears the other, so after Save the connection links a provider or a website
 * entry, not both. LoadItems clears and rebuilds the whole menu on every call.
 */
using System.Collections.Frozen;
using AppKit;
using Daldevel.Images;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Client.Managers;
using Daldevel.Resources.Extensions;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client;

/// <summary>
/// Base for the objects stored in menu items; deriving from NSObject lets instances be set as an
/// NSMenuItem's RepresentedObject.
/// </summary>
abstract class SocialLoginItem : NSObject
{
    public abstract void Save(Connection connection);
    public abstract string DisplayName { get; }
}

sealed class SocialLoginProviderItem(SocialLoginProvider provider) : SocialLoginItem
{
    public SocialLoginProvider Provider { get; } = provider;

    public override string DisplayName => Provider.ToLocalizedString();

    /// <summary>
    /// Picking a provider clears any linked website ID, the mirror image of
    /// SocialLoginWebsiteItem.Save, which resets the provider to NotSet.
    /// </summary>
    public override void Save(Connection connection)
    {
        connection.CredentialSocialLoginProvider = Provider;
        connection.CredentialSocialLoginWebsiteConnectionID = string.Empty;
    }
}

sealed class SocialLoginWebsiteItem(Connection connection) : SocialLoginItem
{
    public Connection Connection { get; } = connection;

    public override string DisplayName => Connection.NameToString;

    public override void Save(Connection connection)
    {
        connection.CredentialSocialLoginProvider = SocialLoginProvider.NotSet;
        connection.CredentialSocialLoginWebsiteConnectionID = Connection.IDString;
    }
}

static class SocialLoginManager
{
    /// <summary>
    /// Maps a provider to the name of its small SVG image; NotSet and any provider not listed get
    /// null, and their menu items show text only.
    /// </summary>
    public static NSImage? GetProviderImage(SocialLoginProvider provider)
    {
        var svgName = provider switch
        {
            SocialLoginProvider.Google => "Google",
            SocialLoginProvider.Facebook => SvgNames.Facebook,
            SocialLoginProvider.Microsoft => "Microsoft",
            SocialLoginProvider.Apple => "Apple",
            SocialLoginProvider.Amazon => "Amazon",
            SocialLoginProvider.Github => "Github",
            SocialLoginProvider.Twitter => SvgNames.Twitter,
            SocialLoginProvider.Discord => "Discord",
            SocialLoginProvider.Slack => "Slack",
            _ => null
        };

        if (svgName == null)
            return null;

        return (NSImage)ImageResources.GetSvgSmallImage(svgName, ImagePaletteType.DefaultAvalonia);
    }

    public static void LoadItems(ConnectionEngine engine, NSPopUpButton popUpButton, SocialLoginProvider selectedProvider = SocialLoginProvider.NotSet, string selectedWebsiteID = "", HashSet<Guid>? excludedConnectionIDs = null, bool validateLinkedWebsite = true)
    {
        popUpButton.RemoveAllItems();

        var menu = popUpButton.Menu!;
        // Auto-enabling is turned off so the section headers created with Enabled false stay
        // disabled instead of being re-enabled by menu validation.
        menu.AutoEnablesItems = false;

        var headerFont = NSFont.BoldSystemFontOfSize(NSFont.SmallSystemFontSize);

        var providersSectionMenuItem = new NSMenuItem(UIResources.lblProvider) { Enabled = false, AttributedTitle = new NSAttributedString(UIResources.lblProvider, new NSStringAttributes { Font = headerFont }) };
        menu.AddItem(providersSectionMenuItem);

        NSMenuItem? selectedMenuItem = null;

        // Providers appear in enum declaration order with NotSet left out, so the default
        // selectedProvider of NotSet preselects no provider.
        foreach (var provider in Enum.GetValues<SocialLoginProvider>().Where(p => p != SocialLoginProvider.NotSet))
        {
            var providerItem = new SocialLoginProviderItem(provider);
            var providerMenuItem = new NSMenuItem(providerItem.DisplayName)
            {
                RepresentedObject = providerItem,
                Image = GetProviderImage(provider)
            };
            menu.AddItem(providerMenuItem);

            if (selectedProvider == provider)
                selectedMenuItem = providerMenuItem;
        }

        menu.AddItem(NSMenuItem.SeparatorItem);

        var websitesSectionMenuItem = new NSMenuItem(UIResources.lblWebsiteEntries) { Enabled = false, AttributedTitle = new NSAttributedString(UIResources.lblWebsiteEntries, new NSStringAttributes { Font = headerFont }) };
        menu.AddItem(websitesSectionMenuItem);

        // A connection that matches domains of several providers is found once per provider;
        // collectedIDs keeps only its first occurrence.
        var collectedIDs = new HashSet<Guid>();
        var websiteItems = new List<SocialLoginWebsiteItem>();

        foreach (var kvp in SocialLoginProviderConsts.KnownDomains)
        {
            // Candidates are web browser entries not listed in excludedConnectionIDs whose URL,
            // with null read as empty, matches any domain listed for the current provider.
            foreach (var connection in engine.Connections
                         .Where(c => c.ConnectionType == ConnectionType.WebBrowser)
                         .Where(c => excludedConnectionIDs == null || !excludedConnectionIDs.Contains(c.ID))
                         .Where(c => kvp.Value.Any(domain => WebHelper.UrlMatchesDomain(c.WebBrowserUrl ?? string.Empty, domain))))
            {
                if (collectedIDs.Add(connection.ID))
                    websiteItems.Add(new SocialLoginWebsiteItem(connection));
            }
        }

        // Website entries are listed by name, whichever provider's domain matched them.
        var sortedWebsiteItems = websiteItems.OrderBy(item => item.Connection.NameToString).ToArray();

        foreach (var websiteItem in sortedWebsiteItems)
        {
            var menuItem = new NSMenuItem(websiteItem.DisplayName)
            {
                RepresentedObject = websiteItem,
                Image = (NSImage)ImageManager.GetSmallImage(engine, websiteItem.Connection)
            };
            menu.AddItem(menuItem);

            // This runs after the provider loop, so a matching website entry takes the selection
            // even when a provider also matched.
            if (websiteItem.Connection.IDString == selectedWebsiteID)
                selectedMenuItem = menuItem;
        }

        if (selectedMenuItem != null)
            popUpButton.SelectItem(selectedMenuItem);

        // When a website ID was requested but the selection is not a website item, because no
        // listed entry has that ID, the user is warned and the selection cleared. For example,
        // selectedProvider Google with an unmatched website ID leaves Google selected here, and
        // that selection is still cleared.
        if (validateLinkedWebsite && !String.IsNullOrEmpty(selectedWebsiteID))
        {
            if (popUpButton.SelectedItem?.RepresentedObject is not SocialLoginWebsiteItem)
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionThisSettingWillBeLost);
                popUpButton.SelectItem(null!);
            }
        }
    }
}
