/*
 * Backs the dialog that creates a new handbook page for a connection, exposing its state to Cocoa
 * bindings through key-value observed properties. ViewDidLoad reads the connection's Root for the
 * stored template type, the template list and the default custom template ID, then seeds the bound
 * properties from them. Setting TemplateType, directly or through SelectedTemplateType, recomputes
 * IsCustomTemplate. Template maps the selected model back to the Root's HandbookTemplate by ID.
 * The Connection constructor must be used, because ViewDidLoad and Template read
 * _connectionObject.Root.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Linq;
	using AppKit;
	using Client;
	using Client.Scaffolds;
	using Daldevel.RemoteDesktopManager.Business;
	using Foundation;
	
	[Register("ConnectionHandbookNewPageViewController")]
	public class ConnectionHandbookNewPageViewController : BaseViewController
	{
		/// <summary>
		/// Cached list of enum value models for HandbookTemplateType, built on the first read of
		/// AvailableHandbookTemplateTypes.
		/// </summary>
		private NSArray _availableHandbookTemplateTypes;
		
		/// <summary>
		/// Only the Connection constructor sets this; the other constructors leave it null.
		/// </summary>
		private Connection _connectionObject;
		
		private bool _isCustomTemplate;
		
		private string _pageName;
		
		private HandbookTemplateModel _selectedTemplate;
		
		private EnumValueModel _templateType;
		
		private HandbookTemplateModel[] _templates;

		/// <summary>
		/// Holds the current enum value; TemplateType returns it, and the SelectedTemplateType
		/// getter searches on it.
		/// </summary>
		private HandbookTemplateType _selectedTemplateType;

		public ConnectionHandbookNewPageViewController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public ConnectionHandbookNewPageViewController(NSCoder coder) : base(coder)
		{
		}
		
		/// <summary>
		/// Loads the nib named after this class from the main bundle.
		/// </summary>
		public ConnectionHandbookNewPageViewController(Connection root) :
			base(nameof(ConnectionHandbookNewPageViewController), NSBundle.MainBundle)
		{
			this._connectionObject = root;
		}
		
		[Export("availableHandbookTemplateTypes")]
		public NSArray AvailableHandbookTemplateTypes
		{
			get
			{
				if (this._availableHandbookTemplateTypes == null)
				{
					this._availableHandbookTemplateTypes = UIHelper.GetEnumValues<HandbookTemplateType>();
				}
				return this._availableHandbookTemplateTypes;
			}
		}
		
		[Export("isCustomTemplate")]
		public bool IsCustomTemplate
		{
			get
			{
				return this._isCustomTemplate;
			}
			set
			{
				// Wrapping the assignment in WillChangeValue and DidChangeValue sends the
				// key-value notification that makes bound controls refresh.
				this.WillChangeValue("isCustomTemplate");
				this._isCustomTemplate = value;
				this.DidChangeValue("isCustomTemplate");
			}
		}
		
		[Export("pageName")]
		public string PageName
		{
			get
			{
				return this._pageName;
			}
			set
			{
				this.WillChangeValue(nameof(PageName));
				this._pageName = value;
				this.DidChangeValue(nameof(PageName));
			}
		}

		[Export("selectedTemplate")]
		public HandbookTemplateModel SelectedTemplate
		{
			get
			{
				return this._selectedTemplate;
			}
			set
			{
				this.WillChangeValue("selectedTemplate");
				this._selectedTemplate = value;
				this.DidChangeValue("selectedTemplate");
			}
		}

		/// <summary>
		/// Converts the picked enum model to the enum; a null model or an integer that is not a
		/// defined HandbookTemplateType member falls back to Default.
		/// </summary>
		[Export("templateType")]
		public EnumValueModel SelectedTemplateType
		{
			set
			{
				this.WillChangeValue(nameof(SelectedTemplateType));
				if (value != null && Enum.IsDefined(typeof(HandbookTemplateType), value.Value))
				{
					this.TemplateType = (HandbookTemplateType)value.Value;
				}
				else
				{
					this.TemplateType = HandbookTemplateType.Default;
				}
				this._templateType = value;
				this.DidChangeValue(nameof(SelectedTemplateType));
			}
			get
			{
				// Returns the available model whose Value equals the current enum's integer value,
				// or null if none matches.
				return AvailableHandbookTemplateTypes.ToManagedArray<EnumValueModel>().FirstOrDefault((EnumValueModel model) =>
				model.Value == (int)this._selectedTemplateType);
			}
		}

		public HandbookTemplate Template
		{
			get
			{
				// Without a selection it returns null and does not touch the connection.
				if (this._selectedTemplate == null)
				{
					return null;
				}
				// Looks up the live template by ID; it gives null if no Root template has the
				// selected model's ID.
				return this._connectionObject.Root.HandbookTemplates.FirstOrDefault((HandbookTemplate template) =>
				template.ID == this._selectedTemplate.ID);
			}
		}

		public HandbookTemplateType TemplateType
		{
			get
			{
				return this._selectedTemplateType;
			}
			set
			{
				this.WillChangeValue("templateType");
				this._selectedTemplateType = value;
				// Runs inside the templateType notification, so the isCustomTemplate change is
				// nested within it.
				this.UpdateIsCustomTemplate();
				this.DidChangeValue("templateType");
			}
		}

		[Export("templates")]
		public HandbookTemplateModel[] TemplatesToDisplay
		{
			get
			{
				return this._templates;
			}
			set
			{
				// Notifies under the exported key "templates".
				this.WillChangeValue("templates");
				this._templates = value;
				this.DidChangeValue("templates");
			}
		}

		public new ConnectionHandbookNewPageView View
		{
			get { return (ConnectionHandbookNewPageView)base.View; }
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
			// Sets the type first, so IsCustomTemplate matches the stored type before the
			// templates load.
			this.TemplateType = this._connectionObject.Root.HandbookTemplateType;
			if (this._connectionObject.Root.HandbookTemplates == null)
			{
				// A null template list becomes an empty array, so the bound list gets an empty
				// collection rather than null.
				this.TemplatesToDisplay = new HandbookTemplateModel[0];
			}
			else
			{
				this.TemplatesToDisplay = (from template in this._connectionObject.Root.HandbookTemplates
										   select new HandbookTemplateModel(template)).ToArray<HandbookTemplateModel>();
			}
			// With no default custom template ID, the selection is cleared and the lookup below is
			// skipped.
			if (string.IsNullOrEmpty(this._connectionObject.Root.HandbookDefaultCustomTemplateID))
			{
				this.SelectedTemplate = null;
				return;
			}
			// Picks the model whose ID equals the default ID; the selection stays null when no
			// displayed template has that ID.
			this.SelectedTemplate = (from template in 
				this.TemplatesToDisplay where template.ID == 
				this._connectionObject.Root.HandbookDefaultCustomTemplateID select template).FirstOrDefault<HandbookTemplateModel>();
		}

		private void UpdateIsCustomTemplate()
		{
			// True only for the Custom type; every other type clears the flag.
			this.IsCustomTemplate = (this.TemplateType == HandbookTemplateType.Custom);
		}
	}
}
