/*
 * A grid cell that hosts a PortSelectorView as its 22-point-tall native view. When the cell is
 * reinitialized, that view rebuilds its own constraints.
 */
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.UIGrid
{
    public class UIPortSelectorViewCell : UICell
    {
        public UIPortSelectorViewCell()
        {
            Initialize();
        }

        public UIPortSelectorViewCell(float width) : base(width)
        {
            Initialize();
        }

        public override float Height => 22f;

        public PortSelectorView NativePortSelectorView { get; private set; }

        public override AppKit.NSView NativeView => NativePortSelectorView;

        public override void Reinitialize()
        {
            base.Reinitialize();
            // Runs after the base reinitialization, so the port selector's internal constraints
            // are rebuilt last.
            NativePortSelectorView.ReinitializeConstraints();
        }


        private void Initialize()
        {
            NativePortSelectorView = new PortSelectorView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            TopPadding = 5f;
            RightPadding = 8f;
        }
    }
}
