/*
 * Shows a tooltip popup with a given message just below an anchor view. The constructor inflates
 * the tooltip layout once, and each ShowToolTip call reuses that view: it sets the text,
 * configures the popup window and places it at the anchor's bottom-left screen corner, which
 * getLocationOnScreen computes.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Client.PopupWindow
{
    public class WizardTooltipWindow
    {
        private readonly View rootView;

        private readonly LayoutInflater layoutInflater;

        private readonly Android.Widget.PopupWindow popupWindow;

        public WizardTooltipWindow(Context context)
        {
            popupWindow = new Android.Widget.PopupWindow(context);
            layoutInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // The layout is inflated with no parent, so this one view serves as ContentView on
            // every show.
            rootView = layoutInflater?.Inflate(Resource.Layout.WizardTooltipWindow, null);
        }

        public void ShowToolTip(View anchor, string text)
        {
            var txtMessage = rootView.FindViewById<TextView>(Resource.Id.txtMessage);
            txtMessage.Text = text;

            popupWindow.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            popupWindow.OutsideTouchable = true;
            popupWindow.Touchable = true;
            popupWindow.ContentView = rootView;
            popupWindow.Height = ViewGroup.LayoutParams.WrapContent;
            popupWindow.Width = ViewGroup.LayoutParams.WrapContent;
            // Focusable together with OutsideTouchable lets a touch outside the popup dismiss it.
            popupWindow.Focusable = true;

            var location = getLocationOnScreen(anchor);
            GravityFlags gravity = GravityFlags.NoGravity;
            int locationX = location.Left;
            int locationY = location.Bottom;

            popupWindow.ShowAtLocation(anchor, gravity, locationX, locationY);
        }

        private static Rect getLocationOnScreen(View anchor)
        {
            // GetLocationOnScreen fills only the first two slots, with x and y; the other two stay
            // zero and are not read.
            var location = new int[4];

            try
            {
                if (anchor == null) return null;
                anchor.GetLocationOnScreen(location);
            }
            catch (Java.Lang.NullPointerException)
            {
                return null;
            }

            var viewLocation = new Rect
            {
                Left = location[0],
                Top = location[1]
            };

            // For example, an anchor at screen position (40, 200) sized 100 by 50 gives Right 140
            // and Bottom 250, so the popup is shown at (40, 250).
            viewLocation.Right = viewLocation.Left + anchor.Width;
            viewLocation.Bottom = viewLocation.Top + anchor.Height;

            return viewLocation;
        }
    }
}
