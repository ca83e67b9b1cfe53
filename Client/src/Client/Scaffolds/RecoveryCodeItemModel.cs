using System;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;


namespace Client.Scaffolds
{
    /// <summary>
    /// Wraps a RecoveryCodeItem for Cocoa bindings (the recovery code list and its edit sheet), with
    /// manual KVO notification for code and isValid.
    /// </summary>
    public class RecoveryCodeItemModel : NSObject
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Objective-C runtime constructor; it starts with an empty item so bindings have a target.
        /// </summary>
        public RecoveryCodeItemModel(NativeHandle handle) : base(handle)
        {
            RecoveryCodeItem = new RecoveryCodeItem();
        }

        public RecoveryCodeItemModel(RecoveryCodeItem recoveryCodeItem)
        {
            RecoveryCodeItem = recoveryCodeItem;
        }

        public RecoveryCodeItem RecoveryCodeItem { get; }

        [Export("code")]
        public string Code
        {
            get => RecoveryCodeItem == null ? null : RecoveryCodeItem.Code ?? string.Empty;
            set
            {
                if (RecoveryCodeItem.Code != value)
                {
                    WillChangeValue("code");
                    RecoveryCodeItem.Code = value;
                    DidChangeValue("code");
                    OnPropertyChanged(nameof(Code));
                }
            }
        }

        [Export("isValid")]
        public bool IsValid
        {
            get => RecoveryCodeItem != null && RecoveryCodeItem.IsValid;
            set
            {
                if (RecoveryCodeItem.IsValid != value)
                {
                    WillChangeValue("isValid");
                    RecoveryCodeItem.IsValid = value;
                    DidChangeValue("isValid");
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            return key switch
            {
                "code" or "isValid" => false,
                _ => true,
            };
        }
    }
}
