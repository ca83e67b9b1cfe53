/*
 * Android settings-list row with the subclass's layout inflated into it, and its named child views
 * bound to fields. Click handling, the enabled state and visibility all go through rootView, not
 * through this LinearLayout. The header, middle and footer methods pick a grouped-list background
 * and set margins, so consecutive rows can form one group. HaveHeader reports a real header (shown
 * through SetHeader) or a fake one. Every constructor runs InitView first, because the other
 * members dereference the fields it sets.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Daldevel.RemoteDesktopManager.Managers;
using _Microsoft.Android.Resource.Designer;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace Client.CustomComponents;

/// <summary>
/// Base for settings list rows; the layout must provide the view IDs looked up in InitView.
/// </summary>
public abstract class BaseSettingView : LinearLayout
{
    /// <summary>
    /// Assigned by InitView; SetImageGlow, SetImageIconVisibility and SetSubTitleVisiblity tolerate
    /// a null field here, while the other members dereference theirs directly.
    /// </summary>
    protected ImageView image;
    protected ViewGroup rootView;
    protected ImageView imageGlow;
    protected TextView lblHeader;
    protected TextView lblLabel;
    protected TextView lblSubtitle;
    protected ViewGroup vgIcons;

    /// <summary>
    /// Lets a row count as having a header for HaveHeader without showing the header label.
    /// </summary>
    private bool haveFakeHeader;

    /// <summary>
    /// Read by InitView during the base constructor, so the getter must not rely on anything a
    /// subclass constructor body assigns.
    /// </summary>
    protected abstract int LayoutResourceId { get; }

    protected BaseSettingView(Context context) : base(context)
    {
        InitView();
    }

    protected BaseSettingView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        InitView();
    }

    protected BaseSettingView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        InitView();
    }

    /// <summary>
    /// Unlike BaseDaldevelView, this JNI constructor also runs InitView, so the fields are set on
    /// every construction path.
    /// </summary>
    protected BaseSettingView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        InitView();
    }

    public event EventHandler Click
    {
        // Click handlers go to rootView, which is made clickable in InitView, rather than to this
        // LinearLayout.
        add { this.rootView.Click += value; }
        remove { this.rootView.Click -= value; }
    }

    /// <summary>
    /// The setter disables rootView's descendants and then rootView itself, and the getter reads
    /// only rootView, so the LinearLayout's own Enabled flag is left untouched.
    /// </summary>
    public override bool Enabled
    {
        get => rootView.Enabled;
        set
        {
            SetEnabled(value, rootView);
            rootView.Enabled = value;
        }
    }

    public virtual bool FullRounded => false;

    public ViewStates RootVisibility
    {
        get => rootView.Visibility;
        set => rootView.Visibility = value;
    }

    public string SubTitle
    {
        get => lblSubtitle.Text;
        set => lblSubtitle.Text = value;
    }

    public string Title
    {
        get => lblLabel.Text;
        set => lblLabel.Text = value;
    }

    public bool HaveHeader()
    {
        // True after SetHeader makes lblHeader visible or after SetFakeHeader; nothing here ever
        // clears haveFakeHeader.
        return lblHeader.Visibility == ViewStates.Visible || haveFakeHeader;
    }

    public void InvokeClick()
    {
        // Raises rootView's click, reaching handlers added through the Click event above.
        rootView.PerformClick();
    }

    public void SetFakeHeader()
    {
        haveFakeHeader = true;
    }

    public void SetFooterBackground()
    {
        // Footer rows get 10 scaled side margins and no top margin, so no gap opens above them.
        rootView.SetBackgroundResource(Resource.Drawable.setting_list_item_selector_footer);

        // Margins change only when rootView's layout params are LinearLayout params; otherwise
        // only the background changes.
        if (rootView.LayoutParameters is LayoutParams lParams)
        {
            lParams.SetMargins(DpiManager.ScaleSize(10), 0, DpiManager.ScaleSize(10), 0);
        }
    }

    public void SetHeader(string header)
    {
        lblHeader.Visibility = ViewStates.Visible;
        lblHeader.Text = header;
    }

    public void SetHeaderBackground()
    {
        // Unlike middle and footer rows, a header row gets a scaled top margin of 10, separating
        // its group from whatever precedes it.
        rootView.SetBackgroundResource(Resource.Drawable.setting_list_item_selector_header);

        if (rootView.LayoutParameters is LayoutParams lParams)
        {
            lParams.SetMargins(DpiManager.ScaleSize(10), DpiManager.ScaleSize(10), DpiManager.ScaleSize(10), 0);
        }
    }

    public void SetImage(Drawable image)
    {
        this.image.SetImageDrawable(image);
    }

    public void SetImageGlow(Drawable image)
    {
        imageGlow?.SetImageDrawable(image);
    }

    public void SetImageIconVisibility(ViewStates visibility)
    {
        if (vgIcons != null)
        {
            vgIcons.Visibility = visibility;
        }
    }

    public void SetMiddleBackground()
    {
        rootView.SetBackgroundResource(Resource.Drawable.setting_list_item_selector_middle);

        if (rootView.LayoutParameters is LayoutParams lParams)
        {
            lParams.SetMargins(DpiManager.ScaleSize(10), 0, DpiManager.ScaleSize(10), 0);
        }
    }

    /// <summary>
    /// Same margins as SetHeaderBackground but keeps the current background.
    /// </summary>
    public void SetNormalMargins()
    {
        if (rootView.LayoutParameters is LayoutParams lParams)
        {
            lParams.SetMargins(DpiManager.ScaleSize(10), DpiManager.ScaleSize(10), DpiManager.ScaleSize(10), 0);
        }
    }

    public void SetSubTitleVisiblity (ViewStates visibility)
    {
        if (lblSubtitle != null)
        {
            lblSubtitle.Visibility = visibility;
        }
    }

    /// <summary>
    /// Virtual and called from the constructors, so an override runs before the subclass's own
    /// constructor body.
    /// </summary>
    protected virtual void InitView()
    {
        // A view that already has children is not inflated again, so calling InitView twice
        // doesn't add a second copy of the layout; the lookups then bind to the existing children.
        if (this.ChildCount == 0)
        {
            LayoutInflater.From(this.Context)!.Inflate(this.LayoutResourceId, this, true);
        }
        this.lblLabel = this.FindViewById<TextView>(Resource.Id.tvName)!;
        this.lblSubtitle = this.FindViewById<TextView>(Resource.Id.tvType)!;
        this.lblHeader = this.FindViewById<TextView>(Resource.Id.tvHeader)!;
        this.vgIcons = this.FindViewById<ViewGroup>(Resource.Id.vgIcons)!;
        this.rootView = this.FindViewById<ViewGroup>(Resource.Id.rootView)!;
        // Needed so rootView takes the clicks routed to it by Click and InvokeClick.
        rootView.Clickable = true;
        this.image = this.FindViewById<ImageView>(Resource.Id.ivConnectionImage)!;
        this.imageGlow = this.FindViewById<ImageView>(Resource.Id.ivConnectionImageBackground)!;
    }

    private static void SetEnabled(bool enabled, ViewGroup viewGroup)
    {
        // Depth-first: each nested group's children are set before the group itself, e.g. the
        // views inside vgIcons, then vgIcons, and finally rootView back in the Enabled setter.
        for (int i = 0; i < viewGroup.ChildCount; i++)
        {
            View child = viewGroup.GetChildAt(i);
            if (child != null)
            {
                if (child is ViewGroup childView)
                {
                    SetEnabled(enabled, childView);
                }

                child.Enabled = enabled;
            }
        }
    }
}
