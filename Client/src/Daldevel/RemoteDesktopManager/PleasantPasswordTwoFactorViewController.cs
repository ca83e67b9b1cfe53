/*
 * Builds a dialog view that asks for a two-factor key for a named connection. It has a 75-point
 * header showing the given title above a grid with a label and a single text field. The text field
 * is bound through key-value binding to the exported Key property, so whatever the user types
 * lands in the key field and can be read back through Key.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class PleasantPasswordTwoFactorViewController : BaseViewController
    {
        private readonly string name;
        private readonly string title;
        /// <summary>
        /// Starts null and is written by the text field binding, not only by code.
        /// </summary>
        private string key;

        public PleasantPasswordTwoFactorViewController(string title, string connectionName)
        {
            this.title = title;
            name = connectionName;
        }

        /// <summary>
        /// The exported name "key" matches the name passed to WillChangeValue and DidChangeValue,
        /// so the bound text field is notified when Key is set from code.
        /// </summary>
        [Export("key")]
        public string Key
        {
            get => key;
            set
            {
                WillChangeValue(nameof(key));
                key = value;
                DidChangeValue(nameof(key));
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            HeaderView viewHeader = new()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Image = ImageResources.DashboardTwoFactorLarge,
                Title = title
            };

            View.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddSubview(viewHeader);
            // The fixed height of 75 is the same 75 that is added to the grid's height when the
            // preferred size is computed below.
            viewHeader.AddConstraint(NSLayoutConstraint.Create(viewHeader, NSLayoutAttribute.Height,
                NSLayoutRelation.Equal, 1, 75));
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(viewHeader, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(viewHeader, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(viewHeader, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0)
            });

            UIGrid.UIGrid standardGrid = new(Class.Name);
            UIBox box = standardGrid.CreateBox();

            UILabelCell label = new(UIResources.lblKeyFor + " " + this.name, true) {NativeLabel =
            {
                Alignment = NSTextAlignment.Left
            }};

            box.CreateStandardRow(label);

            UITextFieldCell txtBox = new(350);
            // ContinuouslyUpdatesValue pushes every edit into key at once, rather than only when
            // editing ends, so Key is current even while the field still has focus.
            txtBox.NativeTextField.Bind("value", this, nameof(key),
                new BindingOptions() { ContinuouslyUpdatesValue = true });

            box.CreateStandardRow(txtBox);
            
            var size = standardGrid.GetMinimumSize();
            // The grid's minimum size plus the 75-point header gives the dialog's preferred size.
            View.PreferredSize = new CoreGraphics.CGSize(size.Width, size.Height + 75);
            // Placing the grid under the header relies on the header having been added to View and
            // constrained first.
            standardGrid.EmbedUnder(View, viewHeader);
        }
    }
}
