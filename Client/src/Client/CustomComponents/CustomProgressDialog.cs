/*
 * Shows a modal loading box built in code rather than from a layout file, with an indeterminate
 * progress spinner and an optional message beside it. NewInstance stores the message in the
 * fragment arguments, and OnCreateView reads it back through Message to decide whether to add a
 * text view. OnResume clears the dialog window's background so only the bordered inner box shows.
 * SetMessage can change the text later, but only when a message view was built.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Resources;

namespace Client.CustomComponents {
    public class CustomProgressDialog : DialogFragment
    {
        /// <summary>
        /// Bundle key shared by NewInstance and Message; both must use the same key or the message
        /// is lost.
        /// </summary>
        private const string ARGUMENT_MESSAGE = "MESSAGE";


        /// <summary>
        /// Set only when the dialog is created with a non-empty message; SetMessage relies on it
        /// being null otherwise.
        /// </summary>
        TextView _messageView;
        public ProgressBar CircularProgress { get; private set; }

        /// <summary>
        /// Read from Arguments on every access, so OnCreateView sees the value stored by
        /// NewInstance, including after the framework recreates the fragment from its saved
        /// arguments.
        /// </summary>
        private string Message => Arguments.GetString(ARGUMENT_MESSAGE);

        public static CustomProgressDialog NewInstance(string message)
        {
            var fragment = new CustomProgressDialog();
            var bundle = new Bundle();

            bundle.PutString(ARGUMENT_MESSAGE, message);
            fragment.Arguments = bundle;

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var backgroundDrawableID = Resource.Drawable.linear_border_loading;

            var mainLayout = new RelativeLayout(Context)
            {
                Clickable = true
            };

            var mainLayoutParams = new RelativeLayout.LayoutParams(resources.small_progress_bar_width, resources.small_progress_bar_width);

            mainLayout.SetGravity(GravityFlags.Center);

            var mainInnerLayout = new LinearLayout(Context);

            var mainInnerLayoutParams = new LinearLayout.LayoutParams(resources.small_progress_bar_width, resources.small_progress_bar_width)
            {
                Gravity = GravityFlags.Center
            };

            mainInnerLayout.SetBackgroundResource(backgroundDrawableID);
            mainInnerLayout.SetPadding(resources.large_spacing, resources.large_spacing, resources.large_spacing, resources.large_spacing);
            mainInnerLayout.LayoutParameters = mainInnerLayoutParams;

            CircularProgress = new ProgressBar(Context) { Indeterminate = true };

            // The spinner is the only size scaled through DpiManager, and it gets a right margin
            // only when text follows it.
            var progressLayoutParams = new LinearLayout.LayoutParams(DpiManager.ScaleSize(resources.progress_bar_width), DpiManager.ScaleSize(resources.progress_bar_width))
            {
                Gravity = GravityFlags.Center,
                RightMargin = string.IsNullOrEmpty(Message) ? 0 : resources.large_spacing,
            };
            
            // With no message only the spinner is added and _messageView stays null.
            if (string.IsNullOrEmpty(Message))
            {
                
                mainInnerLayout.AddView(CircularProgress, progressLayoutParams);
            }
            else
            {
                var textLayoutParams = new LinearLayout.LayoutParams(resources.small_progress_bar_width, resources.small_progress_bar_width)
                {
                    Gravity = GravityFlags.Center,
                    RightMargin = resources.large_spacing
                };

                mainInnerLayout.AddView(CircularProgress, progressLayoutParams);
                
                // FreezesText makes the TextView save its current text in instance state, so text
                // set through SetMessage can be restored with the view.
                _messageView = new TextView(Context)
                {
                    FreezesText = true,
                    Text = Message,
                    Gravity = GravityFlags.Center
                };

                mainInnerLayout.AddView(_messageView, textLayoutParams);
            }
            
            mainLayout.AddView(mainInnerLayout);
            
            // Blocks dismissal by the back button or a touch outside, so the dialog closes only
            // when code dismisses it.
            Cancelable = false;

            mainLayout.LayoutParameters = mainLayoutParams;
            mainLayout.SetBackgroundColor(Color.Transparent);
            return mainLayout;
            
        }

        public override void OnResume()
        {
            base.OnResume();

            // Done on resume, once the dialog window exists; the null checks skip it when there is
            // no dialog or window.
            Dialog?.Window?.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
        }

        /// <summary>
        /// Does nothing before OnCreateView runs or when the dialog was opened without a message.
        /// </summary>
        public void SetMessage(string message)
        {
            if (_messageView != null)
                _messageView.Text = message;
        }
    }
}
