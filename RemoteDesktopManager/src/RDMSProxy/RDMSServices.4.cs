#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.RDMSProxy
{
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Xml.Linq;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    

    public partial class RDMSServices : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The handler chain lives in field gn and is read and replaced only through these
        /// accessors. Each accessor works on a snapshot and publishes the new chain only if the
        /// field still holds that snapshot, so a concurrent add or remove is never lost.
        /// </summary>
        public event SaveAccountCompletedEventHandler SaveAccountCompleted {
            add {
                // Takes the snapshot that the first compare-and-swap attempt is measured against.
                SaveAccountCompletedEventHandler a = this.gn;
                SaveAccountCompletedEventHandler i;
                do {
                    i = a;
                    // Delegate.Combine never changes a chain; it returns a new one, and it returns
                    // the other operand when one side is null. CompareExchange writes that chain
                    // only if gn still equals i and always returns what gn held before. Example:
                    // gn holds H1 and H2 is being added, but another thread has just made gn
                    // H1+H3. The call returns H1+H3, which differs from i, so the loop retries and
                    // publishes H1+H3+H2.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gn, ((SaveAccountCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Delegate.Remove drops the last occurrence of the handler's invocation list and
            // returns the chain unchanged when the handler is absent. Removing the only handler
            // leaves the field null.
            remove {
                // Fresh snapshot; the same retry rule as in add applies.
                SaveAccountCompletedEventHandler a = this.gn;
                SaveAccountCompletedEventHandler i;
                do {
                    i = a;
                    // The (object) casts in the loop test compare references, not delegate
                    // contents, which is what detecting a concurrent swap requires: two distinct
                    // chains with equal contents must still count as a change.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gn, ((SaveAccountCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handlers are kept in field go, updated with the same snapshot, combine and
        /// compare-exchange loop as SaveAccountCompleted.
        /// </summary>
        public event SaveAttachmentCompletedEventHandler SaveAttachmentCompleted {
            add {
                SaveAttachmentCompletedEventHandler a = this.go;
                SaveAttachmentCompletedEventHandler i;
                do {
                    i = a;
                    // Adding a null handler leaves the chain as it is, because Combine returns i
                    // when value is null.
                    a = System.Threading.Interlocked.CompareExchange(ref this.go, ((SaveAttachmentCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Removing a handler that was never added is not an error; the loop publishes the
            // unchanged chain once and exits.
            remove {
                SaveAttachmentCompletedEventHandler a = this.go;
                SaveAttachmentCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.go, ((SaveAttachmentCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handler chain in field gp; add and remove retry until no other thread has replaced the
        /// field between the read and the swap.
        /// </summary>
        public event SaveAttachmentDocumentCompletedEventHandler SaveAttachmentDocumentCompleted {
            add {
                SaveAttachmentDocumentCompletedEventHandler a = this.gp;
                SaveAttachmentDocumentCompletedEventHandler i;
                do {
                    i = a;
                    // The cast back to the handler type is needed because Delegate.Combine is
                    // typed as returning System.Delegate.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gp, ((SaveAttachmentDocumentCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Works on the same field as add, so an add and a remove racing on gp are both
            // reflected once both loops finish.
            remove {
                SaveAttachmentDocumentCompletedEventHandler a = this.gp;
                SaveAttachmentDocumentCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gp, ((SaveAttachmentDocumentCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field gq holds this event's handlers; same lock-free accessor pattern.
        /// </summary>
        public event SaveConnectionCompletedEventHandler SaveConnectionCompleted {
            add {
                SaveConnectionCompletedEventHandler a = this.gq;
                SaveConnectionCompletedEventHandler i;
                do {
                    i = a;
                    // When gq is null (no subscribers yet), Combine returns value itself, so the
                    // first subscriber becomes the whole chain.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gq, ((SaveConnectionCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // If the same handler was added twice, one removal leaves one copy in gq, since Remove
            // takes out only the last occurrence.
            remove {
                SaveConnectionCompletedEventHandler a = this.gq;
                SaveConnectionCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gq, ((SaveConnectionCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field gr backs this event; accessors mirror the others.
        /// </summary>
        public event SaveConnectionOverrideCompletedEventHandler SaveConnectionOverrideCompleted {
            add {
                SaveConnectionOverrideCompletedEventHandler a = this.gr;
                SaveConnectionOverrideCompletedEventHandler i;
                do {
                    i = a;
                    // The loop exits on the first attempt unless another thread wrote gr after the
                    // snapshot was read.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gr, ((SaveConnectionOverrideCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Uses the identical retry rule on gr.
            remove {
                SaveConnectionOverrideCompletedEventHandler a = this.gr;
                SaveConnectionOverrideCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gr, ((SaveConnectionOverrideCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handlers stored in field gs; the add and remove loops keep every concurrent subscription
        /// change.
        /// </summary>
        public event SaveConnectionsCompletedEventHandler SaveConnectionsCompleted {
            add {
                SaveConnectionsCompletedEventHandler a = this.gs;
                SaveConnectionsCompletedEventHandler i;
                do {
                    i = a;
                    // A retry recombines against the newer chain returned by CompareExchange,
                    // never against the stale one.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gs, ((SaveConnectionsCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Remove is matched by delegate equality, so the same method on the same target
            // removes a handler even through a different delegate instance.
            remove {
                SaveConnectionsCompletedEventHandler a = this.gs;
                SaveConnectionsCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gs, ((SaveConnectionsCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field gt backs this event with the same compare-and-swap accessors.
        /// </summary>
        public event SaveDataSourceSettingsCompletedEventHandler SaveDataSourceSettingsCompleted {
            add {
                SaveDataSourceSettingsCompletedEventHandler a = this.gt;
                SaveDataSourceSettingsCompletedEventHandler i;
                do {
                    i = a;
                    // Publishes the combined chain only if gt still holds the snapshot i.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gt, ((SaveDataSourceSettingsCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Each retry re-reads gt through the value returned by CompareExchange rather than a
            // separate read.
            remove {
                SaveDataSourceSettingsCompletedEventHandler a = this.gt;
                SaveDataSourceSettingsCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gt, ((SaveDataSourceSettingsCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handler chain kept in field gu, updated lock-free like the other events.
        /// </summary>
        public event SaveGroupInfoCompletedEventHandler SaveGroupInfoCompleted {
            add {
                SaveGroupInfoCompletedEventHandler a = this.gu;
                SaveGroupInfoCompletedEventHandler i;
                do {
                    i = a;
                    // Same add step: combine onto the snapshot, swap in only if unchanged.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gu, ((SaveGroupInfoCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same remove step applied to gu.
            remove {
                SaveGroupInfoCompletedEventHandler a = this.gu;
                SaveGroupInfoCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gu, ((SaveGroupInfoCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field gv backs this event; accessors follow the shared pattern.
        /// </summary>
        public event SavePersonalConnectionsCompletedEventHandler SavePersonalConnectionsCompleted {
            add {
                SavePersonalConnectionsCompletedEventHandler a = this.gv;
                SavePersonalConnectionsCompletedEventHandler i;
                do {
                    i = a;
                    // Because delegate chains are immutable, a thread that is raising the event
                    // from an older chain is unaffected by this swap.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gv, ((SavePersonalConnectionsCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same rule for removal: the old chain stays intact for anyone already holding it.
            remove {
                SavePersonalConnectionsCompletedEventHandler a = this.gv;
                SavePersonalConnectionsCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gv, ((SavePersonalConnectionsCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handlers for this event live in field gw.
        /// </summary>
        public event SaveRoleCompletedEventHandler SaveRoleCompleted {
            add {
                SaveRoleCompletedEventHandler a = this.gw;
                SaveRoleCompletedEventHandler i;
                do {
                    i = a;
                    // Compare-and-swap add on gw.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gw, ((SaveRoleCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Compare-and-swap remove on gw; an absent handler leaves gw as it was.
            remove {
                SaveRoleCompletedEventHandler a = this.gw;
                SaveRoleCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gw, ((SaveRoleCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field gx backs this event with the same accessor pattern.
        /// </summary>
        public event SaveRepositoryCompletedEventHandler SaveRepositoryCompleted {
            add {
                SaveRepositoryCompletedEventHandler a = this.gx;
                SaveRepositoryCompletedEventHandler i;
                do {
                    i = a;
                    // Retries only under contention; without another writer the loop runs once.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gx, ((SaveRepositoryCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same retry rule for removal from gx.
            remove {
                SaveRepositoryCompletedEventHandler a = this.gx;
                SaveRepositoryCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gx, ((SaveRepositoryCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handler chain in field gy.
        /// </summary>
        public event SaveRoleInfoCompletedEventHandler SaveRoleInfoCompleted {
            add {
                SaveRoleInfoCompletedEventHandler a = this.gy;
                SaveRoleInfoCompletedEventHandler i;
                do {
                    i = a;
                    // Combines onto the snapshot and publishes it only if gy is unchanged.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gy, ((SaveRoleInfoCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Removes from gy under the same rule.
            remove {
                SaveRoleInfoCompletedEventHandler a = this.gy;
                SaveRoleInfoCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gy, ((SaveRoleInfoCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field gz holds this event's handlers.
        /// </summary>
        public event SaveSubscriptionsCompletedEventHandler SaveSubscriptionsCompleted {
            add {
                SaveSubscriptionsCompletedEventHandler a = this.gz;
                SaveSubscriptionsCompletedEventHandler i;
                do {
                    i = a;
                    // Same lock-free add as the other events.
                    a = System.Threading.Interlocked.CompareExchange(ref this.gz, ((SaveSubscriptionsCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same lock-free remove.
            remove {
                SaveSubscriptionsCompletedEventHandler a = this.gz;
                SaveSubscriptionsCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.gz, ((SaveSubscriptionsCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handlers for this event are kept in field ha.
        /// </summary>
        public event SaveTodoCompletedEventHandler SaveTodoCompleted {
            add {
                SaveTodoCompletedEventHandler a = this.ha;
                SaveTodoCompletedEventHandler i;
                do {
                    i = a;
                    // Compare-and-swap add on ha.
                    a = System.Threading.Interlocked.CompareExchange(ref this.ha, ((SaveTodoCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Compare-and-swap remove on ha.
            remove {
                SaveTodoCompletedEventHandler a = this.ha;
                SaveTodoCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.ha, ((SaveTodoCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field hb backs this event.
        /// </summary>
        public event SaveTodoUsersCompletedEventHandler SaveTodoUsersCompleted {
            add {
                SaveTodoUsersCompletedEventHandler a = this.hb;
                SaveTodoUsersCompletedEventHandler i;
                do {
                    i = a;
                    // Same combine-and-swap loop on hb.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hb, ((SaveTodoUsersCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same remove loop on hb.
            remove {
                SaveTodoUsersCompletedEventHandler a = this.hb;
                SaveTodoUsersCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hb, ((SaveTodoUsersCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handler chain stored in field hc.
        /// </summary>
        public event SaveTwoFactorInfoCompletedEventHandler SaveTwoFactorInfoCompleted {
            add {
                SaveTwoFactorInfoCompletedEventHandler a = this.hc;
                SaveTwoFactorInfoCompletedEventHandler i;
                do {
                    i = a;
                    // Adds to hc, retrying if another thread swapped it first.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hc, ((SaveTwoFactorInfoCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Removes from hc under the same retry rule.
            remove {
                SaveTwoFactorInfoCompletedEventHandler a = this.hc;
                SaveTwoFactorInfoCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hc, ((SaveTwoFactorInfoCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field hd backs this event.
        /// </summary>
        public event SaveUserCompletedEventHandler SaveUserCompleted {
            add {
                SaveUserCompletedEventHandler a = this.hd;
                SaveUserCompletedEventHandler i;
                do {
                    i = a;
                    // Lock-free add on hd.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hd, ((SaveUserCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Lock-free remove on hd.
            remove {
                SaveUserCompletedEventHandler a = this.hd;
                SaveUserCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hd, ((SaveUserCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handlers for this event live in field he.
        /// </summary>
        public event SaveUserInfoCompletedEventHandler SaveUserInfoCompleted {
            add {
                SaveUserInfoCompletedEventHandler a = this.he;
                SaveUserInfoCompletedEventHandler i;
                do {
                    i = a;
                    // Same add loop on he.
                    a = System.Threading.Interlocked.CompareExchange(ref this.he, ((SaveUserInfoCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same remove loop on he.
            remove {
                SaveUserInfoCompletedEventHandler a = this.he;
                SaveUserInfoCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.he, ((SaveUserInfoCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field hf backs this event.
        /// </summary>
        public event SaveUserSettingsCompletedEventHandler SaveUserSettingsCompleted {
            add {
                SaveUserSettingsCompletedEventHandler a = this.hf;
                SaveUserSettingsCompletedEventHandler i;
                do {
                    i = a;
                    // Lock-free add on hf.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hf, ((SaveUserSettingsCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Lock-free remove on hf.
            remove {
                SaveUserSettingsCompletedEventHandler a = this.hf;
                SaveUserSettingsCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hf, ((SaveUserSettingsCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handler chain kept in field hg.
        /// </summary>
        public event SendTwoFactorEmailCompletedEventHandler SendTwoFactorEmailCompleted {
            add {
                SendTwoFactorEmailCompletedEventHandler a = this.hg;
                SendTwoFactorEmailCompletedEventHandler i;
                do {
                    i = a;
                    // Same add loop on hg.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hg, ((SendTwoFactorEmailCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same remove loop on hg.
            remove {
                SendTwoFactorEmailCompletedEventHandler a = this.hg;
                SendTwoFactorEmailCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hg, ((SendTwoFactorEmailCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field hh backs this event.
        /// </summary>
        public event SendTwoFactorSMSCompletedEventHandler SendTwoFactorSMSCompleted {
            add {
                SendTwoFactorSMSCompletedEventHandler a = this.hh;
                SendTwoFactorSMSCompletedEventHandler i;
                do {
                    i = a;
                    // Lock-free add on hh.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hh, ((SendTwoFactorSMSCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Lock-free remove on hh.
            remove {
                SendTwoFactorSMSCompletedEventHandler a = this.hh;
                SendTwoFactorSMSCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hh, ((SendTwoFactorSMSCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handlers stored in field hi.
        /// </summary>
        public event SetResetTwoFactorCompletedEventHandler SetResetTwoFactorCompleted {
            add {
                SetResetTwoFactorCompletedEventHandler a = this.hi;
                SetResetTwoFactorCompletedEventHandler i;
                do {
                    i = a;
                    // Same add loop on hi.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hi, ((SetResetTwoFactorCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same remove loop on hi.
            remove {
                SetResetTwoFactorCompletedEventHandler a = this.hi;
                SetResetTwoFactorCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hi, ((SetResetTwoFactorCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field hj backs this event.
        /// </summary>
        public event SupportedServerUserTypesCompletedEventHandler SupportedServerUserTypesCompleted {
            add {
                SupportedServerUserTypesCompletedEventHandler a = this.hj;
                SupportedServerUserTypesCompletedEventHandler i;
                do {
                    i = a;
                    // Lock-free add on hj.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hj, ((SupportedServerUserTypesCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Lock-free remove on hj.
            remove {
                SupportedServerUserTypesCompletedEventHandler a = this.hj;
                SupportedServerUserTypesCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hj, ((SupportedServerUserTypesCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handler chain in field hk.
        /// </summary>
        public event UnlockUsersCompletedEventHandler UnlockUsersCompleted {
            add {
                UnlockUsersCompletedEventHandler a = this.hk;
                UnlockUsersCompletedEventHandler i;
                do {
                    i = a;
                    // Same add loop on hk.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hk, ((UnlockUsersCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same remove loop on hk.
            remove {
                UnlockUsersCompletedEventHandler a = this.hk;
                UnlockUsersCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hk, ((UnlockUsersCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field hl backs this event.
        /// </summary>
        public event UpdateLogEntryCompletedEventHandler UpdateLogEntryCompleted {
            add {
                UpdateLogEntryCompletedEventHandler a = this.hl;
                UpdateLogEntryCompletedEventHandler i;
                do {
                    i = a;
                    // Lock-free add on hl.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hl, ((UpdateLogEntryCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Lock-free remove on hl.
            remove {
                UpdateLogEntryCompletedEventHandler a = this.hl;
                UpdateLogEntryCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hl, ((UpdateLogEntryCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Handlers for this event are kept in field hm.
        /// </summary>
        public event UpdateLogEntryEndCompletedEventHandler UpdateLogEntryEndCompleted {
            add {
                UpdateLogEntryEndCompletedEventHandler a = this.hm;
                UpdateLogEntryEndCompletedEventHandler i;
                do {
                    i = a;
                    // Same add loop on hm.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hm, ((UpdateLogEntryEndCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Same remove loop on hm.
            remove {
                UpdateLogEntryEndCompletedEventHandler a = this.hm;
                UpdateLogEntryEndCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hm, ((UpdateLogEntryEndCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// Field hn backs this event; it is the last of the accessor pairs that share the pattern.
        /// </summary>
        public event UpdateUserNameCompletedEventHandler UpdateUserNameCompleted {
            add {
                UpdateUserNameCompletedEventHandler a = this.hn;
                UpdateUserNameCompletedEventHandler i;
                do {
                    i = a;
                    // Lock-free add on hn.
                    a = System.Threading.Interlocked.CompareExchange(ref this.hn, ((UpdateUserNameCompletedEventHandler)(System.Delegate.Combine(i, value))), a);
                }
                while ((object)a != (object)i);
            }
            // Lock-free remove on hn.
            remove {
                UpdateUserNameCompletedEventHandler a = this.hn;
                UpdateUserNameCompletedEventHandler i;
                do {
                    i = a;
                    a = System.Threading.Interlocked.CompareExchange(ref this.hn, ((UpdateUserNameCompletedEventHandler)(System.Delegate.Remove(i, value))), a);
                }
                while ((object)a != (object)i);
            }
        }
        
        /// <summary>
        /// SoapHeaderAttribute makes the framework send the value of the member named
        /// SessionHeaderValue as a SOAP header with this call. The next attribute selects
        /// document/literal encoding with wrapped parameters, so logEntry is serialized inside a
        /// single request element in the stated namespace.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://daldevel.net/rdms/AddLogEntry", RequestNamespace="http://daldevel.net/rdms", ResponseNamespace="http://daldevel.net/rdms", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SaveResult AddLogEntry(RDMOLogEntry logEntry) {
            // Receives the object array that Invoke deserializes from the response.
            object[] a;
            // Invoke blocks until the response arrives and throws a SoapException when the server
            // returns a SOAP fault. Its first argument names the web method and must match the one
            // used by AddLogEntryAsync, which builds it from the same call and argument. The
            // single-element array carries logEntry in declared parameter order.
            a = base.Invoke( A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c( 571776), new object[ 1] {logEntry});
            // Slot 0 holds the method's return value; the cast fails at run time if the response
            // did not deserialize to SaveResult.
            return ((SaveResult)(a[0]));
        }
        
        /// <summary>
        /// Convenience overload with no caller state, so the completion callback receives null as
        /// its user state.
        /// </summary>
        public void AddLogEntryAsync(RDMOLogEntry logEntry) {
			AddLogEntryAsync(logEntry, null);
        }
        
        /// <summary>
        /// Starts the call without blocking and returns before the response arrives; the result is
        /// delivered later through the callback.
        /// </summary>
        public void AddLogEntryAsync(RDMOLogEntry logEntry, object userState) {
            // The callback delegate is created only on the first asynchronous call and reused
            // afterwards, so repeated calls do not allocate a new one.
            if ((this.AddLogEntryOperationCompleted == null)) {
                // Wraps OnAddLogEntryOperationCompleted, which InvokeAsync posts back when the
                // call finishes, together with the userState passed in.
                this.AddLogEntryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddLogEntryOperationCompleted);
            }
            // userState is handed back with the completion so a caller with several calls in
            // flight can tell them apart. The operation name and parameter array match those of
            // the synchronous AddLogEntry.
            base.InvokeAsync( A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c( 571776), new object[ 1] {logEntry}, this.AddLogEntryOperationCompleted, userState);
        }
    }
}
