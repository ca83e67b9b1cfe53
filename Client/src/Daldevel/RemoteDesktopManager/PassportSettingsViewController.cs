using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Editor for passport entries, with the number shown in a maskable password view.
	/// </summary>
	[EditorForTypeDescriptor(typeof(DataEntryPassportConnectionTypeDescriptor))]
	[Register ("PassportSettingsViewController")]
    public class PassportSettingsViewController : BaseSettingsViewController
    {

		/// <summary>
		/// Initializes a new instance of the <see cref="Daldevel.RemoteDesktopManager.PassportSettingsViewController"/> class.
		/// </summary>
		/// <param name="handle">Handle.</param>
		public PassportSettingsViewController (System.IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Daldevel.RemoteDesktopManager.PassportSettingsViewController"/> class.
		/// </summary>
		/// <param name="coder">Coder.</param>
		[Export ("initWithCoder:")]
		public PassportSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		//Call to load from the XIB/NIB file
		/// <summary>
		/// Initializes a new instance of the <see cref="Daldevel.RemoteDesktopManager.PassportSettingsViewController"/> class.
		/// </summary>
		public PassportSettingsViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "PassportSettingsViewController", NSBundle.MainBundle)
		{
		}

		[Outlet]
		private Controls.RDMPasswordView pvPassportNumber { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (this.pvPassportNumber != null)
			{
				this.pvPassportNumber.Dispose();
				this.pvPassportNumber = null;
			}
		}

		/// <summary>
		/// Gets the type of the implementation.
		/// </summary>
		/// <value>The type of the implementation.</value>
		public PassportSettingsView View { get { return (PassportSettingsView)base.View; } }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.pvPassportNumber.ShowToggleButton = true;
			this.pvPassportNumber.ShowOptionButton = false;

			// The second binding to "value" on the next line replaces this one, so the text field
			// edits ConnectionModel.Password, not PassportNumber.
			this.pvPassportNumber.TextField.Bind(new NSString("value"), this.ConnectionModel.DataEntry, "PassportNumber", ObjectHelper.NSDictionaryEmpty);
			this.pvPassportNumber.TextField.Bind(new NSString("value"), this, "ConnectionModel.Password", ObjectHelper.NSDictionaryEmpty);
			// The password view itself stays bound to the model's password regardless of its text
			// field's binding.
			this.pvPassportNumber.Bind(new NSString("value"), ConnectionModel,"Password", ObjectHelper.NSDictionaryEmpty);

        }
	}
}
