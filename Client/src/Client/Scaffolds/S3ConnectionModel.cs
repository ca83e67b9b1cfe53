/*
 * Wraps an S3 connection settings object in an NSObject so that Cocoa bindings can read and edit
 * it through key-value coding. Each exported string or bool property reads from the wrapped
 * connection. When a new value differs from the current one, the setter writes it between
 * WillChangeValue and DidChangeValue and then raises the .NET PropertyChanged event.
 * AutomaticallyNotifiesObserversForKey turns off automatic KVO for those ten keys, so the manual
 * Will/Did pairs are what observers receive. Two lazily built arrays list the region and provider
 * enum values, and two setter-only properties store a chosen entry, falling back to 0.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public class S3ConnectionModel : NSObject
    {
        /// <summary>
        /// Every property reads and writes this object. The getters tolerate it being null, but the
        /// setters dereference it directly, so it must be set before any value is assigned.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.S3Connection _s3Connection;

        /// <summary>
        /// Keys whose change notifications are sent by hand. Each entry matches an Export name
        /// below, so a property added or renamed here needs its key updated in this list and in the
        /// switch.
        /// </summary>
        private static readonly string[] _manuallyKeys = {
            "accessKeyId",
            "endpointName",
            "forcedBucket",
            "forcePathStyle",
            "localPath",
            "safeSecretAccessKeyID",
            "secretAccessKeyID",
            "serviceURL",
            "showFilesInTreeView",
            "showLocalFiles",
        };

        /// <summary>
        /// Built on the first read of AvailableAmazonRegionEndpoints and reused for the rest of
        /// this object's lifetime.
        /// </summary>
        private NSArray _availableAmazonRegionEndpoints;

        private NSArray _availableS3ProviderType;
        
        /// <summary>
        /// The native runtime uses this constructor when it builds the object from an existing
        /// handle. It starts from a new, empty S3Connection.
        /// </summary>
        public S3ConnectionModel(IntPtr handle) : base(handle)
        {
            _s3Connection = new Daldevel.RemoteDesktopManager.Business.S3Connection();
        }
        
        /// <summary>
        /// The setters write into the connection passed here. A null argument makes every getter
        /// return null or false.
        /// </summary>
        public S3ConnectionModel(Daldevel.RemoteDesktopManager.Business.S3Connection s3Connection)
        {
            _s3Connection = s3Connection;
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The handler is copied into a local before the null check, so removing the last handler
        /// between the check and the call cannot cause a null invocation. The event uses PascalCase
        /// .NET property names, while KVO uses the camelCase keys.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            var changedEvent = PropertyChanged;
            if (changedEvent != null)
                changedEvent(this, new PropertyChangedEventArgs(name));
        }

        [Export("accessKeyId")]
        public string AccessKeyId
        {
            get
            {
                // A missing connection yields null. A connection whose field is null yields an
                // empty string, so a bound field sees "" rather than null once a connection
                // exists.
                if (_s3Connection == null)
                    return null;
                return _s3Connection.AccessKeyId ?? String.Empty;
            }
            set
            {
                // Equal values return early, so reassigning the same text fires neither KVO nor
                // PropertyChanged. WillChangeValue must run before the write and DidChangeValue
                // after it, so observers can capture the old value and then the new one.
                if (_s3Connection.AccessKeyId != value)
                {
                    WillChangeValue("accessKeyId");
                    _s3Connection.AccessKeyId = value;
                    DidChangeValue("accessKeyId");
                    OnPropertyChanged("AccessKeyId");
                }
            }
        }

        [Export("endpointName")]
        public string EndpointName
        {
            get
            {
                if (_s3Connection == null)
                    return null;
                return _s3Connection.EndpointName ?? String.Empty;
            }
            set
            {
                if (_s3Connection.EndpointName != value)
                {
                    WillChangeValue("endpointName");
                    _s3Connection.EndpointName = value;
                    DidChangeValue("endpointName");
                    OnPropertyChanged("EndpointName");
                }
            }
        }

        [Export("forcedBucket")]
        public string ForcedBucket
        {
            get
            {
                if (_s3Connection == null)
                    return null;
                return _s3Connection.ForcedBucket ?? String.Empty;
            }
            set
            {
                if (_s3Connection.ForcedBucket != value)
                {
                    WillChangeValue("forcedBucket");
                    _s3Connection.ForcedBucket = value;
                    DidChangeValue("forcedBucket");
                    OnPropertyChanged("ForcedBucket");
                }
            }
        }

        [Export("forcePathStyle")]
        public bool ForcePathStyle
        {
            get
            {
                // Bool properties have no empty-string fallback, so a missing connection reads as
                // false.
                if (_s3Connection == null)
                    return false;
                return _s3Connection.ForcePathStyle;
            }
            set
            {
                if (_s3Connection.ForcePathStyle != value)
                {
                    WillChangeValue("forcePathStyle");
                    _s3Connection.ForcePathStyle = value;
                    DidChangeValue("forcePathStyle");
                    OnPropertyChanged("ForcePathStyle");
                }
            }
        }

        [Export("localPath")]
        public string LocalPath
        {
            get
            {
                if (_s3Connection == null)
                    return null;
                return _s3Connection.LocalPath ?? String.Empty;
            }
            set
            {
                if (_s3Connection.LocalPath != value)
                {
                    WillChangeValue("localPath");
                    _s3Connection.LocalPath = value;
                    DidChangeValue("localPath");
                    OnPropertyChanged("LocalPath");
                }
            }
        }

        [Export("safeSecretAccessKeyID")]
        public string SafeSecretAccessKeyID
        {
            get
            {
                if (_s3Connection == null)
                    return null;
                // As with the other string keys, a null stored value is shown as String.Empty, and
                // setting "" onto a null field counts as a change because null != "".
                return _s3Connection.SafeSecretAccessKeyID ?? String.Empty;
            }
            set
            {
                if (_s3Connection.SafeSecretAccessKeyID != value)
                {
                    WillChangeValue("safeSecretAccessKeyID");
                    _s3Connection.SafeSecretAccessKeyID = value;
                    DidChangeValue("safeSecretAccessKeyID");
                    OnPropertyChanged("SafeSecretAccessKeyID");
                }
            }
        }

        [Export("secretAccessKeyID")]
        public string SecretAccessKeyID
        {
            get
            {
                if (_s3Connection == null)
                    return null;
                return _s3Connection.SecretAccessKeyID ?? String.Empty;
            }
            set
            {
                if (_s3Connection.SecretAccessKeyID != value)
                {
                    WillChangeValue("secretAccessKeyID");
                    _s3Connection.SecretAccessKeyID = value;
                    DidChangeValue("secretAccessKeyID");
                    OnPropertyChanged("SecretAccessKeyID");
                }
            }
        }

        [Export("serviceURL")]
        public string ServiceURL
        {
            get
            {
                if (_s3Connection == null)
                    return null;
                return _s3Connection.ServiceURL ?? String.Empty;
            }
            set
            {
                // String comparison is ordinal and case-sensitive, so a URL differing only in
                // letter case still triggers a full notification pass.
                if (_s3Connection.ServiceURL != value)
                {
                    WillChangeValue("serviceURL");
                    _s3Connection.ServiceURL = value;
                    DidChangeValue("serviceURL");
                    OnPropertyChanged("ServiceURL");
                }
            }
        }

        [Export("showFilesInTreeView")]
        public bool ShowFilesInTreeView
        {
            get
            {
                if (_s3Connection == null)
                    return false;
                return _s3Connection.ShowFilesInTreeView;
            }
            set
            {
                if (_s3Connection.ShowFilesInTreeView != value)
                {
                    WillChangeValue("showFilesInTreeView");
                    _s3Connection.ShowFilesInTreeView = value;
                    DidChangeValue("showFilesInTreeView");
                    OnPropertyChanged("ShowFilesInTreeView");
                }
            }
        }

        [Export("showLocalFiles")]
        public bool ShowLocalFiles
        {
            get
            {
                if (_s3Connection == null)
                    return false;
                return _s3Connection.ShowLocalFiles;
            }
            set
            {
                if (_s3Connection.ShowLocalFiles != value)
                {
                    WillChangeValue("showLocalFiles");
                    _s3Connection.ShowLocalFiles = value;
                    DidChangeValue("showLocalFiles");
                    OnPropertyChanged("ShowLocalFiles");
                }
            }
        }

        /// <summary>
        /// Cocoa calls this once per key. Returning false stops KVO from issuing its own notices,
        /// which leaves the setters' manual pairs in charge. For example, "serviceURL" is in
        /// _manuallyKeys and returns false at the first check, while "amazonRegionEndpoint" is in
        /// neither list and falls through to true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (_manuallyKeys != null && _manuallyKeys.Contains(key))
            {
                return false;
            }

            // The switch names the same ten keys as _manuallyKeys, so each of them gets false from
            // whichever check reaches it first.
            switch (key)
            {
                case "accessKeyId":
                case "endpointName":
                case "forcedBucket":
                case "forcePathStyle":
                case "localPath":
                case "safeSecretAccessKeyID":
                case "secretAccessKeyID":
                case "serviceURL":
                case "showFilesInTreeView":
                case "showLocalFiles":
                    return false;
                default:
                    return true;
            }
        }
           
        [Export("availableAmazonRegionEndpoints")]
        public NSArray AvailableAmazonRegionEndpoints
        {
            get
            {
                // Casting the null to the typed dictionary gives the argument a type so the
                // generic call can resolve. The resulting array is cached, so it is built at most
                // once per instance.
                if (_availableAmazonRegionEndpoints == null)
                    _availableAmazonRegionEndpoints = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.AmazonRegionEndpoint>((Dictionary<Daldevel.RemoteDesktopManager.AmazonRegionEndpoint, string>)null);
                return _availableAmazonRegionEndpoints;
            }
        }

        [Export("availableS3ProviderType")]
        public NSArray AvailableS3ProviderType
        {
            get
            {
                // Same lazy pattern as the region list, here covering the S3ProviderType values.
                if (_availableS3ProviderType == null)
                    _availableS3ProviderType = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.S3ProviderType>((Dictionary<Daldevel.RemoteDesktopManager.S3ProviderType, string>)null);
                return _availableS3ProviderType;
            }
        }

        /// <summary>
        /// This key is write-only: bindings can push a selected entry but cannot read one back.
        /// Every assignment sends KVO notices even when the value is unchanged, and PropertyChanged
        /// is never raised for it.
        /// </summary>
        [Export("amazonRegionEndpoint")]
        public EnumValueModel AmazonRegionEndpoint
        {
            set
            {
                WillChangeValue("amazonRegionEndpoint");
                // A null entry, or a Value that is not defined in AmazonRegionEndpoint, stores 0
                // instead of casting an arbitrary number into the enum.
                if(value is { } && Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.AmazonRegionEndpoint), value.Value))
                {
                    _s3Connection.AmazonRegionEndpoint = (Daldevel.RemoteDesktopManager.AmazonRegionEndpoint)value.Value;
                }
                else
                {
                    _s3Connection.AmazonRegionEndpoint = 0;
                }
                DidChangeValue("amazonRegionEndpoint");
            }
        }

        /// <summary>
        /// Behaves like AmazonRegionEndpoint but writes to the connection's S3Provider field. It is
        /// also write-only and not covered by the manual-key list.
        /// </summary>
        [Export("currentS3Provider")]
        public EnumValueModel CurrentS3Provider
        {
            set
            {
                WillChangeValue("currentS3Provider");
                // A null entry, or a number outside the defined S3ProviderType members, resets the
                // provider to 0.
                if(value is { } && Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.S3ProviderType), value.Value))
                {
                    _s3Connection.S3Provider = (Daldevel.RemoteDesktopManager.S3ProviderType)value.Value;
                }
                else
                {
                    _s3Connection.S3Provider = 0;
                }
                // DidChangeValue closes the pair opened above on both branches, so observers are
                // notified even when the fallback 0 was stored.
                DidChangeValue("currentS3Provider");
            }
        }

    }
}
