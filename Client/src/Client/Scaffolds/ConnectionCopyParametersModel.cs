/*
 * Exposes a ConnectionCopyParameters object's six boolean copy options to Cocoa key-value coding
 * under exported lowercase keys, and to .NET listeners through PropertyChanged. Each getter reads
 * straight from the wrapped object, and each setter writes into it between manual WillChangeValue
 * and DidChangeValue calls. Automatic KVO notification is switched off for those six keys, so
 * observers get one notification per real change. The wrapped object is held by reference, and the
 * ConnectionCopyParameters property hands it back after the user has edited it.
 */
using System;
using System.Linq;
using Foundation;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public class ConnectionCopyParametersModel : NSObject
	{
		private ConnectionCopyParameters connectionCopyParameters;

		/// <summary>
		/// Native-side constructor, used when the runtime creates the model from a handle; it
		/// starts from a new default ConnectionCopyParameters.
		/// </summary>
		public ConnectionCopyParametersModel(IntPtr handle) : base(handle)
		{
            connectionCopyParameters = new ConnectionCopyParameters();
		}

		/// <summary>
		/// Keeps the caller's instance rather than a copy, so every setter edit lands directly on
		/// that object.
		/// </summary>
		public ConnectionCopyParametersModel(ConnectionCopyParameters connectionCopyParameters)
		{
		    this.connectionCopyParameters = connectionCopyParameters;
		}

		#region PropertyChanged Boilerplate

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		#endregion

		#region Model Properties

		[Export("changeID")]
        public bool ChangeID
		{
			get
			{
			    // Getters report false when no parameters object is held, for example after the
			    // second constructor received null.
			    if (this.connectionCopyParameters == null)
			    {
			        return false;
			    }

			    return this.connectionCopyParameters.ChangeID;
			}
			set
			{
                // Setting the current value again does nothing, so neither KVO nor PropertyChanged
                // fires.
                if (this.connectionCopyParameters.ChangeID != value)
				{
					// WillChangeValue and DidChangeValue must wrap the assignment in this order so
					// observers can see the old and new values. The key string must match the
					// Export name.
					WillChangeValue("changeID");
                    this.connectionCopyParameters.ChangeID = value;
					DidChangeValue("changeID");
					OnPropertyChanged(nameof(ChangeID));
				}
			}
		}

		[Export("dontShowAgain")]
		public bool DontShowAgain
		{
			get
			{
			    if (this.connectionCopyParameters == null)
			    {
			        return false;
			    }

			    return this.connectionCopyParameters.DontShowAgain;
			}
			set
			{
				if (this.connectionCopyParameters.DontShowAgain != value)
				{
					WillChangeValue("dontShowAgain");
                    this.connectionCopyParameters.DontShowAgain = value;
					DidChangeValue("dontShowAgain");
					OnPropertyChanged(nameof(DontShowAgain));
				}
			}
		}

		[Export("includePasswordHistory")]
		public bool IncludePasswordHistory
		{
			get
			{
			    if (this.connectionCopyParameters == null)
			    {
			        return false;
			    }

			    return this.connectionCopyParameters.IncludePasswordHistory;
			}
			set
			{
				if (this.connectionCopyParameters.IncludePasswordHistory != value)
				{
					WillChangeValue("includePasswordHistory");
                    this.connectionCopyParameters.IncludePasswordHistory = value;
                    DidChangeValue("includePasswordHistory");
                    OnPropertyChanged(nameof(IncludePasswordHistory));
				}
			}
		}

		[Export("includeSubConnections")]
		public bool IncludeSubConnections
		{
			get
			{
			    if (this.connectionCopyParameters == null)
			    {
			        return false;
			    }

			    return this.connectionCopyParameters.IncludeSubConnections;
			}
			set
			{
				if (this.connectionCopyParameters.IncludeSubConnections != value)
				{
					WillChangeValue("includeSubConnections");
                    this.connectionCopyParameters.IncludeSubConnections = value;
					DidChangeValue("includeSubConnections");
					OnPropertyChanged(nameof(IncludeSubConnections));
				}
			}
		}

		[Export("resetGroupName")]
		public bool ResetGroupName
		{
			get
			{
			    if (this.connectionCopyParameters == null)
			    {
			        return false;
			    }

			    return this.connectionCopyParameters.ResetGroupName;
			}
			set
			{
				if (this.connectionCopyParameters.ResetGroupName != value)
				{
					WillChangeValue("resetGroupName");
                    this.connectionCopyParameters.ResetGroupName = value;
					DidChangeValue("resetGroupName");
					OnPropertyChanged(nameof(ResetGroupName));
				}
			}
		}

		[Export("resolveVariables")]
		public bool ResolveVariables
		{
			get
			{
			    if (this.connectionCopyParameters == null)
			    {
			        return false;
			    }

			    return this.connectionCopyParameters.ResolveVariables;
			}
			set
			{
				if (this.connectionCopyParameters.ResolveVariables != value)
				{
					WillChangeValue("resolveVariables");
                    this.connectionCopyParameters.ResolveVariables = value;
					DidChangeValue("resolveVariables");
					OnPropertyChanged(nameof(ResolveVariables));
				}
			}
		}

        #endregion

        /// <summary>
        /// Returns false for the six model keys because their setters notify by hand, and letting
        /// the runtime notify as well would double each notification. For example, "changeID" gives
        /// false, while any other key gives true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// While excludedKeys is null, the type test fails and this branch is skipped.
			if (excludedKeys is string[] && excludedKeys.Contains(key))
			{
				return false;
			}

			if (key == "changeID" || key == "dontShowAgain" || key == "includePasswordHistory" || key == "includeSubConnections" || key == "resetGroupName" || key == "resolveVariables")
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Returns the same instance the setters change.
        /// </summary>
        public ConnectionCopyParameters ConnectionCopyParameters => this.connectionCopyParameters;

        static readonly string[] excludedKeys = null;
	}
}
