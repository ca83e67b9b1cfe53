using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.CustomComponents;

/// <summary>
/// Settings row showing a text value, with an arrow icon beside it.
/// </summary>
public class SettingSelectorView : BaseSettingView
{
    protected override int LayoutResourceId => Resource.Layout.SettingSelectorView;

    private ImageView imgButMore;
    private TextView lblValue;
    private LinearLayout vgNameType;

    public SettingSelectorView(Context context) : base(context)
    {
        InitView();
    }

    public SettingSelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        InitView();
    }

    public SettingSelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        InitView();
    }

    public SettingSelectorView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        InitView();
    }

    public LinearLayout VgNameType => vgNameType;

    /// <summary>
    /// A non-empty value hides the arrow for good; a later empty value does not bring it back.
    /// </summary>
    public void SetValue(string value)
    {
        lblValue.Visibility = ViewStates.Visible;
        lblValue.Text = value;
        if (!string.IsNullOrEmpty(value)) imgButMore.Visibility = ViewStates.Gone;
    }

    /// <summary>
    /// Children are skipped on save and restore so rows that share child ids do not clash.
    /// </summary>
    protected override void DispatchRestoreInstanceState(SparseArray container)
    {
        DispatchThawSelfOnly(container);
    }

    protected override void DispatchSaveInstanceState(SparseArray container)
    {
        DispatchFreezeSelfOnly(container);
    }

    protected override void InitView()
    {
        base.InitView();
        // Only sets the arrow image; the field itself is assigned a few lines below to the same
        // view.
        var imgButMore = FindViewById<ImageView>(Resource.Id.imgButMore);
        imgButMore.SetImageDrawable((Drawable)ImageResources.GetSvgSmallImage(SvgNames.ArrowRightMedium));
        lblValue = FindViewById<TextView>(Resource.Id.tvValue);
        this.imgButMore = FindViewById<ImageView>(Resource.Id.imgButMore);
        vgNameType = FindViewById<LinearLayout>(Resource.Id.vgNameType);
    }
}
