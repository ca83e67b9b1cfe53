/*
 * Builds a dialog that shows a user name read-only, takes a new password in a password view with a
 * show/hide toggle, and offers a must-change-at-next-logon checkbox. Both results are read back
 * through Password and NextLogonOn once LoadView has created the controls.
 */
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public class ActiveDirectoryUserEditorViewController : BaseViewController
    {
        private readonly string name;
        private UICheckBoxCell nextLogonCheck;
        private UIPasswordViewCell passwordViewCell;
        
        public ActiveDirectoryUserEditorViewController(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Reads the checkbox cell's Enabled property. nextLogonCheck is assigned in LoadView, so
        /// reading this earlier throws NullReferenceException.
        /// </summary>
        public bool NextLogonOn => nextLogonCheck.Enabled;
        /// <summary>
        /// Null-conditional access returns null if LoadView has not yet created the password view.
        /// </summary>
        public string Password => passwordViewCell?.NativePasswordView?.Value;

        public override void LoadView()
        {
            View = new BaseView();

            HeaderView header = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.gbActiveDirectoryUserEditor,
                Image = ImageResources.ContactCustomerLarge
            };

            header.EmbedUnder(View);

            UIGrid.UIGrid grid = new UIGrid.UIGrid(Class.Name);
            UIBox box = grid.CreateBox();

            UITextFieldCell userCell = new UITextFieldCell { Enabled = false };
            userCell.NativeTextField.StringValue = name;

            box.CreateStandardRow(new UICell[]
            {
                new UILabelCell(UIResources.lblUser, hidden: true),
                userCell
            });

            passwordViewCell = new UIPasswordViewCell();
            passwordViewCell.NativePasswordView.ShowToggleButton = true;
            
            box.CreateStandardRow(new UICell[]
            {
                new UILabelCell(UIResources.lblPassword, hidden: true),
                passwordViewCell
            });

            nextLogonCheck = new UICheckBoxCell(UIResources.lblMustChangePasswordAtNextLogon);
            
            box.CreateCheckboxRow(new UICell[]
            {
                new UISpaceCell(),
                nextLogonCheck
            });

            // Uses the same sizing rule as the property editor: 75 points of height are added to
            // the grid's minimum height, and the width is at least 600.
            CGSize minimumSize = grid.GetMinimumSize();
            minimumSize.Height += 75;

            if (minimumSize.Width < 600)
            {
                minimumSize.Width = 600;
            }

            View.PreferredSize = minimumSize;
            grid.EmbedUnder(View, header);
        }
    }
}
