/*
 * Backs a form for editing a 32-bit (DWORD) or 64-bit (QWORD) registry value, keeping one unsigned
 * number that Key-Value Coding shows both as decimal and as hexadecimal text. Bindings read and
 * write the exported decimalValue and hexadecimalValue strings. Both setters parse the text and
 * pass the result to SetDecimalValue, which raises change notifications for both keys so the other
 * field refreshes. IsDWORD selects 32-bit parsing, hex formatting and formatter range, so it needs
 * to be set before the nib wakes and before any value is entered.
 */
using System;
using System.Linq;

using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNetWrapper;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.PropertiesForms;

using Client;
using Core;
using Device;

	
namespace Daldevel.RemoteDesktopManager
{
	[Register("ModifyRemoteRegistryKeyDQWORDValueView")]
	public class ModifyRemoteRegistryKeyDQWORDValueView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ModifyRemoteRegistryKeyDQWORDValueView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ModifyRemoteRegistryKeyDQWORDValueView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}

	public partial class ModifyRemoteRegistryKeyDQWORDValueViewController : BaseViewController
	{
		/// <summary>
		/// The single stored number; both displayed strings are derived from it on every read.
		/// </summary>
		private ulong _decimalValue = 0;
		private bool _isDecimal = false;
		private string _name = null;
		
		/// <summary>
		/// Chooses 32-bit over 64-bit handling in parsing, in hex formatting and for the formatters
		/// set up in AwakeFromNib.
		/// </summary>
		public bool IsDWORD { get; set; }
		
		[Export("name")]
		public string Name
		{
			get
			{
				return (_name);
			}
			set
			{
				WillChangeValue("name");
				_name = value;
				DidChangeValue("name");
			}
		}

		public new ModifyRemoteRegistryKeyDQWORDValueView View
		{
			get { return (ModifyRemoteRegistryKeyDQWORDValueView)base.View; }
		}

		[Export("decimalValue")]
		private string _exportDecimalValue
		{
			get
			{
				return _decimalValue.ToString();
			}
			set
			{
				ulong val;

				// For a DWORD, Convert.ToUInt32 throws OverflowException for text above
				// 4294967295, so the decimal range is enforced by the parse itself before the
				// result widens to ulong.
				if (IsDWORD == true)
				{
					val = Convert.ToUInt32(value, 10);
				}
				else
				{
					val = Convert.ToUInt64(value, 10);
				}

				SetDecimalValue(val);
			}
		}
		
		[Export("hexadecimalValue")]
		private string _exportHexadecimalValue
		{
			get
			{
				// Formats the stored value as uppercase hex without a prefix, for example 255
				// reads as "FF".
				return ConvertDecimalStringToHexadecimalString(_decimalValue.ToString());
			}
			set
			{
				// Hex text out of range becomes zero after a warning, as handled in
				// ConvertHexadecimalStringToDecimalValue.
				SetDecimalValue(ConvertHexadecimalStringToDecimalValue(value));
			}
		}
		
		[Export("isDecimal")]
		private bool _exportIsDecimal
		{
			get
			{
				return (_isDecimal);
			}
			set
			{
				WillChangeValue("isDecimal");
				_isDecimal = value;
				DidChangeValue("isDecimal");
			}
		}

		#region Constructors

		// Called when created from unmanaged code
		public ModifyRemoteRegistryKeyDQWORDValueViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ModifyRemoteRegistryKeyDQWORDValueViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the nib of this name from the main bundle.
		/// </summary>
		public ModifyRemoteRegistryKeyDQWORDValueViewController() : base("ModifyRemoteRegistryKeyDQWORDValueView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Instance Methods
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			this.hvHeaderView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonRemoteRegistryLarge;
			this.hvHeaderView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmModifyRemoteRegistryKeyDQWORDValue_WizardTitle;
			// Both formatters get the same width, so the decimal and hex fields accept the same
			// range.
			this.hexadecimalFormatter.IntBase = IsDWORD ? Client.Controls.IntegerBase.Unsigned32bits : Client.Controls.IntegerBase.Unsigned64bits;
			this.decimalFormatter.IntBase = IsDWORD ? Client.Controls.IntegerBase.Unsigned32bits : Client.Controls.IntegerBase.Unsigned64bits;
		}
		
		public ulong GetDecimalValue()
		{
			return _decimalValue;
		}
		
		public void SetDecimalValue(ulong value)
		{
			// The Will notifications for both keys come before the store and the Did notifications
			// after it, so observers of either field see the new value; the Did calls run in
			// reverse order.
			this.WillChangeValue("decimalValue");
			this.WillChangeValue("hexadecimalValue");
			
			_decimalValue = value;
			
			this.DidChangeValue("hexadecimalValue");
			this.DidChangeValue("decimalValue");
		}
		
		private string ConvertDecimalStringToHexadecimalString(string decimalString)
		{
			if (IsDWORD == true)
			{
				// The stored value is turned into decimal text and parsed back, then formatted
				// with "X"; the uint parse keeps DWORD output within 32 bits.
				return (uint.Parse(decimalString).ToString("X"));
			}
			else
			{
				return (ulong.Parse(decimalString).ToString("X"));
			}
		}
		
		private ulong ConvertHexadecimalStringToDecimalValue(string hexadecimalString)
		{
			if (IsDWORD == true)
			{
				try
				{
					// For example "1FFFFFFFF" overflows a DWORD, shows the DWORD warning, is
					// logged without interrupting the user and yields 0.
					return (Convert.ToUInt32(hexadecimalString, 16));
				}
				catch (OverflowException ex)
				{
					Kernel.UIService.ShowWarningMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheDecimalValueEnteredIsGreaterThanTheMaximumValueOfADWORD32bitnumber, false);
					LogManager.LogSilentError(ex);
					// Zero is the fallback value, so both fields reset to 0 after an overflow.
					return (0);
				}
			}
			else
			{
				try
				{
					// Same handling for a QWORD, where more than 16 significant hex digits
					// overflow.
					return (Convert.ToUInt64(hexadecimalString, 16));
				}
				catch (OverflowException ex)
				{
					Kernel.UIService.ShowWarningMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheDecimalValueEnteredIsGreaterThanTheMaximumValueOfAQWORD64bitnumber, false);
					LogManager.LogSilentError(ex);
					return (0);
				}
			}
		}
		
		#endregion
	}
}
