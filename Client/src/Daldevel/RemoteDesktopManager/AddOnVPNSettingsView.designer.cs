namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.CodeDom.Compiler;

    using Foundation;

    using AppKit;



    using Client;

    [Register("AddOnVPNSettingsViewController")]
    [EditorForTypeDescriptorAttribute(typeof(Business.VPNTypeDescriptors.AddOnVPNTypeDescriptor))]
    public class AddOnVPNSettingsViewController : VPNSettingsViewController
    {
        private VPNSettingsViewController _settingsController;

        public AddOnVPNSettingsViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public AddOnVPNSettingsViewController(NSCoder coder) : base(coder) { }

        public AddOnVPNSettingsViewController(Business.IConnectionTypeDescriptor descriptor)
            : base(descriptor, Resources.Strings.AddOnVPNSettingsViewTitle, NSBundle.MainBundle) { }

        public override AppKit.NSView AdvancedView { get { return _settingsController != null ? _settingsController.AdvancedView : null; } }

        public override AppKit.NSView SettingsView { get { return _settingsController != null ? _settingsController.SettingsView : null; } }

        [Outlet]
        private NSBox boxAddOnSettingsView { get; set; }

        public AddOnVPNSettingsView View
        {
            get { return (AddOnVPNSettingsView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            _settingsController = (VPNSettingsViewController) ViewControllerFactories.AddOnSettingsView.CreateController(this.ConnectionTypeDescriptor);

            if (_settingsController != null)
            {
                _settingsController.ConnectionEditMode = ConnectionEditMode;
                _settingsController.IsNew = IsNew;

                _settingsController.Bind(new NSString(nameof(IsValid)), this, nameof(IsValid), ObjectHelper.NSDictionaryEmpty);
                _settingsController.Bind(new NSString(nameof(KeyableSettingsHashCode)), this, nameof(KeyableSettingsHashCode), ObjectHelper.NSDictionaryEmpty);
                _settingsController.Bind(new NSString(nameof(AdvancedKeyableSettingsHashCode)), this, nameof(AdvancedKeyableSettingsHashCode), ObjectHelper.NSDictionaryEmpty);
                _settingsController.Bind(new NSString(nameof(Credential)), this, nameof(Credential), ObjectHelper.NSDictionaryEmpty);

                boxAddOnSettingsView.ContentView = _settingsController.View;
            }
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            return _settingsController == null || _settingsController.OnBeforeOKClick();
        }

        public override void SaveConnectionFromControls(Business.Connection connection)
        {
            if (_settingsController != null)
            {
                _settingsController.SaveConnectionFromControls(connection);
            }
        }

        public override void SetToDefault()
        {
            if (_settingsController != null)
            {
                _settingsController.SetToDefault();
            }
        }

        void ReleaseDesignerOutlets()
        {
            if (boxAddOnSettingsView != null)
            {
                boxAddOnSettingsView.Dispose();
                boxAddOnSettingsView = null;
            }
        }

    }

    [Register("AddOnVPNSettingsView")]
    public class AddOnVPNSettingsView : BaseView
    {
        public AddOnVPNSettingsView(IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public AddOnVPNSettingsView(NSCoder coder)
            : base(coder)
        {

        }

        void ReleaseDesignerOutlets()
        {
        }

    }
}
