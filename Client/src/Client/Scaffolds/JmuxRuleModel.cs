/*
 * Exposes a JmuxRule to Cocoa key-value coding through the description and targetFilter keys. Each
 * setter skips equal values, wraps the write in manual WillChangeValue/DidChangeValue calls, then
 * raises PropertyChanged. AutomaticallyNotifiesObserversForKey returns false for those keys so
 * that observers get one notice per change. The Rule property hands back the same instance the
 * setters edit.
 */
using System;
using System.Linq;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;


namespace Client.Scaffolds
{
    public class JmuxRuleModel: NSObject
    {
        private readonly ConnectionEngine engine;
        private static readonly string[] KeysIgnoringAutoNotification;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The runtime-created peer starts with a new, empty JmuxRule, so bindings read empty
        /// strings rather than null.
        /// </summary>
        public JmuxRuleModel(NativeHandle handle): base(handle) {
            jmuxRule = new JmuxRule();
        }

        protected JmuxRule jmuxRule { get; set; }

        
        /// <summary>
        /// Holds the caller's rule by reference; edits made through this model land in that same
        /// object.
        /// </summary>
        public JmuxRuleModel(ConnectionEngine engine, JmuxRule jmuxRule)
        {
            this.jmuxRule = jmuxRule;
            this.engine = engine;
        }
        
        protected JmuxRuleModel()
        {
        }

        [Export("description")]
        public string JmuxRuleDescription
        {
            get => jmuxRule == null ? null : jmuxRule.Description ?? string.Empty;
            set
            {
                if (jmuxRule.Description != value)
                {
                    WillChangeValue("description");
                    jmuxRule.Description = value;
                    DidChangeValue("description");
                    OnPropertyChanged(nameof(this.JmuxRuleDescription));
                }
            }
        }

        [Export("targetFilter")]
        public string TargetFilter
        {
            // Null only when no rule is wrapped; a rule whose TargetFilter is null reads as an
            // empty string.
            get => jmuxRule == null ? null : jmuxRule.TargetFilter ?? string.Empty;
            set
            {
                if (jmuxRule.TargetFilter != value)
                {
                    WillChangeValue("targetFilter");
                    jmuxRule.TargetFilter = value;
                    DidChangeValue("targetFilter");
                    OnPropertyChanged(nameof(this.TargetFilter));
                }
            }
        }

        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // A key found in KeysIgnoringAutoNotification is answered false; otherwise only
            // description and targetFilter opt out of automatic notification.
            return KeysIgnoringAutoNotification?.Contains(key) != true && key switch
            {
                "description" or "targetFilter" => false,
                _ => true,
            };
        }

        
        public JmuxRule Rule
        {
            get { return jmuxRule;}
        }
        

    }
}
