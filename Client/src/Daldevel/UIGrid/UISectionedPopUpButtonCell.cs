/*
 * A control cell that wraps a SectionedPopupButton with a rounded, bordered bezel. The same button
 * serves as both its native control and its native view.
 */
using AppKit;
using Client;

namespace Daldevel.UIGrid
{
    public class UISectionedPopUpButtonCell : UIControlCell
    {
        public UISectionedPopUpButtonCell()
        {
            Initialize();
        }

        public UISectionedPopUpButtonCell(float width) : base(width)
        {
            Initialize();
        }

        /// <summary>
        /// One point shorter than the 22-point cells in this grid, with a top padding one point
        /// larger.
        /// </summary>
        public override float Height => 21f;
        public Client.Controls.SectionedPopupButton NativeButton { get; private set; }
        public override NSControl NativeControl => NativeButton;
        public override NSView NativeView => NativeButton;

        private void Initialize()
        {
            NativeButton = new Client.Controls.SectionedPopupButton();
            NativeButton.BezelStyle = NSBezelStyle.Rounded;
            NativeButton.Bordered = true;
            NativeButton.TranslatesAutoresizingMaskIntoConstraints = false;

            TopPadding = 6f;
            RightPadding = 8f;
        }
    }
}
