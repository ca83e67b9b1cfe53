/*
 * A key-value-observable model for a registration form holds the chosen edition and the name,
 * email, serial and trial serial entries, and exposes them to Cocoa bindings under exported keys.
 * It also derives one read-only boolean per edition from Edition. Each setter raises
 * WillChangeValue and DidChangeValue only when the value actually differs, so repeated assignments
 * notify nobody. KeyPathsForValuesAffectingValueForKey ties the listed derived keys to edition, so
 * observers of those booleans hear about every Edition change.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;

namespace Client.Scaffolds
{
    public class RegistrationOptionModel : NSObject
    {
        /// <summary>
        /// Explicit numbers fix each member's integer value regardless of declaration order.
        /// </summary>
        public enum RegistrationOptionEdition
        {
            Standard = 0,
            EnterpriseTrial = 1,
            Enterprise = 2,
            UseRDMO = 3,
			DataSource = 4
        }

		public RegistrationOptionModel()
		{
		}

		/// <summary>
		/// The runtime uses this constructor to wrap an existing native instance through its
		/// handle.
		/// </summary>
		public RegistrationOptionModel(IntPtr handle) : base(handle)
		{
		}

		private RegistrationOptionEdition _edition;
		[Export("edition")] 
		public RegistrationOptionEdition Edition 
		{
			get { return this._edition; }
			set
			{
				if (this._edition != value) 
				{
					this.WillChangeValue ("edition");
					this._edition = value; 
					this.DidChangeValue ("edition");
				}
			}
		}

		private string _email = string.Empty;
		[Export("email")] 
		public string Email 
		{
			get {
				// A null passed to the setter is stored as is but read back as an empty string, so
				// bound fields never receive null.
				if (this._email == null) { return string.Empty; }
				return this._email;
			}
			set
			{
				if (this._email != value) 
				{
					this.WillChangeValue ("email");
					this._email = value; 
					this.DidChangeValue ("email");
				}
			}
		}

		[Export("isDataSourceRegistration")]
		public bool IsDataSourceRegistration
		{
			get { return this.Edition == RegistrationOptionEdition.DataSource; }
		}

		/// <summary>
		/// This value is computed from Edition and has no setter, so observers learn of its changes
		/// only through the dependency on edition declared below.
		/// </summary>
		[Export("isEnterpriseEdition")]
		public bool IsEnterpriseEdition
		{
			get { return this.Edition == RegistrationOptionEdition.Enterprise; }
		}

		[Export("isEnterpriseTrialEdition")]
		public bool IsEnterpriseTrialEdition
		{
			get { return this.Edition == RegistrationOptionEdition.EnterpriseTrial; }
		}

		[Export("isStandardEdition")]
		public bool IsStandardEdition
		{
			get { return this.Edition == RegistrationOptionEdition.Standard; }
		}

		private string _name = string.Empty;
		[Export("name")] 
        public string Name 
		{
			get {
				if (this._name == null) { return string.Empty; }
				return this._name;
			}
			set
			{
				if (this._name != value) 
				{
					this.WillChangeValue ("name");
					this._name = value; 
					this.DidChangeValue ("name");
				}
			}
		}

		private string _serial = string.Empty;
		[Export("serial")] 
		public string Serial 
		{
			get {
				if (this._serial == null) { return string.Empty; }
				return this._serial;
			}
			set
			{
				if (this._serial != value) 
				{
					this.WillChangeValue ("serial");
					this._serial = value; 
					this.DidChangeValue ("serial");
				}
			}
		}

        private string _serial_trial = string.Empty;
        [Export("serialTrial")]
        public string SerialTrial
        {
            get
            {
                if (this._serial_trial == null) { return string.Empty; }
                return this._serial_trial;
            }
            set
            {
                if (this._serial_trial != value)
                {
                    this.WillChangeValue("serialTrial");
                    this._serial_trial = value;
                    this.DidChangeValue("serialTrial");
                }
            }
        }

        [Export ("useRDMO")]
		public bool UseRDMO
		{
			get { return this.Edition == RegistrationOptionEdition.UseRDMO; }
		}

		[Export ("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{
			// The base class's dependencies for the key are kept, and edition is added for the
			// four listed derived keys. For example, changing Edition from Standard to Enterprise
			// makes observers of both isStandardEdition and isEnterpriseEdition re-read their
			// values.
			NSMutableSet keyPaths = new NSMutableSet (NSObject.GetKeyPathsForValuesAffecting (key));
            
            if (new NSString[] { (NSString)"useRDMO", (NSString)"isEnterpriseEdition", (NSString)"isStandardEdition", (NSString)"isEnterpriseTrialEdition" }.Contains (key)) 
			{
				keyPaths.AddObjects((NSString)"edition");
			}

			return keyPaths;
		}
	}
}
