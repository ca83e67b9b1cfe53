/*
 * Runs a dialog that applies one set of general settings to several connections at once. The first
 * connection is wrapped in a ConnectionModel, and that model is shared with every page controller
 * through the "connectionOverride" binding key. Each page is registered both as an item in the
 * grouped source list and as a tab, and choosing a list item switches to the matching tab. When OK
 * is pressed, the base check, each page's check and the group rule must all pass; only then does
 * SaveChanges copy the fields of each page whose override flag is set onto every connection.
 * AwakeFromNib needs Connections set by the constructor, and it must register all pages before
 * building the list and computing the size.
 */
namespace Daldevel.RemoteDesktopManager
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CoreGraphics;
    using Client;
    using Client.Scaffolds;
    using static Client.SourceListView;
    using AppKit;
    using Core.Graphics;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.Utils;
    using Foundation;
    using RemoteDesktopManager.Properties;

    #endregion

    /// <summary>
    /// The Register attribute exposes the class to the Objective-C runtime under this name, so the
    /// nib can instantiate it and key-value bindings can reach its exported members.
    /// </summary>
    [Register("BatchEditGeneralViewController")]
    public class BatchEditGeneralViewController : BaseViewController
    {
        
        public BatchEditGeneralViewController (IntPtr handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public BatchEditGeneralViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// If connections is null or empty, Connections stays null, and AwakeFromNib later closes
        /// the dialog with Cancel instead of building any pages.
        /// </summary>
        public BatchEditGeneralViewController(Connection[] connections) : base("BatchEditGeneralViewController", NSBundle.MainBundle)
        {
            if(ArrayUtils.IsNullOrEmpty(connections))
                return;
            this.Connections = connections;
        }

        /// <summary>
        /// Page controllers are created together with this controller. Each one becomes a tab and a
        /// list item in AwakeFromNib, and its override flags decide which fields SaveChanges
        /// writes.
        /// </summary>
        private readonly BatchEditGeneralAdvancedViewController batchEditGeneralAdvancedViewController = new BatchEditGeneralAdvancedViewController();
        private readonly BatchEditGeneralMoreViewController batchEditGeneralMoreViewController = new BatchEditGeneralMoreViewController();
        private readonly BatchEditGeneralEventsViewController batchEditGeneralEventsViewController = new BatchEditGeneralEventsViewController();
        private readonly BatchEditGeneralGeneralViewController batchEditGeneralGeneralViewController = new BatchEditGeneralGeneralViewController();
        private readonly BatchEditGeneralLogViewController batchEditGeneralLogViewController = new BatchEditGeneralLogViewController();
        /// <summary>
        /// Holds each list item and its group from AddSectionItem until InitSourceListView sorts
        /// them under group headers.
        /// </summary>
        private readonly List<(SectionGroup group, StandardListItem item)> itemToAdd = new List<(SectionGroup group, StandardListItem item)>();
        private readonly BatchEditGeneralSecurityViewController batchEditGeneralSecurityViewController = new BatchEditGeneralSecurityViewController();
        /// <summary>
        /// Filled in registration order. The page checks in OnBeforeOKClick run in this order and
        /// stop at the first page that refuses.
        /// </summary>
        private readonly List<BaseBatchEditGeneralViewController> controllers = new List<BaseBatchEditGeneralViewController>();
        /// <summary>
        /// Kept in registration order and read only to find the largest page size in
        /// ComputeViewPreferredSize.
        /// </summary>
        private readonly List<TabPage> tabPages = new List<TabPage>();
        private readonly BatchEditGeneralUserInterfaceViewController batchEditGeneralUserInterfaceViewController = new BatchEditGeneralUserInterfaceViewController();
        private readonly BatchEditGeneralVPNViewController batchEditGeneralVpnViewController = new BatchEditGeneralVPNViewController();

        /// <summary>
        /// Backing store for connectionOverride. Assign through the property, not this field, so
        /// that bound observers are notified.
        /// </summary>
        private ConnectionModel connectionModel;

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private SourceListView sectionSourceListView { get; set; }

        [Outlet]
        private NSTabView tvTabView { get; set; }

        /// <summary>
        /// Disposes each designer outlet that is set and clears it, so the view objects are
        /// released and the properties no longer refer to them.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }

            if (this.sectionSourceListView != null)
            {
                this.sectionSourceListView.Dispose();
                this.sectionSourceListView = null;
            }

            if (this.tvTabView != null)
            {
                this.tvTabView.Dispose();
                this.tvTabView = null;
            }
        }

        /// <summary>
        /// Hides the base View with the concrete view type. The cast fails if the nib supplies a
        /// view of another class.
        /// </summary>
        public new BatchEditGeneralView View
        {
            get { return (BatchEditGeneralView)base.View; }
        }

        /// <summary>
        /// Exported under the key that the view and every page bind to. The Will/Did change calls
        /// around the assignment send the key-value notifications that push a new model to those
        /// observers.
        /// </summary>
        [Export("connectionOverride")]
        private ConnectionModel connectionOverride
        {
            get { return this.connectionModel; }
            set
            {
                this.WillChangeValue("connectionOverride");
                this.connectionModel = value;
                this.DidChangeValue("connectionOverride");
            }
        }

        private Connection[] Connections { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmBatchEditGeneral_WizardTitle;
            this.headerView.Image = ImageResources.RibbonEditBatchLarge;

            // Besides an empty or null array, a null first element is also rejected, because the
            // model is built from element 0. The return stops any binding or page setup.
            if (this.Connections == null || this.Connections.Length == 0 || this.Connections[0] == null)
            {
                base.DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);
                return;
            }

            // The binding is made before the assignment below, so the change notification from
            // that assignment reaches the view.
            this.View.Bind("connectionOverride", this, "connectionOverride", null);

            // Only the first connection seeds the model, so the pages initially show its values
            // even when the selected connections differ.
            this.connectionOverride = new ConnectionModel(this.Connections[0].Clone(false, false));

            // Each page is bound before it is added. The order of the AddSectionItem calls sets
            // the tab order and the order of items inside each group.
            this.batchEditGeneralGeneralViewController.Bind("connectionOverride", this, "connectionOverride", null);
            var generalGeneral = this.AddSectionItem(SectionGroup.General, UIResources.gbGeneral, Section.General, this.batchEditGeneralGeneralViewController, Resources.GeneralTemplate);

            this.batchEditGeneralMoreViewController.Bind("connectionOverride", this, "connectionOverride", null);
            var description = this.AddSectionItem(SectionGroup.General, UIResources.gbDescription, Section.Description, this.batchEditGeneralMoreViewController, Resources.TagsTemplate);

            this.batchEditGeneralUserInterfaceViewController.Bind("connectionOverride", this, "connectionOverride", null);
            var userInterface = this.AddSectionItem(SectionGroup.General, UIResources.gbUserInterface, Section.UI, this.batchEditGeneralUserInterfaceViewController, Resources.UserInterfaceTemplate);

            this.batchEditGeneralVpnViewController.Bind("connectionOverride", this, "connectionOverride", null);
            var vpn = this.AddSectionItem(SectionGroup.Connection, UIResources.gbVPNTunnelGateway, Section.Tunnels, this.batchEditGeneralVpnViewController, Resources.NavVPNTemplate);

            this.batchEditGeneralEventsViewController.Bind("connectionOverride", this, "connectionOverride", null);
            var events = this.AddSectionItem(SectionGroup.Connection, UIResources.gbEvents, Section.Events, this.batchEditGeneralEventsViewController, Resources.EventTemplate);

            this.batchEditGeneralSecurityViewController.Bind("connectionOverride", this, "connectionOverride", null);
            var permission = this.AddSectionItem(SectionGroup.Security, UIResources.gbPermissions, Section.Permissions, this.batchEditGeneralSecurityViewController, Resources.SecurityTemplate);

            this.batchEditGeneralLogViewController.Bind("connectionOverride", this, "connectionOverride", null);
            var logs = this.AddSectionItem(SectionGroup.View, UIResources.gbLogs, Section.Logs, this.batchEditGeneralLogViewController, Resources.LocalLogTemplate);

            this.batchEditGeneralAdvancedViewController.Bind("connectionOverride", this, "connectionOverride", null);
            var batchEditGeneralAd = this.AddSectionItem(SectionGroup.Advanced, UIResources.gbAdvanced, Section.Advanced, this.batchEditGeneralAdvancedViewController, Resources.AdvancedTemplate);

            // Must follow all AddSectionItem calls, since it reads itemToAdd only once to fill the
            // list.
            this.InitSourceListView();

            this.sectionSourceListView.OnSelectionChanged += SectionSourceListView_OnSelectionChanged;

            // Runs after the list is loaded, because the height calculation measures the last row
            // of the outline view.
            this.ComputeViewPreferredSize();
            
            // Index 1 rather than 0: with group headers loaded as rows, row 0 holds the first
            // header and row 1 the first page under it.
            this.sectionSourceListView.SelectRow(1, false);
        }

        /// <summary>
        /// Checks run in a fixed order: base, then each page, then the group rule. Any failure
        /// returns false before SaveChanges, so a refused OK leaves every connection as it was.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            foreach (var controller in this.controllers)
            {
                if (!controller.OnBeforeOKClick())
                    return false;
            }

            if(!this.CanGroupChange())
                return false;

            this.SaveChanges();

            return true;
        }

        /// <summary>
        /// One NSSectionTag is shared by the list item's Tag and the tab's Identifier, and its
        /// Section is what links a selection to its tab. The tab is added at once, while the list
        /// item is only buffered. Reading ViewController.View here makes the page's view load while
        /// the page is being registered.
        /// </summary>
        private StandardListItem AddSectionItem(SectionGroup group, string header, Section section, BaseBatchEditGeneralViewController viewController, NSImage image = null)
        {
            var tag = new NSSectionTag {Section = section};

            var item = new StandardListItem(header, image){Tag = tag};

            var tabPage = new TabPage(header, viewController);

            this.tabPages.Add(tabPage);
            this.controllers.Add(viewController);

            var t = new NSTabViewItem();
            t.Label = tabPage.Label;
            t.Identifier = tag;
            t.View = tabPage.ViewController.View;
            this.tvTabView.Add(t);

            this.itemToAdd.Add((@group, item));

            return item;
        }

        /// <summary>
        /// The result is the widest and tallest page, with the height raised to at least the bottom
        /// edge of the last source-list row, plus fixed margins. Example: pages of 400x300 and a
        /// last row at Y=280 with height 24 give a list bottom of 304, which beats 300, so the size
        /// is 710x419.
        /// </summary>
        private void ComputeViewPreferredSize()
        {
            nfloat maxWidth = 0;
            nfloat maxHeight = 0;

            foreach (var tabPage in this.tabPages)
            {
                var viewSize = tabPage.ViewController.View.PreferredSize;

                if (viewSize.Width > maxWidth)
                    maxWidth = viewSize.Width;

                if (viewSize.Height > maxHeight)
                    maxHeight = viewSize.Height;
            }

            var lastRowRect = this.sectionSourceListView.OutlineView.RectForRow(this.sectionSourceListView.OutlineView.RowCount - 1);
            var sourceListMaxHeight = lastRowRect.Y + lastRowRect.Height;

            var finalMaxHeight = sourceListMaxHeight > maxHeight ? sourceListMaxHeight : maxHeight;

            this.View.PreferredSize = new CGSize(maxWidth + 310, finalMaxHeight + 115);
        }

        /// <summary>
        /// Ignores a null selection and items whose Tag is not an NSSectionTag, such as headers.
        /// The cast inside the lambda relies on each tab identifier being an NSSectionTag, as
        /// AddSectionItem sets it. If no tab has that Section, the current tab stays selected.
        /// </summary>
        void SectionSourceListView_OnSelectionChanged(StandardListItem item)
        {
            if (item == null)
                return;

            if (!(item.Tag is NSSectionTag tag))
                return;

            var i = this.tvTabView.Items.FirstOrDefault(t => ((NSSectionTag)t.Identifier).Section == tag.Section);

            if(i != null)
                this.tvTabView.Select(i);

        }

        private void InitSourceListView()
        {
            // Maps each group to its header text. An item whose group is missing from this
            // dictionary would make the indexer below throw KeyNotFoundException.
            var groups = new Dictionary<SectionGroup, (string header, List<StandardListItem> items)>
            {
                {SectionGroup.General, (UIResources.gbCommon, new List<StandardListItem>())},
                {SectionGroup.Connection, (UIResources.gbConnection, new List<StandardListItem>())},
                {SectionGroup.Security, (UIResources.gbSecurity, new List<StandardListItem>())},
                {SectionGroup.View, (UIResources.gbView, new List<StandardListItem>())},
                {SectionGroup.Advanced, (UIResources.gbAdvanced, new List<StandardListItem>())},
            };

            foreach (var kp in this.itemToAdd)
            {
                groups[kp.group].items.Add(kp.item);
            }

            var listItems = new List<HeaderListItem>();

            foreach (var group in groups)
            {
                // Groups with no registered page get no header, so empty sections never appear in
                // the list.
                if (group.Value.items.Count > 0) 
                    listItems.Add(new HeaderListItem(group.Value.header, group.Value.items.ToArray()));
            }

            this.sectionSourceListView.LoadItems(listItems.ToArray());
        }

        /// <summary>
        /// Each block runs only when its page's override flag is set, and the same model values are
        /// written to every connection. For Events and VPN, the page itself writes the connection
        /// from its controls.
        /// </summary>
        private void SaveChanges()
        {
            foreach (var c in this.Connections)
            {
                if (this.batchEditGeneralMoreViewController.OverrideDescription)
                {
                    c.Description = this.connectionOverride.ConnectionDescription;
                    c.DescriptionRtf = this.connectionOverride.DescriptionRtf;
                    c.DescriptionUrl = this.connectionOverride.DescriptionUrl;
                    c.DescriptionMode = this.connectionOverride.Connection.DescriptionMode;
                }

                if (this.batchEditGeneralMoreViewController.OverrideKeywords)
                {
                    c.MetaInformation.Keywords = this.connectionOverride.MetaInformation.Keywords;
                }

                if (this.batchEditGeneralMoreViewController.OverrideExpiration)
                {
                    // With expiration overridden but Expires off, every connection's expiration is
                    // cleared to null rather than left unchanged.
                    if (this.batchEditGeneralMoreViewController.Expires)
                    {
                        c.MetaInformation.Expiration = this.connectionOverride.MetaInformation.Expiration.ToDateTime();
                    }
                    else
                    {
                        c.MetaInformation.Expiration = null;
                    }
                }

                if (this.batchEditGeneralSecurityViewController.OverrideGeneral)
                {
                    // The password-variable setting is changed only on connections whose password
                    // the current role may view. The clipboard setting below is applied to all of
                    // them.
                    if (SecurityRoleManager.CanViewPassword(c))
                    {
                        c.AllowPasswordVariable = this.connectionOverride.AllowPasswordVariable;
                    }

                    c.AllowClipboard = this.connectionOverride.AllowClipboard;
                }

                if (this.batchEditGeneralSecurityViewController.OverridePermission)
                {
                    c.SecurityGroup = this.connectionOverride.SecurityGroup.Tag.ToGuid();
                }

                if (this.batchEditGeneralSecurityViewController.OverrideTemplates)
                {
                    c.Security.PasswordComplexityUsageOverride = (PasswordComplexityUsage)this.connectionOverride.Security.PasswordComplexityUsageValue.Value;

                    var custom = this.connectionOverride.Security.GetPasswordComplexity();

                    // An empty complexity id is stored when there is no complexity object, when it
                    // reports IsEmpty, or when the model's id is the empty string. Otherwise the
                    // object's ID is stored.
                    if (custom == null || custom.IsEmpty || this.connectionOverride.Security.PasswordComplexityId == "")
                        c.Security.PasswordComplexityId = string.Empty;
                    else
                        c.Security.PasswordComplexityId = custom.ID;

                    // The five custom minimums are copied only when the manager reports the chosen
                    // complexity as custom. Any other choice, including none, resets them to 0, so
                    // no stale custom limits remain.
                    if (custom == null || !PasswordComplexityManager.IsPasswordComplexityCustom(custom.ID))
                    {
                        c.Security.PasswordComplexityCustomMinimumLength = 0;
                        c.Security.PasswordComplexityCustomMinimumLowerCase = 0;
                        c.Security.PasswordComplexityCustomMinimumUpperCase = 0;
                        c.Security.PasswordComplexityCustomMinimumNumeric = 0;
                        c.Security.PasswordComplexityCustomMinimumSymbol = 0;
                    }
                    else
                    {
                        c.Security.PasswordComplexityCustomMinimumLength = custom.MinimumLengthCount;
                        c.Security.PasswordComplexityCustomMinimumLowerCase = custom.MinimumLowerCaseCount;
                        c.Security.PasswordComplexityCustomMinimumUpperCase = custom.MinimumUpperCaseCount;
                        c.Security.PasswordComplexityCustomMinimumNumeric = custom.MinimumNumericCount;
                        c.Security.PasswordComplexityCustomMinimumSymbol = custom.MinimumSymbolCount;
                    }
                }

                // Display mode and monitor are copied together, so overriding one always overrides
                // the other.
                if (this.batchEditGeneralGeneralViewController.OverrideDisplay)
                {
                    c.DisplayMode = this.connectionOverride.Connection.DisplayMode;
                    c.DisplayMonitor = this.connectionOverride.Connection.DisplayMonitor;
                }

                // CanGroupChange has already rejected an empty group when departments are in use,
                // so the value written here has passed that check.
                if (this.batchEditGeneralGeneralViewController.OverrideGroup)
                {
                    c.Group = this.connectionOverride.Group;
                }

                if (this.batchEditGeneralGeneralViewController.OverrideImage)
                {
                    c.Image = this.connectionOverride.Connection.Image;
                    c.ImageMD5 = this.connectionOverride.Connection.ImageMD5;
                    c.ImageName = this.connectionOverride.Connection.ImageName;
                }

                if (this.batchEditGeneralEventsViewController.OverrideEvents)
                {
                    this.batchEditGeneralEventsViewController.SaveConnectionFromControls(c);
                }

                if (this.batchEditGeneralVpnViewController.OverrideVPN)
                {
                    this.batchEditGeneralVpnViewController.SaveConnectionFromControls(c);
                }

                if (this.batchEditGeneralLogViewController.OverrideLogs)
                {
                    c.Events.OpenCommentIsRequired = this.connectionOverride.Connection.Events.OpenCommentIsRequired;
                    c.Events.OpenCommentPrompt = this.connectionOverride.Connection.Events.OpenCommentPrompt;
                    c.Events.WarnIfAlreadyOpened = this.connectionOverride.Connection.Events.WarnIfAlreadyOpened;
                    c.Events.CloseCommentIsRequired = this.connectionOverride.Connection.Events.CloseCommentIsRequired;
                    c.Events.CloseCommentPrompt = this.connectionOverride.Connection.Events.CloseCommentPrompt;
                }

                if (this.batchEditGeneralAdvancedViewController.OverrideAllowOpenMultiple)
                {
                    c.MetaInformation.AllowMultipleConnections = this.connectionOverride.Connection.MetaInformation.AllowMultipleConnections;
                }

                if (this.batchEditGeneralAdvancedViewController.OverrideUsernameFormat)
                {
                    c.UserNameFormat = this.connectionOverride.Connection.UserNameFormat;
                }

                // Writes the same model value as the security block above, so either flag on its
                // own is enough to apply the clipboard setting.
                if (this.batchEditGeneralGeneralViewController.OverrideClipboard)
                {
                    c.AllowClipboard = this.connectionOverride.AllowClipboard;
                }

                if (this.batchEditGeneralUserInterfaceViewController.OverrideTabTitle)
                {
                    c.TabTitle = this.connectionOverride.TabTitle;
                }

                if (this.batchEditGeneralUserInterfaceViewController.OverrideSortPriority)
                {
                    c.SortPriority = this.connectionOverride.SortPriority;
                }

                if (this.batchEditGeneralUserInterfaceViewController.OverridePinEmbeddedMode)
                {
                    // The model's bool becomes only True or False. No other DefaultBoolean value
                    // is written from this dialog.
                    c.PinEmbeddedMode = this.connectionOverride.PinEmbeddedMode ? DefaultBoolean.True : DefaultBoolean.False;
                }
            }
        }

        /// <summary>
        /// The rule applies only when the group is overridden and the data source has departments.
        /// An empty group, which places connections at the root, shows an access-denied message and
        /// returns false, and OnBeforeOKClick then stops before SaveChanges.
        /// </summary>
        private bool CanGroupChange()
        {
            if (this.batchEditGeneralGeneralViewController.OverrideGroup)
            {
                if (Kernel.ConnectionService.DataSource.Filters.HasDepartments)
                {
                    if (string.IsNullOrEmpty(this.connectionOverride.Group))
                    {
                        Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.ShowAccessDeniedInRoot, false);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Derives from NSObject so the same instance can serve as the tab item's Identifier and as
        /// the list item's Tag, carrying the Section that links the two.
        /// </summary>
        private class NSSectionTag : NSObject
        {
            public Section Section { get; set; }
        }
    }
}
