/*
 * Presents a Foundation mutable dictionary as a typed set of RDP connection settings, where nearly
 * every property reads and writes one string key in that shared dictionary. Getters look the key
 * up, check that the stored object has the expected Foundation type (NSString, NSNumber or
 * NSArray) and convert it to the .NET type. When the key is missing or holds another type, a
 * getter falls back to a per-property default instead of throwing. Setters wrap the .NET value in
 * the matching Foundation object and add it under the same key. ToDictionary hands back that same
 * dictionary, so a consumer sees exactly the entries the setters wrote. MonitorLayout and
 * UseMultimon are plain auto-properties and never reach the dictionary.
 */
using System;
using System.Linq;
using System.Reflection;
using Foundation;

namespace Daldevel.RemoteConnections
{
    [Obfuscation]
    public partial class RDPSettings
    {
        /// <summary>
        /// Backing store for every dictionary-based property. It is readonly, so an instance never
        /// switches to another dictionary, but its contents change on each setter call. Both
        /// constructors ensure it is never null.
        /// </summary>
        private readonly NSMutableDictionary settings;

        /// <summary>
        /// Starts empty, so every getter returns its fallback until the matching setter runs. For
        /// example, Host reads null, CompressionEnabled reads true and CoalesceMaxIntervalMs reads
        /// 64.
        /// </summary>
        public RDPSettings()
        {
            this.settings = new NSMutableDictionary();
        }

        /// <summary>
        /// Keeps the caller's dictionary by reference rather than copying it. Setters on this
        /// object therefore change the caller's dictionary, and outside edits to it show up in the
        /// getters. A null argument is replaced by a fresh empty dictionary so that later lookups
        /// have something to query.
        /// </summary>
        public RDPSettings(NSMutableDictionary settings)
        {
            this.settings = settings ?? new NSMutableDictionary();
        }

