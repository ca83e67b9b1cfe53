using System.Collections.Generic;
using System.Linq;
using Foundation;
using JumpType = Daldevel.RemoteDesktopManager.JumpType;

namespace Client.Scaffolds
{
	/// <summary>
	/// The jump host VPN's settings, as its editor reads and sets them: the jump kinds the entry may use, the
	/// chosen kind and the jump-hosts-only filter, each over the wrapped connection.
	/// </summary>
	public partial class VPNConnectionModel
	{
		private NSArray availableJumpTypes;

		/// <summary>
		/// Sets the jump kinds offered: an existing session always, the user vault's entries (picked or found
		/// by name) where the data source supports a user vault.
		/// </summary>
		public void UpdateInfo(bool isPrivate, bool isUserVaultSupported)
		{
			var jumpTypes = new List<JumpType> { JumpType.ExistingSession };

			if (isUserVaultSupported)
			{
				jumpTypes.Add(JumpType.PrivateVault);
				jumpTypes.Add(JumpType.PrivateVaultSearch);
			}

			this.WillChangeValue("availableJumpTypes");
			this.availableJumpTypes = UIHelper.GetEnumValuesIncluded(jumpTypes);
			this.DidChangeValue("availableJumpTypes");
		}

		[Export("availableJumpTypes")]
		public NSArray AvailableJumpTypes => this.availableJumpTypes ??= UIHelper.GetEnumValuesIncluded(new[] { JumpType.ExistingSession });

		[Export("jumpType")]
		public EnumValueModel JumpTypeValue
		{
			get => this.vPNConnection == null ? null : this.AvailableJumpTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this.vPNConnection.JumpType);
			set
			{
				if (value != null)
				{
					this.SetJumpType((JumpType)value.Value);
				}
			}
		}

		public void SetJumpType(JumpType jumpType)
		{
			this.WillChangeValue("jumpType");
			this.vPNConnection.JumpType = jumpType;
			this.DidChangeValue("jumpType");
			this.OnPropertyChanged(nameof(JumpTypeValue));
		}

		[Export("jumpFilterIsJumpHost")]
		public bool JumpFilterIsJumpHost
		{
			get => this.vPNConnection != null && this.vPNConnection.JumpFilterIsJumpHost;
			set
			{
				if (this.vPNConnection.JumpFilterIsJumpHost != value)
				{
					this.WillChangeValue("jumpFilterIsJumpHost");
					this.vPNConnection.JumpFilterIsJumpHost = value;
					this.DidChangeValue("jumpFilterIsJumpHost");
					this.OnPropertyChanged(nameof(JumpFilterIsJumpHost));
				}
			}
		}
	}
}
