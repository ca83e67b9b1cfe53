/*
 * Shows a warning dialog listing the entries for which the user lacks one of five rights: add,
 * edit, move, view password or view sensitive information. The controller copies these lists out
 * of a PermissionsResult in its constructor. When the nib wakes, it fills one read-only text view
 * per right with the entries' expanded names, one per line. It then removes the tab of every right
 * that has nothing to report. The exported label properties give the nib one sentence per right,
 * each built from a shared format with the right's name in lower case.
 */
using System.Collections.Generic;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using AppKit;
using System.Text;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    #region PermissionResultView
    /// <summary>
    /// Registered under this Objective-C name so the nib can create it; it only forwards the
    /// runtime's handle and coder constructors to BaseView.
    /// </summary>
    [Register("PermissionResultView")]
    public class PermissionResultView : BaseView
    {
        #region Constructors

        public PermissionResultView(ObjCRuntime.NativeHandle handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public PermissionResultView(NSCoder coder) : base(coder)
        { 
        }

        #endregion

        #region Dispose

        private void ReleaseDesignerOutlets()
        {
        }

        #endregion
    }
    #endregion

    #region PermissionResultViewController
    /// <summary>
    /// Registered so the PermissionResultView nib can use it as its owner; the outlets below are
    /// connected from that nib.
    /// </summary>
    [Register("PermissionResultViewController")]
    public class PermissionResultViewController : BaseViewController
    {
        #region Variables

        PermissionsResult permissionsResult;

        #endregion

        #region Constructors

        public PermissionResultViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public PermissionResultViewController(NSCoder coder) : base(coder)
        { 
        }

        /// <summary>
        /// Loads the PermissionResultView nib from the main bundle. The lists are copied here,
        /// before the view loads, because AwakeFromNib reads all of them.
        /// </summary>
        public PermissionResultViewController(RemoteDesktopManager.Managers.ConnectionEngine engine, PermissionsResult permissionsResult) : base(engine, "PermissionResultView", NSBundle.MainBundle)
        {
            this.permissionsResult = permissionsResult;

            CanAddList = permissionsResult.CanAddList;
            CanEditResult = permissionsResult.CanEditResult;
            CanMoveList = permissionsResult.CanMoveList;
            CanViewPasswordList = permissionsResult.CanViewPasswordList;
            CanViewSensitiveInformationList = permissionsResult.CanViewSensitiveInformationList;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Appends a colon to the shared format and passes the right's lower-case name, so "Add" is
        /// inserted as "add"; the four properties below differ only in the right they pass.
        /// </summary>
        [Export("lblYouDontHaveTheAddPermissionForTheFollowingEntries")]
        public string LblYouDontHaveTheAddPermissionForTheFollowingEntries
        {
            get => string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":", BusinessResources.SecurityRoleRight_Add.ToLowerInvariant());
        }

        [Export("lblYouDontHaveTheEditPermissionForTheFollowingEntries")]
        public string LblYouDontHaveTheEditPermissionForTheFollowingEntries
        {
            get => string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":", BusinessResources.SecurityRoleRight_Edit.ToLowerInvariant());
        }

        [Export("lblYouDontHaveTheMovePermissionForTheFollowingEntries")]
        public string LblYouDontHaveTheMovePermissionForTheFollowingEntries
        {
            get => string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":", BusinessResources.SecurityRoleRight_Move.ToLowerInvariant());
        }

        [Export("lblYouDontHaveTheViewPasswordPermissionForTheFollowingEntries")]
        public string LblYouDontHaveTheViewPasswordPermissionForTheFollowingEntries
        {
            get => string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":", BusinessResources.SecurityRoleRight_ViewPassword.ToLowerInvariant());
        }

        [Export("lblYouDontHaveTheViewSensitiveInformationPermissionForTheFollowingEntries")]
        public string LblYouDontHaveTheViewSensitiveInformationPermissionForTheFollowingEntries
        {
            get => string.Format(UIResources.lblYouDontHaveTheXPermissionForTheFollowingEntries + ":", BusinessResources.SecurityRoleRight_ViewSensitiveInformation.ToLowerInvariant());
        }

        /// <summary>
        /// Hides the base View behind a typed cast, which throws InvalidCastException if the loaded
        /// view is of another type.
        /// </summary>
        public new PermissionResultView View => (PermissionResultView)base.View;

        private List<Connection> CanAddList { get; set; }

        /// <summary>
        /// Holds the CanView and CanEdit flags that decide the edit tab, plus CanEditList, whose
        /// entries fill the edit text view.
        /// </summary>
        private CanEditResult CanEditResult { get; set; }

        private List<Connection> CanMoveList { get; set; }

        private List<Connection> CanViewPasswordList { get; set; }

        private List<Connection> CanViewSensitiveInformationList { get; set; }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = StaticResources.RemoteDesktopManager;
            this.headerView.Image = ImageResources.GetSvgLargeImage("Warning", ImagePaletteType.Accent);

            // The text views only display lists, so editing is turned off.
            this.txtAddConnections.Editable = false;
            this.txtEditConnections.Editable = false;
            this.txtMoveConnections.Editable = false;
            this.txtViewPasswordConnections.Editable = false;
            this.txtViewSensitiveInformationConnections.Editable = false;

            this.DialogHost.OKButton.Title = UIResources.lblContinue;

            // CanAddList, CanEditList, CanMoveList, CanViewPasswordList and
            // CanViewSensitiveInformationList are enumerated here, so a null one throws at this
            // point.
            this.SetConnectionsText(this.txtAddConnections, this.CanAddList);
            this.SetConnectionsText(this.txtEditConnections, this.CanEditResult.CanEditList);
            this.SetConnectionsText(this.txtMoveConnections, this.CanMoveList);
            this.SetConnectionsText(this.txtViewPasswordConnections, this.CanViewPasswordList);
            this.SetConnectionsText(this.txtViewSensitiveInformationConnections, this.CanViewSensitiveInformationList);

            // A true flag means the tab at that index is removed. Index 0 is edit, 1 add, 2 move,
            // 3 view password, 4 view sensitive information, matching the nib's tab order. The
            // edit tab goes when the entry cannot be viewed or can be edited; each other tab goes
            // when its list is empty.
            bool[] indexOfTabToShow = new bool[]
            {
                    !this.CanEditResult.CanView || this.CanEditResult.CanEdit,
                    this.CanAddList.Count == 0,
                    this.CanMoveList.Count == 0,
                    this.CanViewPasswordList.Count == 0,
                    this.CanViewSensitiveInformationList.Count == 0
            };

            // Tabs past index 4 are always kept. Example: CanView and CanEdit true, only the move
            // list non-empty, gives flags [true, true, false, true, true], so only the move tab
            // remains.
            this.tvTypeItem.Items = this.tvTypeItem.Items.Where((tabItem, indexOfTabItem) => indexOfTabItem >= indexOfTabToShow.Length || indexOfTabToShow[indexOfTabItem] == false).ToArray();
        }

        /// <summary>
        /// Each name is expanded against this controller's engine and added with AppendLine, so the
        /// text ends with a newline; an empty list yields an empty string.
        /// </summary>
        private void SetConnectionsText(NSTextView textView, IEnumerable<Connection> connections)
        {
            StringBuilder sb = new StringBuilder();

            foreach (Connection connection in connections)
            {
                sb.AppendLine(connection.GetNameExpanded(this.Engine));
            }

            textView.Value = sb.ToString();
        }

        #endregion

        #region Outlets

        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        AppKit.NSTabView tvTypeItem { get; set; }

        [Outlet]
        AppKit.NSTextView txtAddConnections { get; set; }

        [Outlet]
        AppKit.NSTextView txtEditConnections { get; set; }

        [Outlet]
        AppKit.NSTextView txtMoveConnections { get; set; }

        [Outlet]
        AppKit.NSTextView txtViewPasswordConnections { get; set; }

        [Outlet]
        AppKit.NSTextView txtViewSensitiveInformationConnections { get; set; }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes each outlet that is set and clears the property, so a second call skips it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }

            if (this.txtAddConnections != null)
            {
                this.txtAddConnections.Dispose();
                this.txtAddConnections = null;
            }
            
            if (this.txtEditConnections != null)
            {
                this.txtEditConnections.Dispose();
                this.txtEditConnections = null;
            }
            
            if (this.txtMoveConnections != null)
            {
                this.txtMoveConnections.Dispose();
                this.txtMoveConnections = null;
            }
            
            if (this.txtViewPasswordConnections != null)
            {
                this.txtViewPasswordConnections.Dispose();
                this.txtViewPasswordConnections = null;
            }

            if (this.txtViewSensitiveInformationConnections != null)
            {
                this.txtViewSensitiveInformationConnections.Dispose();
                this.txtViewSensitiveInformationConnections = null;
            }

            if (this.tvTypeItem != null)
            {
                this.tvTypeItem.Dispose();
                this.tvTypeItem = null;
            }
        }

        #endregion
    }
        #endregion
}
