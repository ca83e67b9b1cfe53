/*
 * Drives an About window whose labels bind by key-value coding to the exported properties here,
 * plus a table of open-source licenses. AwakeFromNib runs once after the interface loads: it
 * installs the table delegate, labels and sizes the two segments, and fills the array controller
 * with license models sorted by name. ShowWindow re-reads edition, registration name and upgrade
 * expiry each time before the window appears. The nested delegate configures each table cell by
 * its identifier, binding text fields to the row's model; clicking a name cell opens an http or
 * https link in the browser or shows a local file in a separate viewer window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class AboutWindowController : BaseWindowController, IAboutForm
    {
        #region Properties

        /// <summary>
        /// Read-only and recomputed on every read, so it needs no change notification; the string
        /// is the pnlHelpAbout resource, a space, then the application name.
        /// </summary>
        [Export("applicationName")]
        public string ApplicationName
        {
            get
            {
                return UIResources.pnlHelpAbout + " " + ApplicationManager.ApplicationName;
            }
        }

        [Export("companyName")]
        public string CompanyName
        {
            get
            {
                return Kernel.SystemService.AssemblyCompany;
            }
        }

        [Export("copyright")]
        private string Copyright
        {
            get
            {
                return string.Format(UIResources.lblCopyrightX, ApplicationManager.ApplicationName);
            }
        }

        [Export("edition")]
        public string Edition
        {
            get
            {
                return this._edition;
            }
            set
            {
                // WillChangeValue and DidChangeValue bracket the assignment so controls bound to
                // "edition" refresh; the key string must match the Export name or observers are
                // not told.
                this.WillChangeValue("edition");
                this._edition = value;
                this.DidChangeValue("edition");
            }
        }

        [Export("registrationName")]
        public string RegistrationName
        {
            get
            {
                return this._registrationName;
            }
            set
            {
                this.WillChangeValue("registrationName");
                this._registrationName = value;
                this.DidChangeValue("registrationName");
            }
        }

        /// <summary>
        /// Holds a plain integer under the "selectedTab" key with the same change notification as
        /// the other setters; nothing in this class reads or writes it.
        /// </summary>
        [Export("selectedTab")]
        public int SelectedTab
        {
            get
            {
                return this._selectedTab;
            }
            set
            {
                this.WillChangeValue("selectedTab");
                this._selectedTab = value;
                this.DidChangeValue("selectedTab");
            }
        }

        [Export("upgradeExpiration")]
        public string UpgradeExpiration
        {
            get
            {
                return this._upgradeExpiration;
            }
            set
            {
                this.WillChangeValue("upgradeExpiration");
                this._upgradeExpiration = value;
                this.DidChangeValue("upgradeExpiration");
            }
        }

        [Export("version")]
        public string Version
        {
            get
            {
                // For example, if lblVersionX formats to "Version 1.2" and IsBeta is true, the
                // result is "Version 1.2 Beta"; otherwise nothing is appended.
                string str = string.Format(UIResources.lblVersionX, Kernel.SystemService.AssemblyVersion);
                string str1 = (Kernel.RegistrationService.IsBeta ? " Beta" : string.Empty);
                return string.Concat(str, str1);
            }
        }

        /// <summary>
        /// Hides the base Window with a cast, so it throws InvalidCastException if the loaded
        /// window is not an AboutWindow.
        /// </summary>
        public new AboutWindow Window
        {
            get
            {
                return (AboutWindow)base.Window;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// These stay null until ShowWindow first assigns them.
        /// </summary>
        private string _edition;
        private string _registrationName;
        private int _selectedTab;
        private string _upgradeExpiration;

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public AboutWindowController(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public AboutWindowController(NSCoder coder) : base(coder)
        {
        }
        
        // Call to load from the XIB/NIB file
        public AboutWindowController() : base("AboutWindow")
        {
        }
        #endregion
        #region Public Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The delegate receives this controller so its click handlers can reach the viewer
            // window outlets.
            this.tvOpenSources.Delegate = new AboutWindowController.DataSource(this);
            // The title is hidden only when the OS version is at least the Yosemite constant;
            // older systems keep a visible title.
            if (SystemHelper.GetOSXVersion() >= SystemHelper.OSXYosemite)
            {
                this.Window.TitleVisibility = NSWindowTitleVisibility.Hidden;
            }
            this.tabControls.SetLabel(UIResources.gbOverview, (nint)0);
            this.tabControls.SetLabel(UIResources.gbOpenSource, (nint)1);
            // Both labels are measured in the system font and the wider one sizes both segments,
            // so they match: if the widths are 60 and 80, each segment becomes 100 points wide.
            CGSize stringSize = Extensions.GetStringSize(UIResources.gbOverview, NSFont.SystemFontOfSize(NSFont.SystemFontSize));
            CGSize cGSize = Extensions.GetStringSize(UIResources.gbOpenSource, NSFont.SystemFontOfSize(NSFont.SystemFontSize));
            if (cGSize.Width > stringSize.Width)
            {
                stringSize = cGSize;
            }
            this.tabControls.SetWidth(stringSize.Width + 20f, (nint)0);
            this.tabControls.SetWidth(stringSize.Width + 20f, (nint)1);
            // Each license is wrapped in a model whose Name, WebLink and FullPath the cell
            // bindings read; the ascending "Name" sort fixes row order whatever order the manager
            // returns.
            foreach (OpenSourceLicense openSourceLicens in OpenSourceManager.OpenSourceLicenses)
            {
                this.acOpenSources.AddObject(new OpenSourceLicenseModel(openSourceLicens));
            }
            this.acOpenSources.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Name", true) };
        }

        public override void ShowWindow(NSObject sender)
        {
            // These values are re-read on every showing, so a registration change since the last
            // time appears.
            this.Edition = Kernel.RegistrationService.CurrentEditionLabel;
            if (Kernel.RegistrationService.IsFreeEdition)
            {
                this.RegistrationName = UIResources.gbFreeEdition;
            }
            else
            {
                this.RegistrationName = OptionManager.Options.RegistrationName;
            }
            // With no expiry date the label becomes an empty string rather than null; otherwise
            // the date is formatted with ToLongDateString in the current culture.
            if (!Kernel.RegistrationService.UpgradeExpiration.HasValue)
            {
                this.UpgradeExpiration = string.Empty;
            }
            else
            {
                this.UpgradeExpiration = string.Format(UIResources.lblFreeUpgradeUntilX, Kernel.RegistrationService.UpgradeExpiration.Value.ToLongDateString());
            }
            // Called last, so the bound fields already hold the new values when the window becomes
            // visible.
            base.ShowWindow(sender);
        }

        #endregion
        /// <summary>
        /// Despite its name, this is only a table view delegate; cells get their row object through
        /// objectValue key paths.
        /// </summary>
        private class DataSource : NSTableViewDelegate
        {
            private readonly AboutWindowController _c;
            /// <summary>
            /// Grows by one entry for each distinct text field that receives a handler and is never
            /// cleared.
            /// </summary>
            private readonly HashSet<RDMWebLink> _clickWired = new HashSet<RDMWebLink>();

            public DataSource(AboutWindowController c)
            {
                this._c = c;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                // MakeView reuses or creates a view for the column identifier; anything that is
                // not an NSTableCellView comes back as null and is returned unchanged.
                NSTableCellView nSTableCellView = tableView.MakeView(tableColumn.Identifier, this) as NSTableCellView;
                if (nSTableCellView != null)
                {
                    RDMWebLink textField = null;
                    // Dispatch goes by the cell's own identifier; an unknown or null identifier
                    // returns the cell unconfigured.
                    string identifier = nSTableCellView.Identifier;
                    if (identifier != null)
                    {
                        if (identifier == "licenseName")
                        {
                            textField = nSTableCellView.TextField as RDMWebLink;
                            if (textField != null)
                            {
                                // Bindings are set again each time a cell is handed out. Turning
                                // off the conditionally-sets-editable option keeps the bound text
                                // read-only, and the tooltip follows WebLink rather than Name,
                                // which the click handler below depends on.
                                textField.Bind(new NSString("value"), nSTableCellView, "objectValue.Name", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(false), AppkitConstants.NSConditionallySetsEditableBindingOption));
                                textField.Bind(new NSString("toolTip"), nSTableCellView, "objectValue.WebLink", ObjectHelper.NSDictionaryEmpty);
                                textField.DrawsBackground = false;
                                textField.Editable = false;
                                textField.Selectable = false;
                                // Each text field gets its Click handler only once, even when its
                                // cell view is recycled. The handler
                                // reads the tooltip, which is bound to WebLink, so it acts on the
                                // current row's value.
                                if (this._clickWired.Add(textField))
                                textField.Click += (object s, EventArgs e) => {
                                    if (textField == null)
                                    {
                                        return;
                                    }
                                    string toolTip = textField.ToolTip;
                                    // Only absolute http or https URIs go to the open command; any
                                    // other string is treated as a local path, and a path that
                                    // does not exist does nothing.
                                    if (Uri.TryCreate(toolTip, UriKind.Absolute, out var result) && (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps))
                                    {
                                        Process.Start("open", result.AbsoluteUri);
                                        return;
                                    }
                                    else if (!File.Exists(toolTip))
                                    {
                                        return;
                                    }
                                    // The viewer window is titled with the file name, such as
                                    // "LICENSE.txt" for a full path ending in that name.
                                    this._c.textViewerWindow.Title = Path.GetFileName(toolTip);
                                    // The extension test ignores case; .html and .md files are
                                    // both read in full and passed to the web view's HTML loader
                                    // as they are, and every other file goes to the plain text
                                    // view.
                                    if (toolTip.ToLower(CultureInfo.InvariantCulture).EndsWith(".html", StringComparison.InvariantCulture) || toolTip.ToLower(CultureInfo.InvariantCulture).EndsWith(".md", StringComparison.InvariantCulture))
                                    {
                                        this._c.tvLicenseScrollView.Hidden = true;
                                        this._c.wvLicense.Hidden = false;
                                        string htmlText = File.ReadAllText(toolTip);
                                        _c.wvLicense.MainFrame.LoadHtmlString(htmlText, null);
                                    }
                                    else
                                    {
                                        this._c.tvLicenseScrollView.Hidden = false;
                                        this._c.wvLicense.Hidden = true;
                                        string str = File.ReadAllText(toolTip);
                                        // The text view is left non-editable once the text is set,
                                        // and scrolling to the origin makes a new file start at
                                        // the top instead of the previous position.
                                        this._c.tvLicense.Editable = true;
                                        this._c.tvLicense.Value = str;
                                        this._c.tvLicense.Editable = false;
                                        this._c.tvLicense.ScrollPoint(new CGPoint(0, 0));
                                    }
                                    // Brings the viewer window to the front and makes it key
                                    // whether or not it was already open.
                                    this._c.textViewerWindow.MakeKeyAndOrderFront(this._c);
                                    return;
                                };
                            }
                        }
                        else if (identifier == "licenseWebLink")
                        {
                            textField = nSTableCellView.TextField as RDMWebLink;
                            if (textField != null)
                            {
                                // The value, tooltip and hidden state all follow WebLink; this
                                // column gets no click handler.
                                textField.Bind(new NSString("value"), nSTableCellView, "objectValue.WebLink", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(false), AppkitConstants.NSConditionallySetsEditableBindingOption));
                                textField.Bind(new NSString("toolTip"), nSTableCellView, "objectValue.WebLink", ObjectHelper.NSDictionaryEmpty);
                                textField.Bind(new NSString("isHidden"), nSTableCellView, "objectValue.WebLink", ObjectHelper.NSDictionaryEmpty);
                                textField.DrawsBackground = false;
                                textField.Editable = false;
                                textField.Selectable = false;
                            }
                        }
                        else if (identifier == "licenseFilePath")
                        {
                            textField = nSTableCellView.TextField as RDMWebLink;
                            if (textField != null)
                            {
                                // Same setup as the WebLink column, driven by FullPath instead.
                                textField.Bind(new NSString("value"), nSTableCellView, "objectValue.FullPath", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(false), AppkitConstants.NSConditionallySetsEditableBindingOption));
                                textField.Bind(new NSString("toolTip"), nSTableCellView, "objectValue.FullPath", ObjectHelper.NSDictionaryEmpty);
                                textField.Bind(new NSString("isHidden"), nSTableCellView, "objectValue.FullPath", ObjectHelper.NSDictionaryEmpty);
                                textField.DrawsBackground = false;
                                textField.Editable = false;
                                textField.Selectable = false;
                            }
                        }
                    }
                }
                // Returned whether or not any branch configured it, so the table always gets the
                // view MakeView produced.
                return nSTableCellView;
            }
        }
    }
}
