/*
 * Exposes a business BaseBatchAction to Cocoa key-value coding, offering its name read-only under
 * the key name, and pairs it with a BatchActionCategory kept only on the .NET side. Depending on
 * the constructor, the model holds a given action, a new empty action, or just a category.
 */
#pragma warning disable 1591

namespace Client.Scaffolds
{
	[Foundation.Register("BaseBatchActionModel")]
	public class BaseBatchActionModel : Foundation.NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.BaseBatchAction baseBatchAction;

		private Daldevel.RemoteDesktopManager.BatchActionCategory category;

		public BaseBatchActionModel(System.IntPtr handle) : base(handle)
		{
			baseBatchAction = new Daldevel.RemoteDesktopManager.Business.BaseBatchAction();
		}
	
		public BaseBatchActionModel(Daldevel.RemoteDesktopManager.Business.BaseBatchAction baseBatchAction)
		{
			this.baseBatchAction = baseBatchAction;
		}
	
		/// <summary>
		/// Only the category is set and the action stays null, so Name returns null rather than an
		/// empty string, and BaseBatchAction returns null.
		/// </summary>
		public BaseBatchActionModel(Daldevel.RemoteDesktopManager.BatchActionCategory category)
		{
			this.Category = category;
		}
		
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		protected void OnPropertyChanged(string name)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		[Foundation.Export("name")]
		public string Name
		{
			get
			{
				// Name has no setter, so it sends no change notifications.
				if (baseBatchAction == null)
					return default(string);
				
				if (baseBatchAction.Name == null)
					return string.Empty;

				return baseBatchAction.Name;
			}
		}

		public Daldevel.RemoteDesktopManager.Business.BaseBatchAction BaseBatchAction
		{
			get
			{
				return baseBatchAction;
			}
		}

		public Daldevel.RemoteDesktopManager.BatchActionCategory Category
		{
			get
			{
				return category;
			}
			set
			{
				category = value;
			}
		}
	}
}
#pragma warning restore 1591
