/*
 * Shows a single link in a read-only text field and copies it to the clipboard, either from a copy
 * button or when OK is accepted. LoadView pins a fixed-height header to the top of the view,
 * builds one grid row holding a label, the bound text field and the button, then sizes the view
 * from the grid's minimum size plus room for the header. The link is fixed at construction and
 * reaches the text field only through the exported property.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

public class CreateShareableLinkViewController : BaseViewController
{
    #region Properties

    readonly string link;
    /// <summary>
    /// Exported under the key "link" so the text field binding on "self.link" can read it; with a
    /// readonly backing field and no setter, the bound value never changes after construction.
    /// </summary>
    [Export("link")]
    private string Link => link;

    #endregion

    #region Constructors

    public CreateShareableLinkViewController(Managers.ConnectionEngine engine, string link) : base(engine)
    {
        this.link = link;
    }

    #endregion

    #region Methods

    public override void LoadView()
    {
        base.LoadView();
        var uiGrid = new UIGrid.UIGrid(Class.Name);

        var header = new HeaderView
        {
            TranslatesAutoresizingMaskIntoConstraints = false,
            Title = UIResources.gbDaldevelSendShareableLink,
            Image = ImageResources.RibbonCredentialsLarge
        };
        View.AddSubview(header);
        // The 75-point header height here is the same 75 added to the preferred height below, so
        // the two must change together.
        header.AddConstraint(NSLayoutConstraint.Create(header, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 75));
        View.AddConstraints(new NSLayoutConstraint[]
        {
            NSLayoutConstraint.Create(header, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(header, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, View, NSLayoutAttribute.Trailing, 1, 0),
            NSLayoutConstraint.Create(header, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 0),
        });

        var box = uiGrid.CreateBox();

        var linkTextField = new UITextFieldCell(300);
        linkTextField.NativeTextField.Bind("value", this, "self.link", new BindingOptions() { ContinuouslyUpdatesValue = true });
        // Disabled so the user cannot edit the link; copying is done by the button or OK instead.
        linkTextField.NativeTextField.Enabled = false;

        var butCopy = new UIButtonCell(Properties.Resources.CopyTemplate);
        EventSubscriptionHandler.RegisterEventHandler(butCopy_Click, eventHandler => butCopy.NativeButton.Activated += eventHandler, eventHandler => butCopy.NativeButton.Activated -= eventHandler);

        box.CreateStandardRow(new UILabelCell(UIResources.lblLink, 100, true),
            linkTextField,
            butCopy);

        var size = uiGrid.GetMinimumSize();
        // Pads the grid's minimum size by 20 in width and by the header's 75 in height, e.g. a
        // 400x60 grid gives a 420x135 view.
        View.PreferredSize = new CoreGraphics.CGSize(size.Width + 20, size.Height + 75);

        uiGrid.EmbedUnder(View, header);
    }

    #endregion

    #region Action methods

    public override bool OnBeforeOKClick()
    {
        // When the base check rejects the click, this returns false and nothing is copied.
        if (!base.OnBeforeOKClick())
        {
            return false;
        }

        // Accepting the dialog copies the link too, with the same call as the copy button, so the
        // user ends up with it on the clipboard either way.
        ClipboardManager.Copy(Engine, Link, false, false);

        return true;
    }

    private void butCopy_Click(object sender, EventArgs e)
    {
        ClipboardManager.Copy(Engine, Link, false, false);
    }

    #endregion
}
