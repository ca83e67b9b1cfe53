using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.CustomComponents;

/// <summary>
/// Settings row with a seek bar and a text label that mirrors its current progress.
/// </summary>
public class SettingNumberSelectorView : BaseSettingView, SeekBar.IOnSeekBarChangeListener
{
    protected override int LayoutResourceId => Resource.Layout.SettingNumberSelectorView;
    private int max;
    private int min;
    private SeekBar seekBar;
    private TextView txtValue;
    private LinearLayout vgNameType;

    public SettingNumberSelectorView(Context context) : base(context)
    {
        InitView();
    }

    public SettingNumberSelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        InitView();
    }

    public SettingNumberSelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        InitView();
    }

    public SettingNumberSelectorView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
        javaReference, transfer)
    {
        InitView();
    }

    /// <summary>
    /// Below API 26 the seek bar has no settable Min, so that bound is only stored in a field; Max
    /// is set on the seek bar on every version.
    /// </summary>
    public int Max
    {
        get
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) //API 26
                return seekBar.Max;

            return max;
        }
        set
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O) //API 26
            {
                max = value;
            }

            seekBar.Max = value;
        }
    }

    public int Min
    {
        get
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) //API 26
                return seekBar.Min;

            return min;
        }
        set
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O) //API 26
            {
                min = value;
                return;
            }

            seekBar.Min = value;
        }
    }

    /// <summary>
    /// Setting this moves the seek bar and rewrites the label together, so both always show the
    /// same number.
    /// </summary>
    public int Value
    {
        get => seekBar.Progress;
        set
        {
            seekBar.Progress = value;
            txtValue.Text = value.ToString();
        }
    }

    public LinearLayout VgNameType => vgNameType;

    /// <summary>
    /// Routes every progress change, user or programmatic, through Value so the label text stays in
    /// step with the bar.
    /// </summary>
    public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
    {
        Value = progress;
    }

    public void OnStartTrackingTouch(SeekBar seekBar)
    {
    }

    /// <summary>
    /// Click fires once when the drag ends, not on each intermediate progress step.
    /// </summary>
    public void OnStopTrackingTouch(SeekBar seekBar)
    {
        InvokeClick();
    }

    /// <summary>
    /// Restores only this view's own state, not its children's, so several rows sharing child ids
    /// in one screen do not overwrite each other's saved values.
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

        seekBar = FindViewById<SeekBar>(Resource.Id.seekBar);
        seekBar.SetOnSeekBarChangeListener(this);
        txtValue = FindViewById<TextView>(Resource.Id.tvValue);
        vgNameType = FindViewById<LinearLayout>(Resource.Id.vgNameType);
    }
}