        /// <summary>
        /// String settings all follow this shape. A missing key, an NSNull marker and an object of
        /// any other type all read as null, so callers cannot tell an unset value from one
        /// explicitly set to null.
        /// </summary>
        public String AlternateShell
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("AlternateShell"), out var value))
                {
                    // The type test is what keeps a wrongly typed entry, such as an NSNumber
                    // stored under this key, from throwing on the cast; such an entry simply reads
                    // as null.
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                // A Foundation dictionary cannot hold a .NET null, so null is written as
                // NSNull.Null, and the getter's NSString test turns that marker back into null.
                // The key literal must match the getter's exactly, or the two sides would use
                // different entries.
                this.settings.Add(new NSString("AlternateShell"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Boolean that defaults to true: a missing key or a non-NSNumber entry reads as true, so
        /// only an explicitly stored false turns it off.
        /// </summary>
        public Boolean AutoScaleWithScreen
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("AutoScaleWithScreen"), out var value))
                {
                    // BoolValue follows the Foundation rule that a number is false only when it is
                    // zero, so an entry holding 2 reads as true.
                    return value is NSNumber n ? n.BoolValue : true;
                }

                return true;
            }
            set
            {
                // Booleans are stored as NSNumber, the same wrapper the integer settings use,
                // which is why every numeric and Boolean getter tests for NSNumber.
                this.settings.Add(new NSString("AutoScaleWithScreen"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Another Boolean with a true fallback, like AutoScaleWithScreen; an empty dictionary
        /// reports it as enabled.
        /// </summary>
        public Boolean BitmapPersistence
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("BitmapPersistence"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : true;
                }

                return true;
            }
            set
            {
                this.settings.Add(new NSString("BitmapPersistence"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting with the same null and NSNull mapping as AlternateShell.
        /// </summary>
        public String ClientHostname
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("ClientHostname"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("ClientHostname"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// The only integer setting with a nonzero fallback. A missing or non-numeric entry reads
        /// 64, while an explicitly stored 0 reads back as 0, not 64.
        /// </summary>
        public Int32 CoalesceMaxIntervalMs
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("CoalesceMaxIntervalMs"), out var value))
                {
                    // Int32Value converts whatever number the NSNumber holds, so a value written
                    // through the Int32 setter, such as 100, reads back unchanged.
                    return value is NSNumber n ? n.Int32Value : 64;
                }

                return 64;
            }
            set
            {
                this.settings.Add(new NSString("CoalesceMaxIntervalMs"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Enum setting stored as its underlying Int32 value. The setter casts the value to Int32,
        /// and the getter casts Int32Value straight back without checking that the enum defines it.
        /// A stored 7 therefore returns as (CoalesceRegionUpdatesMode)7 whether or not a member has
        /// that value.
        /// </summary>
        public Daldevel.Rdp.Native.CoalesceRegionUpdatesMode CoalesceRegionUpdates
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("CoalesceRegionUpdates"), out var value))
                {
                    // default of the enum is the value 0, used both for a missing key and for a
                    // non-numeric entry.
                    return value is NSNumber n ? (Daldevel.Rdp.Native.CoalesceRegionUpdatesMode)n.Int32Value : default(Daldevel.Rdp.Native.CoalesceRegionUpdatesMode);
                }

                return default(Daldevel.Rdp.Native.CoalesceRegionUpdatesMode);
            }
            set
            {
                this.settings.Add(new NSString("CoalesceRegionUpdates"), new NSNumber((Int32)value));
            }
        }

        /// <summary>
        /// Int32 setting with a fallback of 0; the getter cannot distinguish a stored 0 from a
        /// missing key.
        /// </summary>
        public Int32 CodecLevel
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("CodecLevel"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("CodecLevel"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Stored as a plain Int32 with no range check, so any value, including 0 or a negative
        /// number, passes through unchanged.
        /// </summary>
        public Int32 ColorDepth
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("ColorDepth"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("ColorDepth"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to true, so compression reads as enabled until false is written.
        /// </summary>
        public Boolean CompressionEnabled
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("CompressionEnabled"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : true;
                }

                return true;
            }
            set
            {
                this.settings.Add(new NSString("CompressionEnabled"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Unsigned setting kept through NSNumber's UInt32 constructor and read back with
        /// UInt32Value; the fallback is 0.
        /// </summary>
        public UInt32 CompressionLevel
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("CompressionLevel"), out var value))
                {
                    return value is NSNumber n ? n.UInt32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("CompressionLevel"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false, so a missing key and an explicit false look the same to
        /// callers.
        /// </summary>
        public Boolean ConsoleMode
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("ConsoleMode"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("ConsoleMode"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Int32 setting with a fallback of 0. It is a separate key from DeviceScaleFactor and from
        /// the NFloat ScaleFactor, so setting one of the three leaves the others untouched.
        /// </summary>
        public Int32 DesktopScaleFactor
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("DesktopScaleFactor"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("DesktopScaleFactor"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Independent of DesktopScaleFactor and ScaleFactor; it reads 0 until written.
        /// </summary>
        public Int32 DeviceScaleFactor
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("DeviceScaleFactor"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("DeviceScaleFactor"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting; null is written as NSNull and read back as null.
        /// </summary>
        public String Domain
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("Domain"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("Domain"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean DynamicResolution
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("DynamicResolution"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("DynamicResolution"), new NSNumber(value));
            }
        }

        /// <summary>
        /// One of the few Booleans whose fallback is true; writing false is the only way to make it
        /// read false.
        /// </summary>
        public Boolean EnableMstscCredentialParsing
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("EnableMstscCredentialParsing"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : true;
                }

                return true;
            }
            set
            {
                this.settings.Add(new NSString("EnableMstscCredentialParsing"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false. It is stored independently of OpenH264LibraryPath, and the
        /// two are not checked against each other here.
        /// </summary>
        public Boolean EnableOpenH264Decoding
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("EnableOpenH264Decoding"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("EnableOpenH264Decoding"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean ForceIPv4
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("ForceIPv4"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("ForceIPv4"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting in the Gateway group, read and written the same way as every other
        /// string.
        /// </summary>
        public String GatewayAccessToken
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GatewayAccessToken"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("GatewayAccessToken"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean GatewayBypassLocal
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GatewayBypassLocal"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("GatewayBypassLocal"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting; the Gateway credentials use their own keys and never fall back to
        /// Domain, Username or Password.
        /// </summary>
        public String GatewayDomain
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GatewayDomain"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("GatewayDomain"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// String setting; it reads null until set and is not parsed or validated here.
        /// </summary>
        public String GatewayHostname
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GatewayHostname"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("GatewayHostname"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Defaults to true, as does GatewayRPCTransport. The two are separate keys, and nothing
        /// here prevents both from reading true at once.
        /// </summary>
        public Boolean GatewayHttpTransport
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GatewayHttpTransport"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : true;
                }

                return true;
            }
            set
            {
                this.settings.Add(new NSString("GatewayHttpTransport"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting, separate from the Password key.
        /// </summary>
        public String GatewayPassword
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GatewayPassword"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("GatewayPassword"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Unsigned setting with a fallback of 0, so a missing key reads the same as a stored 0. It
        /// is distinct from Port.
        /// </summary>
        public UInt32 GatewayPort
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GatewayPort"), out var value))
                {
                    return value is NSNumber n ? n.UInt32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("GatewayPort"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Second gateway transport Boolean with a true fallback; it is independent of
        /// GatewayHttpTransport.
        /// </summary>
        public Boolean GatewayRPCTransport
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GatewayRPCTransport"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : true;
                }

                return true;
            }
            set
            {
                this.settings.Add(new NSString("GatewayRPCTransport"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting, separate from the Username key.
        /// </summary>
        public String GatewayUsername
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GatewayUsername"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("GatewayUsername"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean GlyphCacheEnabled
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("GlyphCacheEnabled"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("GlyphCacheEnabled"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Int32 setting with a fallback of 0 and no range check. It is paired with Width, and the
        /// two are stored under separate keys.
        /// </summary>
        public Int32 Height
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("Height"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("Height"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting; an unset host reads null rather than an empty string.
        /// </summary>
        public String Host
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("Host"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("Host"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Kept as a plain string; nothing here parses or validates it as a URL.
        /// </summary>
        public String KerberosKdcUrl
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("KerberosKdcUrl"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("KerberosKdcUrl"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Unsigned setting with a fallback of 0, stored as a single number.
        /// </summary>
        public UInt32 KeyboardLayout
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("KeyboardLayout"), out var value))
                {
                    return value is NSNumber n ? n.UInt32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("KeyboardLayout"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting; null maps to NSNull as in the other string properties.
        /// </summary>
        public String LoadBalanceInfo
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("LoadBalanceInfo"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("LoadBalanceInfo"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// String setting stored separately from LogFilePath; nothing here joins the two.
        /// </summary>
        public String LogFileName
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("LogFileName"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("LogFileName"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// String setting, independent of LogFileName.
        /// </summary>
        public String LogFilePath
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("LogFilePath"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("LogFilePath"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Plain auto-property that holds its value only on this object and is null until assigned.
        /// It is never written to the dictionary, so ToDictionary does not carry it and a
        /// dictionary passed to the constructor cannot supply it.
        /// </summary>
        public MonitorDefinition[] MonitorLayout { get; set; }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean NetworkAutoDetect
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("NetworkAutoDetect"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("NetworkAutoDetect"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Unsigned setting with a fallback of 0.
        /// </summary>
        public UInt32 NetworkConnectionType
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("NetworkConnectionType"), out var value))
                {
                    return value is NSNumber n ? n.UInt32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("NetworkConnectionType"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false. It is a separate key from UseNLA, so setting one does not
        /// update the other.
        /// </summary>
        public Boolean NetworkLevelAuthentication
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("NetworkLevelAuthentication"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("NetworkLevelAuthentication"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting; null maps to NSNull.
        /// </summary>
        public String NowAgentDvcPipeName
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("NowAgentDvcPipeName"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("NowAgentDvcPipeName"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// String setting that reads null until set; see EnableOpenH264Decoding for the related
        /// flag.
        /// </summary>
        public String OpenH264LibraryPath
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("OpenH264LibraryPath"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("OpenH264LibraryPath"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean OptimizeForRetinaDisplays
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("OptimizeForRetinaDisplays"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("OptimizeForRetinaDisplays"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting stored under its own key, separate from GatewayPassword.
        /// </summary>
        public String Password
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("Password"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("Password"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Unsigned value stored whole; any bits are combined by the caller, since this property
        /// does no masking or splitting.
        /// </summary>
        public UInt32 PerformanceFlags
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("PerformanceFlags"), out var value))
                {
                    return value is NSNumber n ? n.UInt32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("PerformanceFlags"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting; the path is stored as given.
        /// </summary>
        public String PKCS11ModulePath
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("PKCS11ModulePath"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("PKCS11ModulePath"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Unsigned setting with a fallback of 0, so an unset port reads 0.
        /// </summary>
        public UInt32 Port
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("Port"), out var value))
                {
                    return value is NSNumber n ? n.UInt32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("Port"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting kept as given, with no decoding here.
        /// </summary>
        public String PreConnectionBlob
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("PreConnectionBlob"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("PreConnectionBlob"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false. It is stored independently of RedirectedDrivesMac and
        /// RedirectHomeDrive.
        /// </summary>
        public Boolean RedirectAllDrives
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RedirectAllDrives"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("RedirectAllDrives"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Int32 rather than Boolean, so it can hold more than two values; the fallback is 0.
        /// </summary>
        public Int32 RedirectAudio
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RedirectAudio"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("RedirectAudio"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false, like the other Redirect flags.
        /// </summary>
        public Boolean RedirectCapture
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RedirectCapture"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("RedirectCapture"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean RedirectClipboard
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RedirectClipboard"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("RedirectClipboard"), new NSNumber(value));
            }
        }

        /// <summary>
        /// The only array-valued setting. It converts between a .NET string array and an NSArray of
        /// NSString.
        /// </summary>
        public String[] RedirectedDrivesMac
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RedirectedDrivesMac"), out var value))
                {
                    // Any entry other than an NSArray, including NSNull or a single NSString,
                    // falls through to the empty-array result.
                    if (value is NSArray a)
                    {
                        // Builds a fresh .NET array on every read, so changing the returned array
                        // does not change the dictionary; assign through the setter to store a
                        // change.
                        var stringArray = new String[a.Count];
                        // The index is nuint to match NSArray.Count. A stored array with Count 0
                        // yields an empty result.
                        for (nuint i = 0; i < a.Count; i++)
                        {
                            // Each element is fetched as NSString and converted to a .NET string,
                            // keeping the same order as the stored array.
                            stringArray[i] = (string)a.GetItem<NSString>(i);
                        }
                        return stringArray;
                    }
                }

                // Returns an empty array rather than null when nothing usable is stored, so
                // callers can iterate without a null check.
                return [];
            }
            set
            {
                // Each string is wrapped in an NSString and packed into one NSArray. For example,
                // {"/a", "/b"} is stored as an NSArray of two NSStrings and reads back as a new
                // two-element array with the same contents.
                this.settings.Add(new NSString("RedirectedDrivesMac"), NSArray.FromNSObjects(value.Select(val => new NSString(val)).ToArray()));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean RedirectHomeDrive
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RedirectHomeDrive"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("RedirectHomeDrive"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean RedirectPrinters
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RedirectPrinters"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("RedirectPrinters"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false. It is separate from SmartcardLogonEnabled.
        /// </summary>
        public Boolean RedirectSmartcards
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RedirectSmartcards"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("RedirectSmartcards"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean RedirectWebAuthn
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RedirectWebAuthn"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("RedirectWebAuthn"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean RestrictedAdminMode
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("RestrictedAdminMode"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("RestrictedAdminMode"), new NSNumber(value));
            }
        }

        /// <summary>
        /// NFloat setting stored through NSNumber and read back with NFloatValue. Its fallback is
        /// 0, not 1, so an unset scale reads as zero.
        /// </summary>
        public System.Runtime.InteropServices.NFloat ScaleFactor
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("ScaleFactor"), out var value))
                {
                    return value is NSNumber n ? n.NFloatValue : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("ScaleFactor"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting stored separately from AlternateShell.
        /// </summary>
        public String ShellWorkingDirectory
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("ShellWorkingDirectory"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("ShellWorkingDirectory"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// String setting kept exactly as given, with no decoding here.
        /// </summary>
        public String SmartcardCertificateData
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("SmartcardCertificateData"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("SmartcardCertificateData"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// String setting; null maps to NSNull.
        /// </summary>
        public String SmartcardContainerName
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("SmartcardContainerName"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("SmartcardContainerName"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false, independent of RedirectSmartcards.
        /// </summary>
        public Boolean SmartcardLogonEnabled
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("SmartcardLogonEnabled"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("SmartcardLogonEnabled"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean SmartSizing
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("SmartSizing"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("SmartSizing"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Int32 setting with a fallback of 0. It is separate from SSPIModule.
        /// </summary>
        public Int32 SSPIAuthPackage
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("SSPIAuthPackage"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("SSPIAuthPackage"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Keys are case-sensitive, so "SspiLogFile" and the "SSPI…" keys are distinct spellings
        /// that must be kept exactly as written in both getter and setter.
        /// </summary>
        public String SspiLogFile
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("SspiLogFile"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("SspiLogFile"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Int32 setting with a fallback of 0. SSPIModulePath is a separate string key.
        /// </summary>
        public Int32 SSPIModule
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("SSPIModule"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("SSPIModule"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting; null maps to NSNull.
        /// </summary>
        public String SSPIModulePath
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("SSPIModulePath"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("SSPIModulePath"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Int32 setting with a fallback of 0. No unit conversion or range check is done here.
        /// </summary>
        public Int32 TcpAcknowledgementTimeout
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("TcpAcknowledgementTimeout"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("TcpAcknowledgementTimeout"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Auto-property like MonitorLayout that is false until set. It is never written to the
        /// dictionary, so ToDictionary does not include it.
        /// </summary>
        public Boolean UseMultimon { get; set; }

        /// <summary>
        /// Boolean defaulting to false, independent of NetworkLevelAuthentication.
        /// </summary>
        public Boolean UseNLA
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("UseNLA"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("UseNLA"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false. It is not tied to UseTLS or UseNLA here.
        /// </summary>
        public Boolean UseRDP
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("UseRDP"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("UseRDP"), new NSNumber(value));
            }
        }

        /// <summary>
        /// String setting stored separately from GatewayUsername.
        /// </summary>
        public String Username
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("Username"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("Username"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// String setting, independent of Host.
        /// </summary>
        public String UserSpecifiedServerName
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("UserSpecifiedServerName"), out var value))
                {
                    return value is NSString s ? (string)s : null;
                }

                return null;
            }
            set
            {
                this.settings.Add(new NSString("UserSpecifiedServerName"), value == null ? NSNull.Null : new NSString(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean UseTLS
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("UseTLS"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("UseTLS"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Boolean defaulting to false.
        /// </summary>
        public Boolean UseUnifiedMemory
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("UseUnifiedMemory"), out var value))
                {
                    return value is NSNumber n ? n.BoolValue : false;
                }

                return false;
            }
            set
            {
                this.settings.Add(new NSString("UseUnifiedMemory"), new NSNumber(value));
            }
        }

        /// <summary>
        /// Int32 setting with a fallback of 0, paired with Height.
        /// </summary>
        public Int32 Width
        {
            get
            {
                if (this.settings.TryGetValue(new NSString("Width"), out var value))
                {
                    return value is NSNumber n ? n.Int32Value : 0;
                }

                return 0;
            }
            set
            {
                this.settings.Add(new NSString("Width"), new NSNumber(value));
            }
        }


        /// <summary>
        /// Returns the live backing dictionary, not a copy, so later setter calls show up in it and
        /// edits to it change what the getters return. It holds only keys that were set or supplied
        /// to the constructor, so getter fallbacks such as 64 or true are not present.
        /// MonitorLayout and UseMultimon are absent.
        /// </summary>
        internal NSMutableDictionary ToDictionary()
        {
            return this.settings;
        }
    }
}
