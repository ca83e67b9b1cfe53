/*
 * Backs a form for editing a multi-string registry value, exposing the value name and the data
 * through Key-Value Coding for bindings. The strings are held as one newline-separated text block
 * under the data key, and ValueData converts between that block and a string array.
 */
using System;
using System.Linq;

using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.PropertiesForms;

using Client;
using Core;
using Daldevel.Utils;


namespace Daldevel.RemoteDesktopManager
{
	[Register("ModifyRemoteRegistryKeyMultiStringValueView")]
	public class ModifyRemoteRegistryKeyMultiStringValueView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ModifyRemoteRegistryKeyMultiStringValueView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ModifyRemoteRegistryKeyMultiStringValueView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}

	public partial class ModifyRemoteRegistryKeyMultiStringValueViewController : BaseViewController
	{
		/// <summary>
		/// Holds all strings joined with "\n"; null until ValueData or a binding sets it.
		/// </summary>
		private string _data = null;
		private string _name = null;
		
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


		/// <summary>
		/// Joining and splitting on "\n" keep the items intact only when no item contains a newline
		/// itself; for example {"a","b"} is stored as "a\nb" and read back as two items.
		/// </summary>
		public string[] ValueData
		{
			get
			{
				// Null or empty text yields an empty array rather than one empty entry.
				return (string.IsNullOrEmpty(this._exportData) ? new string[] { } : this._exportData.Split('\n'));
			}
			set
			{
				if (value == null || value.Length == 0)
				{
					this._exportData = string.Empty;
				}
				else
				{
					string oldValue = String.Empty;
					// Each item is appended with a trailing newline and the final one is then cut
					// off; for example {"a",""} gives "a\n", which splits back into {"a",""}.
					value.ForEach((x) => { oldValue += x + "\n"; });
					this._exportData = oldValue.Substring(0, oldValue.Length - 1);
				}
			}
		}

		public new ModifyRemoteRegistryKeyMultiStringValueView View
		{
			get { return (ModifyRemoteRegistryKeyMultiStringValueView)base.View; }
		}

		/// <summary>
		/// Private but exported, so bindings and ValueData share one store and both raise the data
		/// change notifications.
		/// </summary>
		[Export("data")]
		private string _exportData
		{
			get
			{
				return (_data);
			}
			set
			{
				WillChangeValue("data");
				_data = value;
				DidChangeValue("data");
			}
		}

		#region Constructors
		
		// Called when created from unmanaged code
		public ModifyRemoteRegistryKeyMultiStringValueViewController(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ModifyRemoteRegistryKeyMultiStringValueViewController(NSCoder coder) : base(coder)
		{
		}
		
		public ModifyRemoteRegistryKeyMultiStringValueViewController() : base("ModifyRemoteRegistryKeyMultiStringValueView", NSBundle.MainBundle)
		{
		}
		
		#endregion

		#region Instance Methods
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			this.hvHeaderView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonRemoteRegistryLarge;
			this.hvHeaderView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmModifyRemoteRegistryKeyMultiStringValue_WizardTitle;
		}
		
		#endregion
		
	}
}
