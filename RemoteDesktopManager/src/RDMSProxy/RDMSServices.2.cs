namespace Daldevel.RemoteDesktopManager.RDMSProxy {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1038.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RDMSServicesSoap", Namespace="http://daldevel.net/rdms")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AnonymousTextContent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataOptionsEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AttachmentItemEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataSourceInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GroupInfoEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LogFilterEntity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConnectionOverrideInfoEntity))]
    public partial class RDMSServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private static void AddCompletedHandler<T>(ref T handler, T value) where T : class {
            T current = handler;
            T previous;
            do {
                previous = current;
                T combined = (T)(object)System.Delegate.Combine((System.Delegate)(object)previous, (System.Delegate)(object)value);
                current = System.Threading.Interlocked.CompareExchange<T>(ref handler, combined, previous);
            } while (current != previous);
        }
        
        private static void RemoveCompletedHandler<T>(ref T handler, T value) where T : class {
            T current = handler;
            T previous;
            do {
                previous = current;
                T remaining = (T)(object)System.Delegate.Remove((System.Delegate)(object)previous, (System.Delegate)(object)value);
                current = System.Threading.Interlocked.CompareExchange<T>(ref handler, remaining, previous);
            } while (current != previous);
        }

        public event ExecuteRemoteCommandCompletedEventHandler ExecuteRemoteCommandCompleted {
            add {
                AddCompletedHandler(ref this.ej, value);
            }
            remove {
                RemoveCompletedHandler(ref this.ej, value);
            }
        }
        
        public event GetAccountInfoCompletedEventHandler GetAccountInfoCompleted {
            add {
                AddCompletedHandler(ref this.ek, value);
            }
            remove {
                RemoveCompletedHandler(ref this.ek, value);
            }
        }
        
        public event GetRepositoriesCompletedEventHandler GetRepositoriesCompleted {
            add {
                AddCompletedHandler(ref this.el, value);
            }
            remove {
                RemoveCompletedHandler(ref this.el, value);
            }
        }
        
        public event GetRepositoryCompletedEventHandler GetRepositoryCompleted {
            add {
                AddCompletedHandler(ref this.em, value);
            }
            remove {
                RemoveCompletedHandler(ref this.em, value);
            }
        }
        
        public event GetAttachmentDocumentCompletedEventHandler GetAttachmentDocumentCompleted {
            add {
                AddCompletedHandler(ref this.en, value);
            }
            remove {
                RemoveCompletedHandler(ref this.en, value);
            }
        }
        
        public event GetAttachmentsCompletedEventHandler GetAttachmentsCompleted {
            add {
                AddCompletedHandler(ref this.eo, value);
            }
            remove {
                RemoveCompletedHandler(ref this.eo, value);
            }
        }
        
        public event GetConnectionCacheIDCompletedEventHandler GetConnectionCacheIDCompleted {
            add {
                AddCompletedHandler(ref this.ep, value);
            }
            remove {
                RemoveCompletedHandler(ref this.ep, value);
            }
        }
        
        public event GetConnectionCacheIDAndVersionCompletedEventHandler GetConnectionCacheIDAndVersionCompleted {
            add {
                AddCompletedHandler(ref this.eq, value);
            }
            remove {
                RemoveCompletedHandler(ref this.eq, value);
            }
        }
        
        public event GetConnectionOverridesHashCompletedEventHandler GetConnectionOverridesHashCompleted {
            add {
                AddCompletedHandler(ref this.er, value);
            }
            remove {
                RemoveCompletedHandler(ref this.er, value);
            }
        }
        
        public event GetCurrentUserCompletedEventHandler GetCurrentUserCompleted {
            add {
                AddCompletedHandler(ref this.es, value);
            }
            remove {
                RemoveCompletedHandler(ref this.es, value);
            }
        }
        
        public event GetDataCompletedEventHandler GetDataCompleted {
            add {
                AddCompletedHandler(ref this.et, value);
            }
            remove {
                RemoveCompletedHandler(ref this.et, value);
            }
        }
        
        public event GetDataSourceInfoCompletedEventHandler GetDataSourceInfoCompleted {
            add {
                AddCompletedHandler(ref this.eu, value);
            }
            remove {
                RemoveCompletedHandler(ref this.eu, value);
            }
        }
        
        public event GetDuoDevicesCompletedEventHandler GetDuoDevicesCompleted {
            add {
                AddCompletedHandler(ref this.ev, value);
            }
            remove {
                RemoveCompletedHandler(ref this.ev, value);
            }
        }
        
        public event GetDuoSettingsCompletedEventHandler GetDuoSettingsCompleted {
            add {
                AddCompletedHandler(ref this.ew, value);
            }
            remove {
                RemoveCompletedHandler(ref this.ew, value);
            }
        }
        
        public event GetEmbeddedAttachmentCompletedEventHandler GetEmbeddedAttachmentCompleted {
            add {
                AddCompletedHandler(ref this.ex, value);
            }
            remove {
                RemoveCompletedHandler(ref this.ex, value);
            }
        }
        
        public event GetForcePublicIPValidationCompletedEventHandler GetForcePublicIPValidationCompleted {
            add {
                AddCompletedHandler(ref this.ey, value);
            }
            remove {
                RemoveCompletedHandler(ref this.ey, value);
            }
        }
        
        public event GetGroupInfosCompletedEventHandler GetGroupInfosCompleted {
            add {
                AddCompletedHandler(ref this.ez, value);
            }
            remove {
                RemoveCompletedHandler(ref this.ez, value);
            }
        }
        
        public event GetGroupInfosByUserInfoIdCompletedEventHandler GetGroupInfosByUserInfoIdCompleted {
            add {
                AddCompletedHandler(ref this.fa, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fa, value);
            }
        }
        
        public event GetGroupNamesCompletedEventHandler GetGroupNamesCompleted {
            add {
                AddCompletedHandler(ref this.fb, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fb, value);
            }
        }
        
        public event GetHistoryCompletedEventHandler GetHistoryCompleted {
            add {
                AddCompletedHandler(ref this.fc, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fc, value);
            }
        }
        
        public event GetHistoryDataCompletedEventHandler GetHistoryDataCompleted {
            add {
                AddCompletedHandler(ref this.fd, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fd, value);
            }
        }
        
        public event GetHistoryDeletedCompletedEventHandler GetHistoryDeletedCompleted {
            add {
                AddCompletedHandler(ref this.fe, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fe, value);
            }
        }
        
        public event GetLogEntriesCompletedEventHandler GetLogEntriesCompleted {
            add {
                AddCompletedHandler(ref this.ff, value);
            }
            remove {
                RemoveCompletedHandler(ref this.ff, value);
            }
        }
        
        public event GetLogMessagesCompletedEventHandler GetLogMessagesCompleted {
            add {
                AddCompletedHandler(ref this.fg, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fg, value);
            }
        }
        
        public event GetMachineNamesCompletedEventHandler GetMachineNamesCompleted {
            add {
                AddCompletedHandler(ref this.fh, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fh, value);
            }
        }
        
        public event GetMaxSessionVersionCompletedEventHandler GetMaxSessionVersionCompleted {
            add {
                AddCompletedHandler(ref this.fi, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fi, value);
            }
        }
        
        public event GetOpenedConnectionInfoCompletedEventHandler GetOpenedConnectionInfoCompleted {
            add {
                AddCompletedHandler(ref this.fj, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fj, value);
            }
        }
        
        public event GetOpenedConnectionsCompletedEventHandler GetOpenedConnectionsCompleted {
            add {
                AddCompletedHandler(ref this.fk, value);
            }
            remove {
                RemoveCompletedHandler(ref this.fk, value);
            }
        }
    }
}
