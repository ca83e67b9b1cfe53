/*
 * Builds the preferences page for what happens when the application closes: three checkboxes in
 * one titled box, each bound by key to a property of this controller that reads and writes the
 * matching field of the inherited Model. LoadView fills the grid rows, creates the root view and
 * pins the grid's scroll view to its edges. Initialize sets the page title from the resources and
 * then runs the base initialization.
 */
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using static Client.AppkitConstants;

namespace Daldevel.RemoteDesktopManager
{
    public class ApplicationCloseGeneralPreferencesViewController : BasePreferencesViewController
    {
        /// <summary>
        /// The grid is created with the controller but filled only in LoadView, where its scroll
        /// view becomes the page's whole content.
        /// </summary>
        UIGrid.UIGrid grid = new UIGrid.UIGrid("applicationGeneralClosePreferencePanelView");

        [Export("initWithCoder:")]
        public ApplicationCloseGeneralPreferencesViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public ApplicationCloseGeneralPreferencesViewController():base("ApplicationGeneralClosePreferencesViewController")
        {
        }
        
        public override AppKit.NSImage Icon => AppKit.NSImage.ImageNamed(NSImageNamePreferencesGeneral);

        /// <summary>
        /// The Export names are the binding keys used in LoadView, and nameof(Model.ConfirmExit)
        /// yields the same text, so each checkbox reaches these wrappers and, through them, Model.
        /// </summary>
        [Export("ConfirmExit")]
        public bool ConfirmExit { get => Model.ConfirmExit; set => Model.ConfirmExit = value; }

        [Export("CheckOpenedConnectionOnClose")]
        public bool CheckOpenedConnectionOnClose { get => Model.CheckOpenedConnectionOnClose; set => Model.CheckOpenedConnectionOnClose = value; }

        [Export("CheckCheckedOutConnectionOnClose")]
        public bool CheckCheckedOutConnectionOnClose { get => Model.CheckCheckedOutConnectionOnClose; set => Model.CheckCheckedOutConnectionOnClose = value; }

        public override void LoadView()
        {
            UIBox box = grid.CreateBox(UIResources.gbApplicationClose);

            // One row per option, each 32 high, filled in the same order below.
            var option1 = box.CreateRow(32, null);
            var option2 = box.CreateRow(32, null);
            var option3 = box.CreateRow(32, null);

            UICheckBoxCell option1Cell = new UICheckBoxCell(UIResources.lblConfirmExit);
            option1Cell.NativeButton.Bind("cellValue", this, nameof(Model.ConfirmExit), null);
            option1.AddCell(option1Cell);
            
            UICheckBoxCell option2Cell = new UICheckBoxCell(UIResources.lblCheckOpenedConnectionOnClose);
            option2Cell.NativeButton.Bind("cellValue", this, nameof(Model.CheckOpenedConnectionOnClose), null);
            option2.AddCell(option2Cell);
            
            UICheckBoxCell option3Cell = new UICheckBoxCell(UIResources.lblVerifyCheckedOutSessionsOnClose);
            option3Cell.NativeButton.Bind("cellValue", this, nameof(Model.CheckCheckedOutConnectionOnClose), null);
            option3.AddCell(option3Cell);

            View = new BaseView(new CoreGraphics.CGRect(0, 0, 410, 200));

            var scrollView = grid.GetView();
            // Multiplier 1 and constant 0 on all four edges make the scroll view fill the 410 by
            // 200 view exactly.
            View.AddConstraints(new[]{
                AppKit.NSLayoutConstraint.Create(scrollView, AppKit.NSLayoutAttribute.Leading, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Leading, 1f, 0f),
                AppKit.NSLayoutConstraint.Create(scrollView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Top, 1f, 0f),
                AppKit.NSLayoutConstraint.Create(scrollView, AppKit.NSLayoutAttribute.Trailing, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Trailing, 1f, 0f),
                AppKit.NSLayoutConstraint.Create(scrollView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Bottom, 1f, 0f)
            });

            View.AddSubview(scrollView);
        }

        protected override void Initialize()
        {
            Title = UIResources.butApplicationClose;

            base.Initialize();
        }
    }
}
