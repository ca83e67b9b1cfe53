/*
 * Builds the path tab, where the default template path can be typed into a field bound to
 * DataSourceSettingsModel or picked with a folder button. The button opens a directory panel
 * through ShowOpenDirectoryPanel. The panel's callback writes the first chosen path back to the
 * model only if it names an existing directory. The chooseBtn field connects the button built by
 * PathTableView to Release, which detaches the click handler once the base release succeeds.
 */
using System;

using AppKit;
using Foundation;
using Client;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	public class DataSourceSettingsPathTabViewController : BgalvoTecSourceSettingsViewController
	{
        #region Constructors

        // Called when created from unmanaged code
        public DataSourceSettingsPathTabViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public DataSourceSettingsPathTabViewController(NSCoder coder) : base(coder)
		{
		}

		public DataSourceSettingsPathTabViewController() : base("DataSourceSettingsPathTabViewController", NSBundle.MainBundle)
		{
			
		}
        #endregion


        public override void LoadView()
		{
			// The root view is created first. The grid is then built, added as a subview and
			// constrained to fill the root on all four edges.
			this.View = new BaseView();
            var pathTable = this.PathTableView;
            this.View.AddSubview(pathTable);
			this.View.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(pathTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(pathTable, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(pathTable, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Leading, 1, 0),
				NSLayoutConstraint.Create(pathTable, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Trailing, 1, 0),
			});
		}

        /// <summary>
        /// The XIB path adds the path grid only when LoadView has not already built one. The
        /// chooseBtn field points at the most recently built button.
        /// </summary>
        public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            // Reading View runs LoadView when needed, which builds the grid itself.
            if (this.View == null || chooseBtn != null)
            {
                return;
            }

            var pathTable = this.PathTableView;
			this.View.AddSubview(pathTable);
			this.View.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(pathTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(pathTable, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(pathTable, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Leading, 1, 0),
				NSLayoutConstraint.Create(pathTable, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Trailing, 1, 0),
			});
		}

        /// <summary>
        /// Detaches the click handler only after the base release reports success. When the base
        /// returns false, the handler stays attached and false is passed on.
        /// </summary>
        public override bool Release()
        {
            if(!base.Release())
            {
                return false;
            }

            chooseBtn.Activated -= ChooseBtn_Activated;
            return true;
        }

        /// <summary>
        /// Replaced on every read of PathTableView; Release unhooks only the instance stored here
        /// at that moment.
        /// </summary>
        private UIButtonCell chooseBtn;

        private NSView PathTableView
        {
            get
            {
                // Makes the template field push each keystroke into DefaultTemplatePath instead of
                // waiting for editing to end.
                NSObjectExtensions.BindingOptions continuousUpdateOptions = new NSObjectExtensions.BindingOptions()
                {
                    ContinuouslyUpdatesValue = true,
                };

                UIGrid.UIGrid grid = new UIGrid.UIGrid("DataSourceSettingsTableViewController.cs");

                var box = grid.CreateBox();
                var templateRow = box.CreateRow(32);

                var lblDefaultTemplate = new UILabelCell(UIResources.lblDefaultTemplates, 200);
                templateRow.AddCell(lblDefaultTemplate);

                var templatePathField = new UITextFieldCell(400);
                templatePathField.NativeTextField.Bind("value", DataSourceSettingsModel, "DefaultTemplatePath", continuousUpdateOptions);
                templatePathField.RightPadding = 1;
                templateRow.AddCell(templatePathField);

                // Unhooks the button from the previous build before it is replaced, so a discarded
                // button no longer calls ChooseBtn_Activated.
                if (chooseBtn != null)
                {
                    chooseBtn.Activated -= ChooseBtn_Activated;
                }

                // LeftPadding 0 on the button and RightPadding 1 on the text field leave almost no
                // gap between them in the row.
                chooseBtn = new UIButtonCell(NSImage.ImageNamed("NSFolder"), true);
                chooseBtn.Activated += ChooseBtn_Activated;
                chooseBtn.LeftPadding = 0;

                templateRow.AddCell(chooseBtn);

                return grid.GetView();
            }
        }

        private void ChooseBtn_Activated(object sender, System.EventArgs e)
        {
            // Passes the current DefaultTemplatePath to the panel and names OnChooseBtn_Clicked as
            // the callback that receives the selection.
            DialogHelper.ShowOpenDirectoryPanel(false, true, OnChooseBtn_Clicked, DataSourceSettingsModel.DefaultTemplatePath, true);
        }

        /// <summary>
        /// Uses only the first entry of the selection. For example, {"/tmp/Templates"} naming an
        /// existing folder replaces DefaultTemplatePath. A null or empty array, a blank first entry
        /// or a folder that does not exist leaves the model unchanged.
        /// </summary>
        private void OnChooseBtn_Clicked(string[] path)
        {
            // The || conditions short-circuit, so path[0] is read only after the array is known to
            // have an entry, and Directory.Exists runs only on a non-blank string.
            if (ArrayUtils.IsNullOrEmpty(path) || (string.IsNullOrWhiteSpace(path[0]) || !System.IO.Directory.Exists(path[0])))
            {
                return;
            }

            DataSourceSettingsModel.DefaultTemplatePath = path[0];
        }
    }
}
