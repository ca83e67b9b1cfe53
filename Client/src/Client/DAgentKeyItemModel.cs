/*
 * Wraps a Key as an NSObject so Cocoa bindings can read it through the exported key names. Every
 * exported value except guid is read straight from the wrapped Key each time it is accessed.
 */
using System;
using static Daldevel.Protocols.DAgent;
using Foundation;

namespace Client
{
    public class DAgentKeyItemModel : NSObject
    {
        private IntPtr guid;

        public DAgentKeyItemModel(Key key)
        {
            this.Key = key;
        }

        [Export("algorithm")]
        public string Algorithm => this.Key.Algorithm;

        [Export("bitCount")]
        public int BitCount => this.Key.BitCount;

        [Export("comment")]
        public string Comment => this.Key.Comment;

        [Export("fingerprint")]
        public string Fingerprint => this.Key.Fingerprint;

        [Export("guid")]
        public IntPtr Guid
        {
            get => this.guid;
            // The setter surrounds the store with WillChangeValue and DidChangeValue, so observers
            // bound to guid are told of the change. The properties taken from Key send no such
            // notice.
            set
            {
                this.WillChangeValue("guid");
                this.guid = value;
                this.DidChangeValue("guid");
            }
        }

        [Export("info")]
        public string Info => this.Key.Info;

        public Key Key { get; set; }

        [Export("path")]
        public string Path => this.Key.Path;

        [Export("version")]
        public string Version => this.Key.Version;
    }
}
