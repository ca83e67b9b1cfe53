/*
 * Combines a main add button with an expandable menu of floating action buttons for adding a
 * group, RDP, SSH or username/password entry, or pasting. When collapsed, vgMainFab shows
 * butAddEntry and the butShowMore arrow. ButShowMore_OnClick hides vgMainFab, shows vgMore and
 * turns vgMainBackground into a dimmed, clickable backdrop; DismissShowMore undoes all of that and
 * runs before each menu button raises its event. The Visible setters show or hide a menu label and
 * its button as a pair. HideTitle and ShowTitle shrink the main button to a narrow width and
 * restore it, sharing the text and titleHiding fields so a pending hide can be cancelled.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Resources;
using Google.Android.Material.FloatingActionButton;
using RemoteDesktopManager.Helpers;
using AndroidResource = Android.Resource;

namespace Client.CustomComponents
{
    public class DaldevelFabButton : LinearLayout
    {
        private Button butAddEntry = null!;
        private FloatingActionButton fabAddEntry = null!;
        private FloatingActionButton fabAddGroup = null!;
        private FloatingActionButton fabAddRDP = null!;
        private FloatingActionButton fabAddSSH = null!;
        private FloatingActionButton fabAddUsernamePassword = null!;
        private FloatingActionButton fabPasteSpecial = null!;
        private ImageButton butShowMore = null!;
        private TextView lblAddGroup = null!;
        private TextView lblAddRDP = null!;
        private TextView lblAddSSH = null!;
        private TextView lblAddUsernamePassword = null!;
        private TextView lblPasteSpecial = null!;
        /// <summary>
        /// Text last passed to SetText; ShowTitle restores it, falling back to
        /// UIResources.butAddEntry while it is still null.
        /// </summary>
        private string text;
        /// <summary>
        /// Set by HideTitle and cleared by ShowTitle; the action HideTitle posts checks it, so a
        /// ShowTitle that runs before the post cancels the hide.
        /// </summary>
        private bool titleHiding;
        private ViewGroup vgMainBackground = null!;
        private ViewGroup vgMainFab = null!;
        private ViewGroup vgMore = null!;
        private View viewSeparator = null!;

        public DaldevelFabButton(Context context) : base(context)
        {
            InitView();
        }

        public DaldevelFabButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitView();
        }

        public DaldevelFabButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitView();
        }

        /// <summary>
        /// InitView also runs on this handle constructor, which rebinds the fields and rewires the
        /// handlers for the wrapped view without inflating the layout again.
        /// </summary>
        protected DaldevelFabButton(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            InitView();
        }

        public bool GroupVisible
        {
            // Yields false when fabAddGroup is unset, because the lifted comparison of null with
            // Visible is false.
            get => fabAddGroup?.Visibility == ViewStates.Visible;
            set
            {
                if (fabAddGroup != null)
                {
                    // Label and button change together, and Gone rather than Invisible means the
                    // hidden pair takes no layout space.
                    lblAddGroup.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                    fabAddGroup.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Write-only, like the RDP, SSH and UsernamePassword setters; only GroupVisible can be
        /// read back.
        /// </summary>
        public bool PasteVisible
        {
            set
            {
                if (fabPasteSpecial != null)
                {
                    lblPasteSpecial.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                    fabPasteSpecial.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Set to true on expand and to false by DismissShowMore; assigning it directly changes no
        /// view.
        /// </summary>
        public bool IsExpanded { get; set; }

        public bool RDPVisible
        {
            set
            {
                // This guard, like the SSH and UsernamePassword ones, tests fabAddGroup, which
                // InitView sets in the same pass as the other menu buttons.
                if (fabAddGroup != null)
                {
                    lblAddRDP.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                    fabAddRDP.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        public bool SSHVisible
        {
            set
            {
                if (fabAddGroup != null)
                {
                    lblAddSSH.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                    fabAddSSH.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        public bool UsernamePasswordVisible
        {
            set
            {
                if (fabAddGroup != null)
                {
                    lblAddUsernamePassword.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                    fabAddUsernamePassword.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        public event System.Action? OnAddClick;

        public event System.Action? OnAddGroup;

        public event System.Action? OnAddRDP;

        public event System.Action? OnAddSSH;

        public event System.Action? OnAddUsernamePassword;

        public event System.Action? OnPasteSpecial;

        /// <summary>
        /// Returns the control to its collapsed state; calling it while already collapsed just
        /// reapplies the same settings.
        /// </summary>
        public void DismissShowMore()
        {
            IsExpanded = false;

            vgMainFab.Visibility = ViewStates.Visible;
            // Animates any horizontal offset of vgMainFab back to zero.
            vgMainFab.Animate().TranslationX(0);

            vgMainBackground.SetBackgroundResource(Resource.Color.transparent);
            vgMainBackground.Alpha = 1;
            // Dropping the handler and clearing Clickable stop the now transparent backdrop from
            // consuming taps.
            vgMainBackground.Click -= VgMainBackgroundOnClick;
            vgMainBackground.Clickable = false;

            vgMore.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Hides the arrow and separator and gives butAddEntry the rounded fab background. Padding
        /// becomes 5 left and 20 right, scaled by ScaleFactor; at 1.5 the int casts give 7 and 30
        /// pixels.
        /// </summary>
        public void HideMoreButton()
        {
            butShowMore.Visibility = ViewStates.Gone;
            viewSeparator.Visibility = ViewStates.Gone;

            butAddEntry.SetBackgroundResource(Resource.Drawable.daldevel_fab_rounded_background);

            butAddEntry.SetPadding((int)(5 * DpiManager.ScaleFactor), 0, (int)(20 * DpiManager.ScaleFactor), 0);
        }

        public void HideTitle()
        {
            // Skips when the text is already empty, which also leaves titleHiding untouched.
            if (string.IsNullOrEmpty(butAddEntry.Text))
            {
                return;
            }

            titleHiding = true;

            // Post queues the change on the view's message queue, so it runs after the current
            // event; the flag check inside lets a ShowTitle called in between win.
            Post(() =>
            {
                if (!titleHiding)
                {
                    return;
                }

                butAddEntry.Text = string.Empty;

                if (butAddEntry.LayoutParameters != null)
                {
                    // Sets the width to 40 times ScaleFactor pixels, e.g. 110 at 2.75; the null
                    // check skips the resize when no layout parameters exist yet.
                    butAddEntry.LayoutParameters.Width = (int)(40 * DpiManager.ScaleFactor);
                }
            });
        }

        /// <summary>
        /// Stores the text for later ShowTitle calls and applies it to the button now.
        /// </summary>
        public void SetText(string text)
        {
            this.text = text;
            butAddEntry.Text = text;
        }

        public void ShowTitle()
        {
            // Cleared before the early return so that a hide posted by HideTitle is cancelled even
            // when the text has not been removed yet.
            titleHiding = false;

            if (!string.IsNullOrEmpty(butAddEntry.Text))
            {
                return;
            }

            // If SetText was never called, text is null and the default label returns; after
            // SetText("Add"), "Add" is shown.
            butAddEntry.Text = text ?? UIResources.butAddEntry;

            if (butAddEntry.LayoutParameters != null)
            {
                // WrapContent undoes the fixed narrow width that HideTitle set.
                butAddEntry.LayoutParameters.Width = ViewGroup.LayoutParams.WrapContent;
            }
        }

        /// <summary>
        /// Expands the menu: the main button row is hidden while vgMore is shown over a 95% opaque
        /// backdrop.
        /// </summary>
        private void ButShowMore_OnClick(object sender, System.EventArgs e)
        {
            IsExpanded = true;

            vgMainFab.Visibility = ViewStates.Gone;
            vgMore.Visibility = ViewStates.Visible;

            vgMainBackground.SetBackgroundResource(Resource.Color.fab_layout_background);
            vgMainBackground.Alpha = 0.95f;
            vgMainBackground.Clickable = true;
            // Removing before adding keeps exactly one backdrop handler no matter how often the
            // menu is expanded.
            vgMainBackground.Click -= VgMainBackgroundOnClick;
            vgMainBackground.Click += VgMainBackgroundOnClick;
        }

        private void InitView()
        {
            // Skipping inflation when children exist avoids a second copy of the layout; every
            // lookup below binds to whichever children are present.
            if (ChildCount == 0)
            {
                LayoutInflater.From(Context)
                    .Inflate(Resource.Layout.DaldevelFabButton, this, true);
            }

            // The ! assumes the layout defines each id; a missing one makes the following member
            // access throw a NullReferenceException.
            butAddEntry = FindViewById<Button>(Resource.Id.butAddEntry)!;
            butAddEntry.Text = UIResources.butAddEntry;
            butAddEntry.SetCompoundDrawablesWithIntrinsicBounds(
                ImageResources.GetSvgImage(SvgNames.AddThin, ImagePaletteType.BrandPrimary, 24),
                null,
                null,
                null);

            // These lambda subscriptions are added on every InitView run, unlike butShowMore's
            // named handler below.
            butAddEntry.Click += (x, y) =>
            {
                OnAddClick?.Invoke();
            };

            butAddEntry.SetPadding((int)(10 * DpiManager.ScaleFactor), 0, (int)(8 * DpiManager.ScaleFactor), 0);

            fabAddEntry = FindViewById<FloatingActionButton>(Resource.Id.fabAddEntry)!;
            fabAddEntry.SetImageDrawable(ImageResources.GetSvgImage(SvgNames.AddThin, Color.FromArgb(23, 27, 31, 255), 32)); //#171B1FFF
            // The menu's own add button collapses the menu, then raises the same OnAddClick as
            // butAddEntry.
            fabAddEntry.Click += (x, y) =>
            {
                DismissShowMore();
                OnAddClick?.Invoke();
            };

            lblAddUsernamePassword = FindViewById<TextView>(Resource.Id.lblAddUsernamePassword)!;
            fabAddUsernamePassword = FindViewById<FloatingActionButton>(Resource.Id.fabAddUsernamePassword)!;
            // IsDarkTheme is read once here, so the five menu icons keep the colors of the theme
            // active at construction.
            fabAddUsernamePassword.SetImageDrawable(DarkThemeHelper.IsDarkTheme ? ImageResources.GetSvgImage(SvgNames.Credentials, Color.FromArgb(255, 255, 255, 179)) : ImageResources.GetSvgImage(SvgNames.Credentials, Color.FromArgb(23, 27, 31, 204))); //#FFFFFFB3 #171B1FCC
            // Collapsing before invoking means a subscriber already sees IsExpanded false and the
            // menu hidden.
            fabAddUsernamePassword.Click += (x, y) =>
            {
                DismissShowMore();
                OnAddUsernamePassword?.Invoke();
            };

            lblAddGroup = FindViewById<TextView>(Resource.Id.lblAddGroup)!;
            fabAddGroup = FindViewById<FloatingActionButton>(Resource.Id.fabAddGroup)!;
            fabAddGroup.SetImageDrawable(DarkThemeHelper.IsDarkTheme ? ImageResources.GetSvgImage(SvgNames.Folder, Color.FromArgb(255, 255, 255, 179)) : ImageResources.GetSvgImage(SvgNames.Folder, Color.FromArgb(23, 27, 31, 204))); //#FFFFFFB3 #171B1FCC
            fabAddGroup.Click += (x, y) =>
            {
                DismissShowMore();
                OnAddGroup?.Invoke();
            };

            lblAddSSH = FindViewById<TextView>(Resource.Id.lblAddSSH)!;
            fabAddSSH = FindViewById<FloatingActionButton>(Resource.Id.fabAddSSH)!;
            fabAddSSH.SetImageDrawable(DarkThemeHelper.IsDarkTheme ? ImageResources.GetSvgImage(SvgNames.Ssh, Color.FromArgb(255, 255, 255, 179)) : ImageResources.GetSvgImage(SvgNames.Ssh, Color.FromArgb(23, 27, 31, 204))); //#FFFFFFB3 #171B1FCC
            fabAddSSH.Click += (x, y) =>
            {
                DismissShowMore();
                OnAddSSH?.Invoke();
            };

            lblAddRDP = FindViewById<TextView>(Resource.Id.lblAddRDP)!;
            fabAddRDP = FindViewById<FloatingActionButton>(Resource.Id.fabAddRDP)!;
            fabAddRDP.SetImageDrawable(DarkThemeHelper.IsDarkTheme ? ImageResources.GetSvgImage(SvgNames.RDP, Color.FromArgb(255, 255, 255, 179)) : ImageResources.GetSvgImage(SvgNames.RDP, Color.FromArgb(23, 27, 31, 204))); //#FFFFFFB3 #171B1FCC
            fabAddRDP.Click += (x, y) =>
            {
                DismissShowMore();
                OnAddRDP?.Invoke();
            };

            lblPasteSpecial = FindViewById<TextView>(Resource.Id.lblPasteSpecial)!;
            fabPasteSpecial = FindViewById<FloatingActionButton>(Resource.Id.fabPasteSpecial)!;
            fabPasteSpecial.SetImageDrawable(DarkThemeHelper.IsDarkTheme ? ImageResources.GetSvgImage(SvgNames.Paste, Color.FromArgb(255, 255, 255, 179)) : ImageResources.GetSvgImage(SvgNames.Paste, Color.FromArgb(23, 27, 31, 204))); //#FFFFFFB3 #171B1FCC
            fabPasteSpecial.Click += (x, y) =>
            {
                DismissShowMore();
                OnPasteSpecial?.Invoke();
            };

            viewSeparator = FindViewById<View>(Resource.Id.viewSeparator)!;

            // These three containers are the ones ButShowMore_OnClick and DismissShowMore switch
            // between.
            vgMainBackground = FindViewById<ViewGroup>(Resource.Id.vgMainBackground)!;
            vgMainFab = FindViewById<ViewGroup>(Resource.Id.vgMainFab)!;
            vgMore = FindViewById<ViewGroup>(Resource.Id.vgMore)!;

            butShowMore = FindViewById<ImageButton>(Resource.Id.butShowMore)!;
            butShowMore.SetImageDrawable(ImageResources.GetSvgImage(SvgNames.ArrowUpMedium, ImagePaletteType.BrandPrimary, 24));
            // The named handler with -= then += keeps a single subscription when InitView runs
            // again on a view that already has one.
            butShowMore.Click -= ButShowMore_OnClick;
            butShowMore.Click += ButShowMore_OnClick;

            FindViewById<TextView>(Resource.Id.lblAddEntry)!.Text = UIResources.butAddEntry;
            // Each type label fills the butAddEntryTypeX format string with a type name from the
            // resource classes.
            FindViewById<TextView>(Resource.Id.lblAddGroup)!.Text = string.Format(UIResources.butAddEntryTypeX, BusinessResources.GroupConnectionType_Folder);
            FindViewById<TextView>(Resource.Id.lblAddUsernamePassword)!.Text = string.Format(UIResources.butAddEntryTypeX, BusinessResources.CredentialResolverConnectionType_Default);
            FindViewById<TextView>(Resource.Id.lblAddRDP)!.Text = string.Format(UIResources.butAddEntryTypeX, StaticResources.RDP);
            FindViewById<TextView>(Resource.Id.lblAddSSH)!.Text = string.Format(UIResources.butAddEntryTypeX, BusinessResources.ConnectionType_SSHShell);
            FindViewById<TextView>(Resource.Id.lblPasteSpecial)!.Text = UIResources.butPasteSpecial;
        }

        /// <summary>
        /// A tap on the dimmed backdrop collapses the menu.
        /// </summary>
        private void VgMainBackgroundOnClick(object? sender, System.EventArgs e)
        {
            DismissShowMore();
        }
    }
}
