	/*
	 * Exposes a wrapped detail-info entity's administrator and owner flags as key-value properties
	 * that AppKit can bind to. Each setter writes to the entity only when the value differs,
	 * brackets the write with WillChangeValue and DidChangeValue for observers, then raises
	 * PropertyChanged. Automatic notification is switched off for both keys, so each change is
	 * reported once, by hand.
	 */
	using Foundation;
	using System;
	using System.ComponentModel;
	using System.Linq;
	
	using AppKit;
	using CoreGraphics;
	using Daldevel.RemoteDesktopManager.Business.Entities;
	using Client.Utils;

	namespace Client.Scaffolds
	{
		public class RDMODataSourceDetailInfoModel : NSObject
		{
			#region Private Fields

			/// <summary>
			/// Entity that the exported properties read from and write to.
			/// </summary>
			RDMODataSourceDetailInfo _rdmoDataSourceDetailInfo;

			#endregion

			#region Public Events
			
			public event PropertyChangedEventHandler PropertyChanged;

			#endregion
			#region Protected Methods

			protected void OnPropertyChanged (string name)
			{
				PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (name));
			}

            #endregion

            #region Public Constructors

            /// <summary>
            /// Used when the runtime creates the object from a native handle; starts with a new
            /// entity.
            /// </summary>
            public RDMODataSourceDetailInfoModel(IntPtr handle) : base(handle)
            {
                _rdmoDataSourceDetailInfo = new RDMODataSourceDetailInfo();
            }

            public RDMODataSourceDetailInfoModel(RDMODataSourceDetailInfo rdmoDataSourceDetailInfo)
			{
                _rdmoDataSourceDetailInfo = rdmoDataSourceDetailInfo;
            }

			#endregion

			#region Custom exposed values
			[Export("isAdministrator")]
			public bool IsAdministrator
			{
				get
				{
					// A missing entity reads as false instead of throwing.
					if (_rdmoDataSourceDetailInfo == null)
					{
						return false;
					}
					else
					{
						return _rdmoDataSourceDetailInfo.IsAdministrator;
					}
				}
				set
				{
					if (_rdmoDataSourceDetailInfo.IsAdministrator != value)
					{
						WillChangeValue("isAdministrator");
						_rdmoDataSourceDetailInfo.IsAdministrator = value;
						DidChangeValue("isAdministrator");
						OnPropertyChanged("IsAdministrator");
					}
				}
			}

			[Export("isOwner")]
			public bool IsOwner
			{
				get
				{
					if (_rdmoDataSourceDetailInfo == null)
					{
						return false;
					}
					else
					{
						return _rdmoDataSourceDetailInfo.IsOwner;
					}
				}
				set
				{
					if (_rdmoDataSourceDetailInfo.IsOwner != value)
					{
						WillChangeValue("isOwner");
						_rdmoDataSourceDetailInfo.IsOwner = value;
						DidChangeValue("isOwner");
						OnPropertyChanged("IsOwner");
					}
				}
			}
			#endregion

			#region Custom not bound values

			/// <summary>
			/// Keys listed here would also opt out of automatic notification; while null, the
			/// lookup is skipped.
			/// </summary>
			static readonly string[] NotifiesProperties = null;

			[Export("automaticallyNotifiesObserversForKey:")]
			public static bool AutomaticallyNotifiesObserversForKey(string key)
			{
				if ((NotifiesProperties != null) && NotifiesProperties.Contains(key))
					return false;

				// Returns false for the two manually notified keys, for example "isOwner", and
				// true for every other key.
				return key is not (
                    "isAdministrator" or
                    "isOwner");
			}
            #endregion
        }
	}
