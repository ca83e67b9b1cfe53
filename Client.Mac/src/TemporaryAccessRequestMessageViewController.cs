/*
 * Shows a received access request in a nib-loaded dialog. The entity-taking constructor stores the
 * request and wraps it in a model exported to bindings as "model". AwakeFromNib then sets the
 * header title and hides the dialog host's cancel button.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TemporaryAccessRequestMessageViewController")]
	public class TemporaryAccessRequestMessageViewController : BaseViewController
	{
		#region Accessors
		
		[Outlet]
		private HeaderView hvHeader { get; set; }
		
		[Export("model")]
		private AccessRequestEntityModel ModelExport
		{
			get => _ModelExport;
			set
			{
				WillChangeValue(nameof(ModelExport));
				_ModelExport = value;
				DidChangeValue(nameof(ModelExport));
			}
		}
		private AccessRequestEntityModel _ModelExport;

		#endregion
		
		#region Members

		private AccessRequestEntity _TARequest;

		#endregion
		
		#region Constructors

		public TemporaryAccessRequestMessageViewController(IntPtr handle) : base(handle) { }
		
		[Export("initWithCoder:")]
		public TemporaryAccessRequestMessageViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Assigns the backing field directly, skipping the change notifications that the
		/// ModelExport setter would send.
		/// </summary>
		public TemporaryAccessRequestMessageViewController(AccessRequestEntity entity) : base("TemporaryAccessRequestMessageViewController", NSBundle.MainBundle)
		{
			_TARequest = entity;
			_ModelExport = new AccessRequestEntityModel(entity);
		}

		#endregion

		#region Methods
		
		/// <summary>
		/// Runs after the nib's outlets are connected, which is why hvHeader can be used here.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib(); 
			
			hvHeader.Title = UIResources.lblRequestMessage;
			
			DialogHost.CancelButton.Hidden = true;
		}

		private void ReleaseDesignerOutlets()
		{
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Hides the base View behind its concrete type; the cast throws InvalidCastException if
		/// the loaded view is of another class.
		/// </summary>
		public new TemporaryAccessRequestMessageView View => (TemporaryAccessRequestMessageView)base.View;

		#endregion
	}
}
