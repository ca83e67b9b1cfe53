/*
 * Exposes a terminal connection's settings to Cocoa key-value coding under exported keys, so
 * AppKit bindings can read option lists and write enum choices. Each option list is built on first
 * read from the enum's values through UIHelper and then cached in its field. Each enum setter
 * brackets its write with WillChangeValue and DidChangeValue so observers refresh, and stores into
 * the object held in cd6640f1485045441103803d73dbb1d19. The private Validate methods compare a
 * candidate EnumValueModel against the value that object currently holds.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
    public partial class TerminalConnectionMacModel : NSObject
    {
        /// <summary>
        /// The getter hands back the stored array itself, so changes made through that reference
        /// reach this model without sending a change notification.
        /// </summary>
        [Export("afterConnectMacros")]
        public CommandString[] AfterConnectMacros
        {
            get
            {
                return cc4156bb52fe9a2f77bc5ed62b4518c06;
            }
            set
            {
                // The notification pair must bracket the assignment, or bound controls observing
                // afterConnectMacros would keep showing the old macros.
                WillChangeValue("afterConnectMacros");
                cc4156bb52fe9a2f77bc5ed62b4518c06 = value;
                DidChangeValue("afterConnectMacros");
            }
        }


        [Export("availableDnsLookupTypes")]
        public NSArray AvailableDnsLookupTypes
        {
            get
            {
                // Built once on first read; every later read returns the same cached array.
                if (cd3387c3da5bb25b3175dc76c1bae0fb5 == null)
                    cd3387c3da5bb25b3175dc76c1bae0fb5 = UIHelper.GetEnumValues<TelnetTerminalDnsLookupType>();

                return cd3387c3da5bb25b3175dc76c1bae0fb5;

            }
        }

        [Export("availableInternetProtocols")]
        public NSArray AvailableInternetProtocols
        {
            get
            {
                if (cc4548d488a141624d016f21d42e2f5c3 == null)
                    cc4548d488a141624d016f21d42e2f5c3 = UIHelper.GetEnumValues<InternetProtocol>();

                return cc4548d488a141624d016f21d42e2f5c3;
            }
        }

        [Export("availablePrivateKeyTypes")]
        public NSArray AvailablePrivateKeyTypes
        {
            get
            {
                // The exclusions depend on IsPrivate at the moment of the first read, and the
                // IsPrivate setter here does not clear this cache, so the list keeps that first
                // result.
                if (c9fbb1190a41ad13e0b6a1035026d5761 == null)
                    c9fbb1190a41ad13e0b6a1035026d5761 = UIHelper.GetEnumValues<PrivateKeyType>(PrivateKeyManager.GetExludedKeyTypes(IsPrivate));

                return c9fbb1190a41ad13e0b6a1035026d5761;
            }
        }

        [Export("availableProxyTypes")]
        public NSArray AvailableProxyTypes
        {
            get
            {
                if (c34ede7877181f0e1f49540a683f5eeeb == null)
                    c34ede7877181f0e1f49540a683f5eeeb = UIHelper.GetEnumValues<TelnetTerminalProxyType>();


                return c34ede7877181f0e1f49540a683f5eeeb;
            }
        }

        [Export("availableX11AuthenticationProtocol")]
        public NSArray AvailableX11AuthenticationProtocol
        {
            get
            {
                // Passes an array holding only the enum's default value, in the same argument slot
                // that receives the excluded key types for AvailablePrivateKeyTypes.
                if (cbcb463edc76133b8f87e1d50accca7b5 == null)
                    cbcb463edc76133b8f87e1d50accca7b5 = UIHelper.GetEnumValues<X11AuthenticationProtocol>(new X11AuthenticationProtocol[] { default(X11AuthenticationProtocol) });

                return cbcb463edc76133b8f87e1d50accca7b5;
            }
        }

        /// <summary>
        /// Write-only from C#: only a setter is declared, so reads of internetProtocol are not
        /// served by this property.
        /// </summary>
        [Export("internetProtocol")]
        public EnumValueModel InternetProtocolValue
        {
            set
            {
                WillChangeValue("internetProtocol");

                // The value is cast to the enum before the IsDefined check, so a number with no
                // matching member, or a null model, falls through to the fallback below.
                if((value != null) && (Enum.IsDefined(typeof(InternetProtocol), (InternetProtocol) value.Value)))
                {
                    cd6640f1485045441103803d73dbb1d19.InternetProtocol = (InternetProtocol) value.Value;

                }
                else
                {
                    // Zero is stored whether or not the enum has a member with that value.
                    cd6640f1485045441103803d73dbb1d19.InternetProtocol = 0;
                }

                DidChangeValue("internetProtocol");
            }
        }

        /// <summary>
        /// Not exported and sends no change notification; its value feeds the key type exclusions
        /// for AvailablePrivateKeyTypes.
        /// </summary>
        public bool IsPrivate
        {
            get
            {
                return c228875b56966b7657b1e90b7094ec757;
            }

            set
            {
                c228875b56966b7657b1e90b7094ec757 = value;
            }
        }

        [Export("portForwards")]
        public NSArray PortForwards
        {

            get
            {
                // A new array is built on every read, so adding to or removing from the returned
                // array does not change the connection's port forwards.
                NSMutableArray portForwards = new NSMutableArray();
                // A null list yields an empty array instead of an error.
                if (cd6640f1485045441103803d73dbb1d19.PortForwards != null)
                {
                    // Each port forward is wrapped in its own PortForwardModel in list order, so
                    // three stored forwards give a three-element array.
                    cd6640f1485045441103803d73dbb1d19.PortForwards.ForEach(portForward => portForwards.Add(new PortForwardModel(portForward)));
                }

                return portForwards;
            }
        }

        [Export("privateKeyType")]
        public EnumValueModel PrivateKeyTypeValue
        {
            set
            {
                WillChangeValue("privateKeyType");

                // Same rule as internetProtocol: a null model or an undefined number stores 0.
                if ((value != null) && (Enum.IsDefined(typeof(PrivateKeyType), (PrivateKeyType) value.Value)))
                {
                    cd6640f1485045441103803d73dbb1d19.PrivateKeyType = (PrivateKeyType) value.Value;
                }
                else
                {
                    cd6640f1485045441103803d73dbb1d19.PrivateKeyType = 0;
                }

                DidChangeValue("privateKeyType");

            }
        }

        [Export("proxyDnsLookupType")]
        public EnumValueModel ProxyDnsLookupType
        {

            set
            {
                WillChangeValue("proxyDnsLookupType");

                // An undefined number or a null model leaves ProxyDnsLookupType at 0.
                if ((value != null) && (Enum.IsDefined(typeof(TelnetTerminalDnsLookupType), (TelnetTerminalDnsLookupType) value.Value)))
                {
                    cd6640f1485045441103803d73dbb1d19.ProxyDnsLookupType = (TelnetTerminalDnsLookupType) value.Value;
                }
                else
                {
                    cd6640f1485045441103803d73dbb1d19.ProxyDnsLookupType = 0;
                }

                DidChangeValue("proxyDnsLookupType");
            }
        }

        [Export("proxyType")]
        public EnumValueModel ProxyType
        {
            set
            {
                WillChangeValue("proxyType");

                // Unlike the setters above, the raw Value is handed to IsDefined without first
                // casting to the enum.
                if ((value != null) && (Enum.IsDefined(typeof(TelnetTerminalProxyType), value.Value)))
                {
                    cd6640f1485045441103803d73dbb1d19.ProxyType = (TelnetTerminalProxyType) value.Value;
                }
                else
                {
                    cd6640f1485045441103803d73dbb1d19.ProxyType = 0;
                }

                DidChangeValue("proxyType");
            }
        }

        [Export("x11Protocol")]
        public EnumValueModel X11Protocol
        {
            set
            {
                WillChangeValue("x11Protocol");
                // A null model or a number with no matching member stores 0 as the X11 protocol.
                if((value != null) && (Enum.IsDefined(typeof(X11AuthenticationProtocol), value.Value)))
                {
                    cd6640f1485045441103803d73dbb1d19.X11Protocol = (X11AuthenticationProtocol)value.Value;
                }
                else
                {
                    cd6640f1485045441103803d73dbb1d19.X11Protocol = 0;
                }
                DidChangeValue("x11Protocol");
            }
        }



        // Validation

        private bool ValidateInternetProtocolValue(EnumValueModel internetProtocolValue)
        {
            // True only when the candidate's number equals the stored InternetProtocol as an int;
            // for example, a stored member with value 1 passes a candidate whose Value is 1 and
            // fails one whose Value is 2.
            return internetProtocolValue.Value == (int)cd6640f1485045441103803d73dbb1d19.InternetProtocol;
        }

        private bool ValidatePrivateKeyTypeValue(EnumValueModel privateKeyTypeValue)
        {
            // Compares the candidate's number with the stored PrivateKeyType converted to int, in
            // the same way.
            return privateKeyTypeValue.Value == (int)cd6640f1485045441103803d73dbb1d19.PrivateKeyType;
        }

        private bool ValidateProxyDnsLookupType(EnumValueModel dnsLookupValue)
        {
            // Compares the candidate's number with the stored ProxyDnsLookupType converted to int,
            // in the same way.
            return dnsLookupValue.Value == (int)cd6640f1485045441103803d73dbb1d19.ProxyDnsLookupType;
        }

        private bool ValidateProxyType(EnumValueModel proxyTypeValue)
        {
            // Compares the candidate's number with the stored ProxyType converted to int, in the
            // same way.
            return proxyTypeValue.Value == (int)cd6640f1485045441103803d73dbb1d19.ProxyType;
        }

        private bool ValidateX11Protocol(EnumValueModel x11ProtocolValue)
        {
            // Compares the candidate's number with the stored X11Protocol converted to int; after
            // a setter fell back to 0, only a candidate whose Value is 0 passes.
            return x11ProtocolValue.Value == (int)cd6640f1485045441103803d73dbb1d19.X11Protocol;
        }
    }
}
