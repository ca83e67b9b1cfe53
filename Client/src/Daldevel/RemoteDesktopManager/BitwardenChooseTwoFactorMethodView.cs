/*
 * Lets the user choose one Bitwarden two-factor method from those the caller allows. The main
 * constructor splits every MfaMethod value into an included list and an excluded list that is its
 * exact complement, and preselects the first included method. AvailableMfaMethods builds the list
 * shown to the user once from these lists and caches it. CurrentMfaMethod converts between that
 * list's EnumValueModel entries and the stored enum selection.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Foundation;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Client.Scaffolds;
	using PasswordManagerAccess.Bitwarden.Ui;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;

	[Register("BitwardenChooseTwoFactorMethodView")]
    public class BitwardenChooseTwoFactorMethodView : BaseView
    {
        public BitwardenChooseTwoFactorMethodView (IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BitwardenChooseTwoFactorMethodView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("BitwardenChooseTwoFactorMethodViewController")]
    public class BitwardenChooseTwoFactorMethodViewController : BaseViewController
    {
        // { At least one item must be present in the list, and it's sent from the caller as such, but if it doesn't,
        //   this is built internally. Moved out so we can keep track of the logic easily. }

	    private readonly List<MfaMethod> includedMethods;
        // { Keep track of any excluded methods for future reference. Should be `TimeBasedOtp` by default. }

	    private readonly List<MfaMethod> excludedMethods = new()
	    {
		    MfaMethod.DeviceApproval,
		    MfaMethod.MicrosoftTokenTimeBasedOtp,
		    MfaMethod.YubicoHardwareTokenTimeBasedOtp,
		    MfaMethod.EmailCode,
		    MfaMethod.DuoWeb,
		    MfaMethod.AppSmsCode
	    };
	    // { Cached values. }

	    private NSArray availableMfaMethodsValue;
	    /// <summary>
	    /// Stored as the enum value; IsSelected compares it against each EnumValueModel's integer
	    /// value.
	    /// </summary>
	    private MfaMethod selectedMfaMethodValue;

	    private HeaderView headerViewValue;

	    /// <summary>
	    /// Reading returns the AvailableMfaMethods entry matching the selection, or null if none
	    /// matches. Writing accepts only values defined in MfaMethod and falls back to the first
	    /// included method otherwise.
	    /// </summary>
	    [Export("currentMfaMethod")]
	    public EnumValueModel CurrentMfaMethod
	    {
		    get => NSArray.FromArray<EnumValueModel>(this.AvailableMfaMethods).FirstOrDefault(this.IsSelected);
		    set
		    {
			    WillChangeValue("currentMfaMethod");

			    if (value is not null && Enum.IsDefined(typeof(MfaMethod), value.Value))
			    {
				    this.selectedMfaMethodValue = (MfaMethod)value.Value;
				    
			    }
			    else
			    {
				    // includedMethods is never empty, since the constructor builds a fallback
				    // list when the caller supplies no usable method.
				    this.selectedMfaMethodValue = this.includedMethods[0];
			    }

			    DidChangeValue("currentMfaMethod");
		    }
	    }

	    /// <summary>
	    /// Built on first read and cached, so later changes to the lists are not reflected. When
	    /// includedMethods is null every MfaMethod value is listed; otherwise the full list goes
	    /// through UIHelper.FilterEnumValues with excludedMethods.
	    /// </summary>
	    [Export("availableMfaMethods")]
	    private NSArray AvailableMfaMethods
	    {
		    get
		    {
			    return this.availableMfaMethodsValue ??= (this.includedMethods is null
				    ? UIHelper.GetEnumValues<MfaMethod>()!
				    : UIHelper.FilterEnumValues<MfaMethod>(UIHelper.GetEnumValues<MfaMethod>(), this.excludedMethods));
		    }
	    }

		#region Properties

		public new BitwardenChooseTwoFactorMethodView View => (BitwardenChooseTwoFactorMethodView)base.View;

		[Outlet]
		private HeaderView headerView
		{
			get => this.headerViewValue;
			set => this.headerViewValue = value;
		}

		#endregion

		#region Constructors

		public BitwardenChooseTwoFactorMethodViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public BitwardenChooseTwoFactorMethodViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Example: given [EmailCode, DeviceApproval], DeviceApproval is dropped, leaving
        /// [EmailCode]. EmailCode is removed from the excluded list, and every other value is added
        /// there. EmailCode becomes the selection.
        /// </summary>
        public BitwardenChooseTwoFactorMethodViewController(MfaMethod[] availableMethods) : 
		        base("BitwardenChooseTwoFactorMethodViewController", NSBundle.MainBundle)
        {
            
            this.includedMethods = availableMethods.ToList();
            // DeviceApproval is never offered, even when the caller lists it.
            var deviceDependentRemoved = this.includedMethods.Remove(MfaMethod.DeviceApproval);
            // If nothing usable remains, every MfaMethod value not in the default excluded list is
            // used instead.
            if (this.includedMethods.Count == 0)
            {
                this.includedMethods.AddRange(Enum.GetValues(typeof(MfaMethod)).Cast<MfaMethod>()
                    .Where(m => !this.excludedMethods.Contains(m)).ToList());
            }

			// First the allowed methods are removed from excludedMethods. Then every value that is
			// not included is added, so the excluded list ends up as the exact complement of the
			// included list.
			foreach (var x in this.includedMethods)
			{
				var removed = this.excludedMethods.Remove(x);
			}

			this.excludedMethods.AddRange(Enum.GetValues(typeof(MfaMethod)).Cast<MfaMethod>()
				.Where(m => !this.includedMethods.Contains(m) && !this.excludedMethods.Contains(m)).ToList());

			// Safe to index because the fallback above guarantees at least one entry.
			this.selectedMfaMethodValue = this.includedMethods[0];
		}
		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.gbBitwardenChooseTwoFactorMethod;
			this.headerView.Image = ImageResources.DashboardBitwardenLarge;
		}

		// { IsSelected checks if the currently selected value is the probed method. }

		private bool IsSelected(EnumValueModel em)
		{
			// Compares the integer value of the entry with the integer cast of the selected enum.
			return em.Value == (int)this.selectedMfaMethodValue;
		}

		/// <summary>
		/// Disposes the header outlet and clears it.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.headerView != null)
			{
				this.headerView.Dispose();
				this.headerView = null;
			}
		}
	}
}
