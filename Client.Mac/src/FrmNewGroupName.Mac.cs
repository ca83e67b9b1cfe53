/*
 * Backs the dialog step that asks for a group name when adding from a template. The constructor
 * seeds groupName with the old group and keeps the template name. After the nib loads, the header
 * is filled in and the OK button's enabled state is bound to groupName through a value
 * transformer. GroupName raises key-value notifications on each set, so the binding re-evaluates
 * whenever the name changes.
 */
using System;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AddFromTemplateGroupView")]
	public class AddFromTemplateGroupView : BaseView
	{
		public AddFromTemplateGroupView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AddFromTemplateGroupView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("AddFromTemplateGroupViewController")]
	public class AddFromTemplateGroupViewController : BaseViewController
	{
		private readonly string _templateName;

		public AddFromTemplateGroupViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AddFromTemplateGroupViewController(NSCoder coder) : base(coder)
		{
		}

		public AddFromTemplateGroupViewController(string templateName, string oldGroup) : base("AddFromTemplateGroupView",
			NSBundle.MainBundle)
		{
			this._templateName = templateName;
			this.GroupName = oldGroup;
		}
		//
		// This method is called to initialize our controller after all our UI
		// Outlets has been initialized
		//
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonGroupLarge;

			hvHeaderView.Title = UIResources.FrmNewGroupName_WizardTitle;
			
			if (this.DialogHost != null)
			{
				// The binding is made only when a dialog host is present; without one, nothing
				// gates the OK button.
				this.DialogHost.OKButton.Bind(new NSString("enabled"), this, "groupName",
					NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyNorWhitespacesTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
		}

		[Outlet]
		HeaderView hvHeaderView { get; set; }
		
		void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		private string _groupName;

		[Export("groupName")]
		public string GroupName
		{
			get { return this._groupName; }
			private set
			{
				// The notifications must bracket the assignment so bound observers see both the
				// old and the new value.
				WillChangeValue("groupName");
				this._groupName = value;
				DidChangeValue("groupName");
			}
		}

		public AddFromTemplateGroupView View
		{
			get { return (AddFromTemplateGroupView) base.View; }
		}

		/// <summary>
		/// Exposed to key-value coding as templateName but read-only; it always returns the value
		/// given to the constructor.
		/// </summary>
		[Export("templateName")]
		private string TemplateName
		{
			get { return this._templateName; }
		}
	}
}
