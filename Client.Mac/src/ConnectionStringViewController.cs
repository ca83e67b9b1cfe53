/*
 * Controller for a connection string editor. At view load it builds a grouped list of data sources
 * and their providers. Two nib array controllers are then observed, and their selections are
 * exposed as the bindable `dataSource` and `dataProvider` strings. When a selection changes,
 * `ObserveValue` writes the new text back into whatever object is bound to those keys. A secure
 * text view shows the connection string itself; the `valueSecure` binding is routed to it. Its
 * enabled and editable states follow `enableSettings` and `isEditable`. `Release` removes the
 * observers that `LoadView` adds, so the two calls must stay paired.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Foundation;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionStringViewController")]
    public class ConnectionStringViewController : BaseViewController
    {
        private NSArrayController _acDataProviders;
        private NSArrayController _acDataSources;
		
		private RDMPasswordView _pvConnectionString;
        
        /// <summary>
        /// Grouped model filled in `LoadView`; each group is one data source display name, and each
        /// item in it is one provider.
        /// </summary>
        private List _dataSources;
        
        /// <summary>
        /// Both flags start true, so the connection string field is enabled and editable until a
        /// caller binds or sets otherwise.
        /// </summary>
        private bool _enableSettings = true;
        
        private bool _isEditable = true;

        public ConnectionStringViewController (IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionStringViewController (NSCoder coder) : base(coder)
        {
        }

        public ConnectionStringViewController () : base("ConnectionStringView", NSBundle.MainBundle)
        {
        }

        [Outlet]
        private NSArrayController acDataSources {
            get { return this._acDataSources; }
            set { this._acDataSources = value; }
        }

        [Outlet]
        private NSArrayController acDataProviders {
            get { return this._acDataProviders; }
            set { this._acDataProviders = value; }
        }
		
		[Outlet]
		private RDMPasswordView pvConnectionString {
			get { return this._pvConnectionString; }
			set { this._pvConnectionString = value; }
		}

        void ReleaseDesignerOutlets ()
        {
            if (this.acDataSources != null) {
                this.acDataSources.Dispose ();
                this.acDataSources = null;
            }

            if (this.acDataProviders != null) {
                this.acDataProviders.Dispose ();
                this.acDataProviders = null;
            }

            if (this.pvConnectionString != null) {
                this.pvConnectionString.Dispose ();
                this.pvConnectionString = null;
            }
        }
        
		[Export("dataProvider")]
		public string DataProvider
		{
			get
			{
                // No selection, or an empty list, yields an empty string rather than an exception.
                if (this.acDataProviders.SelectedObjects == null || this.acDataProviders.SelectedObjects.Length == 0) 
                {
                    return string.Empty;
                }
			    
			    // Reads the first selected object's `Text`; only the first counts even if several
			    // are selected.
			    return (string)((ListItem)this.acDataProviders.SelectedObjects[0]).Text;
			}
			set
			{
				this.WillChangeValue("dataProvider");
				
			    // Selects the arranged object whose "Text" equals the value; when none matches,
			    // `IndexOf` returns 0, so the first entry is selected.
			    acDataProviders.SelectionIndex = (nuint)IndexOf(this.acDataProviders, "Text".ToNSString(), value.ToNSString());
			    
			    this.DidChangeValue("dataProvider");
			}
		}
		
		[Export("dataSource")]
		public string DataSource
		{
			get
			{
                if (this.acDataSources.SelectedObjects == null || this.acDataSources.SelectedObjects.Length == 0)
                {
                    return string.Empty;
                }

			    // A data source entry is a `ListGroup`, so its name comes from `Name`, not from
			    // `Text`.
			    return ((ListGroup)this.acDataSources.SelectedObjects[0]).Name;
			}
			set
			{
                this.WillChangeValue("dataSource");
                
			    // Uses the same lookup as the provider setter, including falling back to index 0
			    // when no entry matches.
			    acDataSources.SelectionIndex = (nuint)IndexOf(acDataSources, "Text".ToNSString(), value.ToNSString());
			    
			    this.DidChangeValue("dataSource");
			}
		}
		
		[Export("dataSources")]
		public List DataSourcesModel 
		{
			get { return _dataSources; }
			set 
			{
                this.WillChangeValue("dataSources");
				// Replaces the whole model; the change notification lets bound array controllers
				// reload their content.
				_dataSources = value;
                this.DidChangeValue("dataSources");
			}
		}
        
        [Export("enableSettings")]
        public bool EnableSettings
        {
            get { return _enableSettings; }
            set 
            {
                this.WillChangeValue("enableSettings");
                _enableSettings = value;
                this.DidChangeValue("enableSettings");
            }
        }
        
        [Export("isEditable")]
        public bool IsEditable
        {
            get { return _isEditable; }
            set 
            {
                this.WillChangeValue("isEditable");
                _isEditable = value;
                this.DidChangeValue("isEditable");
            }
        }
        
		public new ConnectionStringView View
		{
			get
			{
				return (ConnectionStringView) base.View;
			}
		}

		/// <summary>
		/// The pseudo-binding "valueSecure" goes straight to the secure view's inner text field as
		/// its "value". All other bindings go to the base implementation.
		/// </summary>
		[System.Obsolete]
		public override void Bind(string binding, NSObject observable, string keyPath, NSDictionary options)
        {
            if (binding == "valueSecure")
            {
                this.pvConnectionString.TextField.Bind("value", observable, keyPath, options);
                return;
            }

            base.Bind(binding, observable, keyPath, options);
        }

        public override void LoadView()
        {
            // The model is filled before `base.LoadView` loads the nib, so bindings to
            // "dataSources" find the full list as soon as they connect.
            _dataSources = new List();
            
            foreach (string dataSourceDisplayName in Kernel.ConnectionStringService.DataSourceDisplayNames)
			{
				// Uses the display name as both key and caption; the name is then mapped back to a
				// source type to ask for its providers.
				IListGroup group = _dataSources.Groups.Add(dataSourceDisplayName, dataSourceDisplayName);
				ConnectionStringDataSourceType dataSourceType = Kernel.ConnectionStringService.GetDataSourceTypeFromDisplayName(dataSourceDisplayName);
				string[] providers = Kernel.ConnectionStringService.GetDataProvidersDisplayNamesFromDataSource(dataSourceType);

				var items = new List<ListItem>();
				foreach (string provider in providers)
				{
					ListItem item = new ListItem(provider);
					item.Group = group;
					group.AddItem(item);
					items.Add(item);
				}

                // Items are linked to their group and also added to the flat item collection, so
                // each provider is reachable both ways.
                _dataSources.ListItemCollection.AddRange(items);
			}

			// Sent once, after every group is added, instead of once per group.
			_dataSources.Groups.SendChangeNotification();

            base.LoadView();
            
            // Observers can only be added after `base.LoadView`, because the array controller
            // outlets are connected during nib loading.
            this.acDataSources.AddObserver(this, "selectedObjects".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
			this.acDataProviders.AddObserver(this, "selectedObjects".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);

            // The option button is hidden and the show/hide toggle is shown on the secure field.
            this.pvConnectionString.ShowOptionButton = false;
			this.pvConnectionString.ShowToggleButton = true;
			
			this.pvConnectionString.Bind("enabled".ToNSString(), this, "enableSettings", ObjectHelper.NSDictionaryEmpty);
			
			this.pvConnectionString.TextField.Bind("editable".ToNSString(), this, "isEditable", ObjectHelper.NSDictionaryEmpty);
        }

		/// <summary>
		/// The custom `dataSource` and `dataProvider` properties do not push changes into their
		/// bound objects by themselves. This method does that when an array controller's selection
		/// changes. It writes the selected text through the observed object and key path stored in
		/// the binding info.
		/// </summary>
		public override void ObserveValue(Foundation.NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if (keyPath == "selectedObjects".ToNSString())
            {
                if (ofObject == this.acDataSources)
                {
                    // Returns null when nothing is bound to "dataSource", in which case the
                    // selection change is not propagated.
                    NSDictionary dataSourcesBinding = this.GetBindingInfo("dataSource".ToNSString());
                    if (dataSourcesBinding != null)
                    {
						string value;
						
						if (this.acDataSources.SelectedObjects == null || this.acDataSources.SelectedObjects.Length == 0) 
						{
							value = string.Empty;
						}
						else
						{
							value = ((ListGroup)this.acDataSources.SelectedObjects[0]).Name;
						}
						
						// For example, if the binding targets key path "settings.source",
						// selecting the group "SQL" sets that path to "SQL"; clearing the
						// selection sets it to an empty string.
						dataSourcesBinding[AppkitConstants.NSObservedObjectKey].SetValueForKeyPath(value.ToNSString(), (NSString) dataSourcesBinding[AppkitConstants.NSObservedKeyPathKey]);
                    }
                }
            }
            
            if (keyPath == "selectedObjects".ToNSString())
            {
                if (ofObject == this.acDataProviders)
                {
                    // Same propagation as above, for the provider controller and the
                    // "dataProvider" binding, using the item's `Text`.
                    NSDictionary dataProviderBinding = this.GetBindingInfo("dataProvider".ToNSString());
                    if (dataProviderBinding != null)
                    {
						string value;
						
						if (this.acDataProviders.SelectedObjects == null || this.acDataProviders.SelectedObjects.Length == 0) 
						{
							value = string.Empty;
						}
						else
						{
							value = (string) ((ListItem)this.acDataProviders.SelectedObjects[0]).Text;
						}
						
						dataProviderBinding[AppkitConstants.NSObservedObjectKey].SetValueForKeyPath(value.ToNSString(), (NSString) dataProviderBinding[AppkitConstants.NSObservedKeyPathKey]);
                    }
                }
            }
		}
		
        /// <summary>
        /// Observers are removed only when the base release succeeds; otherwise this returns false
        /// and leaves them in place.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release()) 
            {
                return false;
            }

            this.acDataSources.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
			this.acDataProviders.RemoveObserver(this, "selectedObjects", IntPtr.Zero);
			
            return true;
        }

        /// <summary>
        /// Linear scan of the controller's arranged objects, comparing each object's value for
        /// `key` with `value`. It returns the first matching index, or 0 when nothing matches or
        /// the list is empty. For example, with arranged texts ["A", "B", "C"], looking up "C"
        /// gives 2 and looking up "Z" gives 0.
        /// </summary>
        private ulong IndexOf(NSArrayController arrayController, NSString key, NSString value)
        {
            NSObject[] arrangedObjects = arrayController.ArrangedObjects();

            for (int i = 0; i < arrangedObjects.Length; i++)
            {
                if ((NSString) arrangedObjects[i].ValueForKey(key) == value)
                {
                    return (ulong) i;
                }
            }

            return 0;
        }
    }
}
