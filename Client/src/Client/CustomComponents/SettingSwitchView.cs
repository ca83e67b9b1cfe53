using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Client.CustomComponents;

/// <summary>
/// Settings row with an on/off switch, toggled by tapping either the row or the switch.
/// </summary>
public class SettingSwitchView : BaseSettingView
{
    protected override int LayoutResourceId => Resource.Layout.SettingSwitchView;
    private const string CheckedState = "CheckedState";
    private const string SwitchState = "SwitchState";
    private Switch switchSetting;
    private LinearLayout vgNameType;

    public SettingSwitchView(Context context) : base(context)
    {
        InitView();
    }

    public SettingSwitchView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        InitView();
    }

    public SettingSwitchView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        InitView();
    }

    public SettingSwitchView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        InitView();
    }

    /// <summary>
    /// Handlers attach straight to the inner switch, so they fire on every change of Checked,
    /// including ones set from code.
    /// </summary>
    public event EventHandler<CompoundButton.CheckedChangeEventArgs> CheckedChange
    {
        add => switchSetting.CheckedChange += value;
        remove => switchSetting.CheckedChange -= value;
    }

    public bool Checked
    {
        get => switchSetting.Checked;
        set => switchSetting.Checked = value;
    }

    public LinearLayout VgNameType => vgNameType;

    /// <summary>
    /// Restores only this view's own state so rows sharing child ids keep their own switch values.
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

        switchSetting = FindViewById<Switch>(Resource.Id.switchSetting);
        vgNameType = FindViewById<LinearLayout>(Resource.Id.vgNameType);
        // Removing before adding keeps each handler attached only once if InitView runs again.
        Click -= RootView_OnClick;
        Click += RootView_OnClick;
        switchSetting.Click -= SwitchSetting_OnClick;
        switchSetting.Click += SwitchSetting_OnClick;
    }

    /// <summary>
    /// A tap on the row flips the switch but does not call InvokeClick, unlike a tap on the switch
    /// itself.
    /// </summary>
    private void RootView_OnClick(object sender, EventArgs e)
    {
        switchSetting.Checked = !switchSetting.Checked;
    }

    /// <summary>
    /// Flips Checked here after the switch's own tap handling, then reports the click.
    /// </summary>
    private void SwitchSetting_OnClick(object sender, EventArgs e)
    {
        switchSetting.Checked = !switchSetting.Checked;
        InvokeClick();
    }
}
