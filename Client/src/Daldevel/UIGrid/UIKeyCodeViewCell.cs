/*
 * A grid cell that shows a KeyCodeView inside a BorderView, which strokes a 2-point rectangle in
 * the quaternary label colour around its bounds. The grid sees the border view as the native view.
 * Initialize builds and nests both views, and Reinitialize pins the key code view 1 point inside
 * the border on every side.
 */
using Client;
using CoreGraphics;

namespace Daldevel.UIGrid
{
    public class UIKeyCodeViewCell : UICell
    {
        private class BorderView : AppKit.NSView
        {
            public override void DrawRect(CGRect dirtyRect)
            {
                base.DrawRect(dirtyRect);
                AppKit.NSColor.QuaternaryLabel.SetStroke();
                AppKit.NSBezierPath rect = AppKit.NSBezierPath.FromRect(Bounds);
                rect.LineWidth = 2f;
                rect.Stroke();
            }
        }

        /// <summary>
        /// The mode, Windows-representation and modifier flags are handed straight to the
        /// KeyCodeView. By default it uses KeyCode mode with both flags off.
        /// </summary>
        public UIKeyCodeViewCell(KeyCodeView.DataMode mode = KeyCodeView.DataMode.KeyCode,
            bool useWindowsRepresentation = false, bool showModifiers = false)
        {
            Initialize(mode, useWindowsRepresentation, showModifiers);
        }

        public UIKeyCodeViewCell(float width, KeyCodeView.DataMode mode = KeyCodeView.DataMode.KeyCode,
            bool useWindowsRepresentation = false, bool showModifiers = false) : base(width)
        {
            Initialize(mode, useWindowsRepresentation, showModifiers);
        }

        public override float Height => 22f;

        public AppKit.NSView NativeBorderView { get; private set; }
        public KeyCodeView NativeKeyCodeView { get; private set; }
        public override AppKit.NSView NativeView => NativeBorderView;

        public override void Reinitialize()
        {
            base.Reinitialize();

            // Insets of 1 and -1 leave a 1-point margin between the key code view and each edge of
            // the border view.
            NativeBorderView.AddConstraints(new[] {
                AppKit.NSLayoutConstraint.Create(NativeKeyCodeView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, NativeBorderView, AppKit.NSLayoutAttribute.Left, 1f, 1f),
                AppKit.NSLayoutConstraint.Create(NativeKeyCodeView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, NativeBorderView, AppKit.NSLayoutAttribute.Top, 1f, 1f),
                AppKit.NSLayoutConstraint.Create(NativeKeyCodeView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, NativeBorderView, AppKit.NSLayoutAttribute.Right, 1f, -1f),
                AppKit.NSLayoutConstraint.Create(NativeKeyCodeView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, NativeBorderView, AppKit.NSLayoutAttribute.Bottom, 1f, -1f)
            });
        }

        private void Initialize(KeyCodeView.DataMode mode, bool useWindowsRepresentation, bool showModifiers)
        {
            NativeKeyCodeView = new KeyCodeView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Mode = mode,
                UseWindowsRepresentation = useWindowsRepresentation,
                ShowModifiers = showModifiers
            };

            NativeBorderView = new BorderView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // The key code view must already be a subview of the border view, because the
            // constraints added in Reinitialize relate the two views.
            NativeBorderView.AddSubview(NativeKeyCodeView);

            TopPadding = 5f;
            RightPadding = 8f;
        }
    }
}
