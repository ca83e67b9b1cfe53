using AppKit;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.UIGrid
{
    /// <summary>
    /// Grid cell wrapping a password view (field, reveal toggle and generator button); its control
    /// is the password field. The engine is that of the data source the password belongs to.
    /// </summary>
    public class UIPasswordViewCell : UIControlCell
    {
        public UIPasswordViewCell()
        {
            Initialize();
        }

        public UIPasswordViewCell(float width) : base(width)
        {
            Initialize();
        }

        public UIPasswordViewCell(ConnectionEngine engine)
        {
            Engine = engine;
            Initialize();
        }

        public UIPasswordViewCell(ConnectionEngine engine, float width) : base(width)
        {
            Engine = engine;
            Initialize();
        }

        public ConnectionEngine Engine { get; private set; }

        public override float Height => 22f;

        public RDMPasswordView NativePasswordView { get; private set; }

        public override NSControl NativeControl => NativePasswordView.TextField;

        public override NSView NativeView => NativePasswordView;

        private void Initialize()
        {
            NativePasswordView = new RDMPasswordView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            TopPadding = 5f;
            RightPadding = 8f;
        }
    }
}
