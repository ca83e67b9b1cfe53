/*
 * A view controller for one-time-password settings whose nib binds to the exported keys: code
 * size, hash algorithm, key, read-only and credential source and selection. The public typed
 * properties translate between enum values or credential IDs and the EnumValueModel and
 * ConnectionModel objects that the combo boxes hold. Those combo arrays and the credential lists
 * are built lazily on first read and then cached for the life of the controller. Setting
 * OTPCredentialId chooses the source from the connection's IsPrivate flag and picks the matching
 * entry. ViewDidLoad binds the password view's text field to otpKey, and its editability to the
 * inverse of readOnly.
 */
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OTPSettingsViewController")]
    public class OTPSettingsViewController : BaseViewController
    {
        #region Fields
        #endregion

        #region Constructors
        public OTPSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OTPSettingsViewController(NSCoder coder) : base(coder)
        {

        }

        public OTPSettingsViewController() : base("OTPSettingsViewController", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        #region pvKey (OUTLET - PUBLIC)

        /// <summary>
        /// The nib connects this outlet, and ViewDidLoad uses it. ReleaseDesignerOutlets disposes
        /// of it and clears it.
        /// </summary>
        [Outlet]
        Client.Controls.RDMPasswordView pvKey { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (pvKey != null)
            {
                pvKey.Dispose();
                pvKey = null;
            }
        }
        #endregion

        #region AllowSelectCredential

        private bool _allowSelectCredential;
        /// <summary>
        /// Every set raises notifications, even when the value is unchanged.
        /// </summary>
        [Export("allowSelectCredential")]
        public bool AllowSelectCredential
        {
            get
            {
                return _allowSelectCredential;
            }
            set
            {
                WillChangeValue("allowSelectCredential");
                _allowSelectCredential = value;
                DidChangeValue("allowSelectCredential");
            }
        }
        #endregion

        #region IsPrivate
        /// <summary>
        /// This is read only while comboSourceMode is first built, so it must be set before
        /// bindings read that key. Later changes do not rebuild the cached list.
        /// </summary>
        public bool IsPrivate { get; set; }
        #endregion

        #region OTPCodeSize

        /// <summary>
        /// This is the cached list of every OTPCodeSize value wrapped as an EnumValueModel. The
        /// combo box binds to it and otpCodeSize points at one of its items.
        /// </summary>
        private NSArray _comboOTPCodeSize;
        [Export("comboOTPCodeSize")]
        private NSArray comboOTPCodeSize
        {
            get
            {
                if (_comboOTPCodeSize == null)
                {
                    _comboOTPCodeSize = UIHelper.GetEnumValues<OTPCodeSize>();
                }
                return _comboOTPCodeSize;
            }
        }

        /// <summary>
        /// This starts null until OTPCodeSize is set or the user picks an item in the combo box.
        /// </summary>
        private EnumValueModel _otpCodeSize;
        [Export("otpCodeSize")]
        private EnumValueModel otpCodeSize
        {
            get
            {
                return _otpCodeSize;
            }
            set
            {
                WillChangeValue("otpCodeSize");
                _otpCodeSize = value;
                DidChangeValue("otpCodeSize");
            }
        }

        public OTPCodeSize OTPCodeSize
        {
            get
            {
                // This requires a selection: until OTPCodeSize has been set or an item has been
                // picked, otpCodeSize is null.
                return (OTPCodeSize)otpCodeSize.Value;
            }
            set
            {
                // This is a linear search for the item whose Value equals the enum's integer. If
                // no item matches, the current selection stays unchanged.
                for (int i = 0; i < (int)comboOTPCodeSize.Count; i++)
                {
                    var item = comboOTPCodeSize.GetItem<EnumValueModel>((nuint)i);
                    if (item.Value == (int)value)
                    {
                        // Assigning through the property, rather than the field, raises
                        // notifications so that the bound combo box shows the item.
                        otpCodeSize = item;
                        break;
                    }
                }
            }
        }
        #endregion

        #region OTPCredentialId

        private NSArray _comboSourceMode;
        [Export("comboSourceMode")]
        private NSArray comboSourceMode
        {
            get
            {
                if (_comboSourceMode == null)
                {
                    // The list gets the Private mode only when IsPrivate is false. Otherwise an
                    // empty list is passed to GetEnumValues.
                    var list = new List<OTPCredentialSourceMode>();
                    if (!IsPrivate)
                    {
                        list.Add(OTPCredentialSourceMode.Private);
                    }
                    _comboSourceMode = UIHelper.GetEnumValues(list);
                }
                return _comboSourceMode;
            }
        }

        private ConnectionModel[] _credentialRepository;
        [Export("credentialRepository")]
        private ConnectionModel[] credentialRepository
        {
            get
            {
                if (_credentialRepository == null)
                {
                    // Only credential entries whose credentials are OnePassword
                    // are offered. The array is cached, so connections added later do not appear.
                    _credentialRepository = ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.Credential && c.Credentials.CredentialType == CredentialResolverConnectionType.OnePassword)
                        .Select(c => new ConnectionModel(c)).ToArray();
                }
                return _credentialRepository;
            }
        }

        /// <summary>
        /// This uses the same OnePassword credential filter as credentialRepository but reads
        /// PrivateConnectionManager, and it is also cached after the first read.
        /// </summary>
        private ConnectionModel[] _privateVaultCredentialRepository;
        [Export("privateVaultCredentialRepository")]
        private ConnectionModel[] privateVaultCredentialRepository
        {
            get
            {
                if (_privateVaultCredentialRepository == null)
                {
                    _privateVaultCredentialRepository = PrivateConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.Credential && c.Credentials.CredentialType == CredentialResolverConnectionType.OnePassword)
                       .Select(c => new ConnectionModel(c)).ToArray();
                }
                return _privateVaultCredentialRepository;
            }
        }

        private ConnectionModel _selectedCredential;
        [Export("selectedCredential")]
        private ConnectionModel selectedCredential
        {
            get
            {
                // A missing selection defaults to the first entry of the repository for the
                // current source. If that repository is empty, the selection stays null and the
                // default is tried again on the next read.
                if (_selectedCredential == null)
                {
                    switch (sourceIndex)
                    {
                        case (int)OTPCredentialSourceMode.Public:
                            // This reads the backing array, not the lazy property, so
                            // credentialRepository must already have been read, either by a
                            // binding or by the OTPCredentialId setter.
                            if (_credentialRepository.Length > 0)
                            {
                                _selectedCredential = _credentialRepository[0];
                            }
                            break;

                        case (int)OTPCredentialSourceMode.Private:
                            // Likewise, privateVaultCredentialRepository must already have been
                            // built before this source is chosen.
                            if (_privateVaultCredentialRepository.Length > 0)
                            {
                                _selectedCredential = _privateVaultCredentialRepository[0];
                            }
                            break;
                    }
                    return _selectedCredential;
                }
                return _selectedCredential;
            }
            set
            {
                WillChangeValue("selectedCredential");
                _selectedCredential = value;
                DidChangeValue("selectedCredential");
            }
        }

        /// <summary>
        /// This holds the integer value of the chosen OTPCredentialSourceMode. Code inside the
        /// class writes it through _sourceIndex, which is the notifying property exported as
        /// "sourceIndex".
        /// </summary>
        int sourceIndex { get; set; }
        [Export("sourceIndex")]
        int _sourceIndex
        {
            get
            {
                return sourceIndex;
            }
            set
            {
                // The change is measured before the assignment, so the selection is cleared only
                // on a real source switch.
                bool sourceChanged = sourceIndex != value;
                WillChangeValue(TypeResolver.ParseProperty(() => _sourceIndex));
                sourceIndex = value;
                DidChangeValue(TypeResolver.ParseProperty(() => _sourceIndex));
                // The Will/Did pair makes bindings re-read selectedCredential after a source
                // switch; a changed source clears the selection so it defaults for the new source.
                WillChangeValue(TypeResolver.ParseProperty(() => selectedCredential));
                if (sourceChanged)
                {
                    _selectedCredential = null;
                }
                DidChangeValue(TypeResolver.ParseProperty(() => selectedCredential));
            }
        }

        public string OTPCredentialId
        {
            get
            {
                // This checks the backing field, not the property, so a default from the
                // selectedCredential getter that no one has read yet still counts as no selection.
                if (_selectedCredential == null)
                {
                    return string.Empty;
                }

                // When sourceIndex is 0, the result is empty even if a credential is selected.
                // Only a non-zero source returns the selected credential's ID.
                if (sourceIndex == 0)
                {
                    return string.Empty;
                }
                else
                {
                    return selectedCredential.ID;
                }
            }
            // Resets the source to 0 first. An empty id, or an id FindConnection cannot resolve,
            // leaves it there. The source follows connection.IsPrivate. If the id is not in that
            // repository, the selection is not taken from it.
            set
            {
                //Default
                _sourceIndex = 0;

                // A null or empty value leaves the source at 0 and does not touch the selection.
                if (!String.IsNullOrEmpty(value))
                {
                    Connection connection = EngineCurrencyManager.DataSourceEngine.FindConnection(value);
                    if (connection != null)
                    {
                        if (connection.IsPrivate)
                        {
                            // Setting through _sourceIndex notifies bindings and clears
                            // _selectedCredential when the source changes, before the search below
                            // picks a new entry.
                            _sourceIndex = (int)OTPCredentialSourceMode.Private;

                            foreach(var c in privateVaultCredentialRepository)
                            {
                                // IDs are compared after ToUpper, so an ID that differs only in
                                // letter case still matches.
                                if (c.ID.ToUpper() == value.ToUpper())
                                {
                                    selectedCredential = c;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            _sourceIndex = (int)OTPCredentialSourceMode.Public;

                            foreach (var c in credentialRepository)
                            {
                                if (c.ID.ToUpper() == value.ToUpper())
                                {
                                    selectedCredential = c;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region OTPHashAlgorithm

        /// <summary>
        /// This is the cached list of all OTPHashAlgorithm values that the hash algorithm combo box
        /// binds to.
        /// </summary>
        private NSArray _comboOTPHashAlgoritm;
        [Export("comboOTPHashAlgoritm")]
        private NSArray comboOTPHashAlgoritm
        {
            get
            {
                if (_comboOTPHashAlgoritm == null)
                {
                    _comboOTPHashAlgoritm = UIHelper.GetEnumValues<OTPHashAlgorithm>();
                }
                return _comboOTPHashAlgoritm;
            }
        }

        private EnumValueModel _otpHashAlgorithm;
        [Export("otpHashAlgorithm")]
        private EnumValueModel otpHashAlgorithm
        {
            get
            {
                return _otpHashAlgorithm;
            }
            set
            {
                WillChangeValue("otpHashAlgorithm");
                _otpHashAlgorithm = value;
                DidChangeValue("otpHashAlgorithm");
            }
        }

        public OTPHashAlgorithm OTPHashAlgorithm
        {
            get
            {
                // As with OTPCodeSize, this needs a prior selection, because otpHashAlgorithm
                // starts null.
                return (OTPHashAlgorithm)otpHashAlgorithm.Value;
            }
            set
            {
                // This finds the combo item whose Value equals the enum's integer. When there is
                // no match, the previous selection is kept.
                for (int i = 0; i < (int)comboOTPHashAlgoritm.Count; i++)
                {
                    var item = comboOTPHashAlgoritm.GetItem<EnumValueModel>((nuint)i);
                    if (item.Value == (int)value)
                    {
                        otpHashAlgorithm = item;
                        break;
                    }
                }
            }
        }
        #endregion

        #region OTPKey

        private string _otpKey;
        /// <summary>
        /// The password field's value is bound to this key with continuous updates, so edits arrive
        /// on each keystroke, not only when editing ends.
        /// </summary>
        [Export("otpKey")]
        public string OTPKey
        {
            get
            {
                return _otpKey;
            }
            set
            {
                WillChangeValue("otpKey");
                _otpKey = value;
                DidChangeValue("otpKey");
            }
        }
        #endregion

        #region OTPTimeStep

        /// <summary>
        /// This is a plain auto-property with no Will/DidChangeValue calls, so changes made from
        /// code are not pushed to bound controls.
        /// </summary>
        [Export("otpTimeStep")]
        public int OTPTimeStep { get; set; }
        #endregion

        #region ReadOnly

        private bool _readOnly;
        /// <summary>
        /// This is bound negated to the key field's "editable", so true makes the key field
        /// read-only.
        /// </summary>
        [Export("readOnly")]
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                WillChangeValue("readOnly");
                _readOnly = value;
                DidChangeValue("readOnly");
            }
        }
        #endregion

        #region View

        public new OTPSettingsView View
        {
            get
            {
                // The cast throws if the nib's root view is not an OTPSettingsView.
                return (OTPSettingsView)base.View;
            }
        }
        #endregion

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // The outlet is used only after base.ViewDidLoad, by which point the nib has connected
            // it.
            pvKey.ShowToggleButton = true;
            pvKey.ShowOptionButton = false;
            // Setting the continuous-update option to 1 writes each edit into otpKey at once.
            pvKey.TextField.Bind("value".ToNSString(), this, "otpKey", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            // The NSNegateBoolean transformer inverts readOnly: with readOnly true, editable
            // becomes false.
            pvKey.TextField.Bind("editable".ToNSString(), this, "readOnly", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));
        }
        #endregion
    }
}
