/*
 * Wraps one SSH algorithm as an NSObject row that Cocoa bindings read through the exported
 * displayName, sshName and isEnabled keys; only isEnabled can change after construction.
 */
using AppKit;
using Foundation;

namespace Client
{
    [Register("SshAlgorithmModel")]
    public class SshAlgorithmModel : NSObject
    {
        #region Private Members

        private bool mIsEnabled;
        private readonly string mDisplayName = string.Empty;
        private readonly string mSshName = string.Empty;

        #endregion Private Members

        #region Constructors

        public SshAlgorithmModel(string displayName, string sshName, bool isEnabled)
        {
            mDisplayName = displayName;
            mSshName = sshName;
            mIsEnabled = isEnabled;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// A null passed to the constructor reads back as an empty string here and in SshName.
        /// </summary>
        [Export("displayName")]
        public string DisplayName => mDisplayName ?? string.Empty;

        [Export("isEnabled")]
        public bool IsEnabled
        {
            get => mIsEnabled;
            set
            {
                // These key-value observing notifications around the change let bound controls and
                // the array controller see the new flag.
                WillChangeValue("isEnabled");
                mIsEnabled = value;
                DidChangeValue("isEnabled");
            }
        }

        [Export("sshName")]
        public string SshName => mSshName ?? string.Empty;

        #endregion Properties
    }
}
