/*
 * Declares the completion events of the partial SOAP client class SSWebService, which derives from
 * SoapHttpClientProtocol, with explicit add and remove accessors instead of field-like events.
 * Each of the 21 events keeps its subscribers in its own private delegate field, and no two events
 * share a field, so subscribing to one never touches another. Every accessor updates its field
 * with the same lock-free loop: read the current list, build a new combined or reduced delegate,
 * and publish it with Interlocked.CompareExchange, retrying when another thread changed the field
 * in between. The accessors only maintain these lists, and callers may subscribe and unsubscribe
 * in any order and from any thread.
 */
namespace Daldevel.RemoteDesktopManager.SSWebService101 {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;


    public partial class SSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Subscribers are stored in cde8122ff5099fc48a576d51e7bcd9e4c, which is null while nobody
        /// is subscribed. Delegates are immutable, so each add or remove builds a new delegate and
        /// swaps it into the field instead of changing a list in place. Readers therefore always
        /// see either the old list or the new one, never a partly updated one.
        /// </summary>
        public event SetCheckOutEnabledCompletedEventHandler SetCheckOutEnabledCompleted {
            // Adds value to the end of the invocation list. Adding the same handler twice puts it
            // in the list twice, so it would run twice per raise.
            add {
                // The snapshot is taken once before the loop. After that, each retry reuses the
                // value CompareExchange returned, so the field is not read again separately.
                SetCheckOutEnabledCompletedEventHandler c = this.cde8122ff5099fc48a576d51e7bcd9e4c;
                SetCheckOutEnabledCompletedEventHandler e;
                // The loop runs until one CompareExchange finds the field still equal to the
                // snapshot the new delegate was built from. It never blocks, and a pass repeats
                // only if another thread won the race.
                do {
                    e = c;
                    // Delegate.Combine returns value itself when e is null, and returns e when
                    // value is null, so a null subscription leaves the list as it was. The as cast
                    // is needed because Combine is typed as Delegate. With two handlers of this
                    // type the result is also of this type.
                    SetCheckOutEnabledCompletedEventHandler i = global::System.Delegate.Combine(e, value) as SetCheckOutEnabledCompletedEventHandler;
                    // Writes i only if the field still holds e, and returns what the field held.
                    // Example: the field holds [A,B] and this thread builds [A,B,C]. If another
                    // thread has meanwhile stored [A], the call returns [A] and stores nothing.
                    // The next pass sets e to [A] and builds [A,C], so neither thread's change is
                    // lost.
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cde8122ff5099fc48a576d51e7bcd9e4c, i, e);
                } while ((object)c != (object)e);
            }
            // Mirrors add, using Delegate.Remove. The object casts in the loop condition force a
            // reference comparison: delegate == compares invocation lists by value, so a different
            // but equal list could otherwise end the loop without the new delegate having been
            // stored.
            remove {
                SetCheckOutEnabledCompletedEventHandler c = this.cde8122ff5099fc48a576d51e7bcd9e4c;
                SetCheckOutEnabledCompletedEventHandler e;
                do {
                    e = c;
                    // Delegate.Remove takes out the last occurrence of value. If value is not
                    // subscribed, it returns e unchanged, and the exchange then stores the same
                    // instance again. Removing the only handler returns null, so the field goes
                    // back to its empty state.
                    SetCheckOutEnabledCompletedEventHandler i = global::System.Delegate.Remove(e, value) as SetCheckOutEnabledCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cde8122ff5099fc48a576d51e7bcd9e4c, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Uses the same accessor pattern as SetCheckOutEnabledCompleted, backed by
        /// c382211f715a2133ef6a8564f1aeff8a3. Its list changes independently of every other event
        /// here.
        /// </summary>
        public event ImportXMLCompletedEventHandler ImportXMLCompleted {
            add {
                ImportXMLCompletedEventHandler c = this.c382211f715a2133ef6a8564f1aeff8a3;
                ImportXMLCompletedEventHandler e;
                do {
                    e = c;
                    ImportXMLCompletedEventHandler i = global::System.Delegate.Combine(e, value) as ImportXMLCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c382211f715a2133ef6a8564f1aeff8a3, i, e);
                } while ((object)c != (object)e);
            }
            // Removing a handler that was added twice removes only one copy. For example, [H,H]
            // becomes [H], and H still runs once.
            remove {
                ImportXMLCompletedEventHandler c = this.c382211f715a2133ef6a8564f1aeff8a3;
                ImportXMLCompletedEventHandler e;
                do {
                    e = c;
                    ImportXMLCompletedEventHandler i = global::System.Delegate.Remove(e, value) as ImportXMLCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c382211f715a2133ef6a8564f1aeff8a3, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c73f0cbd9a88a5edb7a9dbc711a0170e6. Each add allocates a new delegate holding
        /// the whole list, so a subscription costs time in proportion to how many handlers are
        /// already attached.
        /// </summary>
        public event GetSecretAuditCompletedEventHandler GetSecretAuditCompleted {
            add {
                GetSecretAuditCompletedEventHandler c = this.c73f0cbd9a88a5edb7a9dbc711a0170e6;
                GetSecretAuditCompletedEventHandler e;
                do {
                    e = c;
                    GetSecretAuditCompletedEventHandler i = global::System.Delegate.Combine(e, value) as GetSecretAuditCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c73f0cbd9a88a5edb7a9dbc711a0170e6, i, e);
                } while ((object)c != (object)e);
            }
            // A null value passes through Delegate.Remove unchanged, so unsubscribing null is
            // harmless and leaves the list as it was.
            remove {
                GetSecretAuditCompletedEventHandler c = this.c73f0cbd9a88a5edb7a9dbc711a0170e6;
                GetSecretAuditCompletedEventHandler e;
                do {
                    e = c;
                    GetSecretAuditCompletedEventHandler i = global::System.Delegate.Remove(e, value) as GetSecretAuditCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c73f0cbd9a88a5edb7a9dbc711a0170e6, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c769348f42fa73b313ab5144af8aa1cdd. The typed local i keeps the exchange
        /// generic over this handler type, so a mismatched delegate type could not be stored in the
        /// field.
        /// </summary>
        public event AddDependencyCompletedEventHandler AddDependencyCompleted {
            add {
                AddDependencyCompletedEventHandler c = this.c769348f42fa73b313ab5144af8aa1cdd;
                AddDependencyCompletedEventHandler e;
                do {
                    e = c;
                    AddDependencyCompletedEventHandler i = global::System.Delegate.Combine(e, value) as AddDependencyCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c769348f42fa73b313ab5144af8aa1cdd, i, e);
                } while ((object)c != (object)e);
            }
            // The remove loop has the same retry rule as add: it finishes only after its own
            // reduced list has replaced exactly the snapshot it was computed from.
            remove {
                AddDependencyCompletedEventHandler c = this.c769348f42fa73b313ab5144af8aa1cdd;
                AddDependencyCompletedEventHandler e;
                do {
                    e = c;
                    AddDependencyCompletedEventHandler i = global::System.Delegate.Remove(e, value) as AddDependencyCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c769348f42fa73b313ab5144af8aa1cdd, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c3f8a5ba3078ed356a46ee3eea94d8a51 and kept with the same compare-and-swap
        /// loop, so concurrent subscribers from several threads all end up in the list.
        /// </summary>
        public event RemoveDependencyCompletedEventHandler RemoveDependencyCompleted {
            add {
                RemoveDependencyCompletedEventHandler c = this.c3f8a5ba3078ed356a46ee3eea94d8a51;
                RemoveDependencyCompletedEventHandler e;
                do {
                    e = c;
                    RemoveDependencyCompletedEventHandler i = global::System.Delegate.Combine(e, value) as RemoveDependencyCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c3f8a5ba3078ed356a46ee3eea94d8a51, i, e);
                } while ((object)c != (object)e);
            }
            // A handler is identified by its target object and method. A new delegate for the same
            // instance method therefore removes an earlier subscription, even though it is a
            // different delegate object.
            remove {
                RemoveDependencyCompletedEventHandler c = this.c3f8a5ba3078ed356a46ee3eea94d8a51;
                RemoveDependencyCompletedEventHandler e;
                do {
                    e = c;
                    RemoveDependencyCompletedEventHandler i = global::System.Delegate.Remove(e, value) as RemoveDependencyCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c3f8a5ba3078ed356a46ee3eea94d8a51, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c11850986f170456a4a81a75a7d37a4f4. Handlers keep the order in which their adds
        /// succeeded, and that is the order in which they are invoked.
        /// </summary>
        public event GetDependenciesCompletedEventHandler GetDependenciesCompleted {
            add {
                GetDependenciesCompletedEventHandler c = this.c11850986f170456a4a81a75a7d37a4f4;
                GetDependenciesCompletedEventHandler e;
                do {
                    e = c;
                    GetDependenciesCompletedEventHandler i = global::System.Delegate.Combine(e, value) as GetDependenciesCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c11850986f170456a4a81a75a7d37a4f4, i, e);
                } while ((object)c != (object)e);
            }
            // The loop does no locking, so a handler may unsubscribe from this event while a raise
            // is in progress. A raise that already holds the old delegate still calls the removed
            // handler once.
            remove {
                GetDependenciesCompletedEventHandler c = this.c11850986f170456a4a81a75a7d37a4f4;
                GetDependenciesCompletedEventHandler e;
                do {
                    e = c;
                    GetDependenciesCompletedEventHandler i = global::System.Delegate.Remove(e, value) as GetDependenciesCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c11850986f170456a4a81a75a7d37a4f4, i, e);
                } while ((object)c != (object)e);
            }
        }

        /// <summary>
        /// Backed by c5516daf7742bf9192778877d8c8f6609, with the same add and remove behavior as
        /// the events above.
        /// </summary>
        public event CreateDependencyGroupForSecretCompletedEventHandler CreateDependencyGroupForSecretCompleted {
            add {
                CreateDependencyGroupForSecretCompletedEventHandler c = this.c5516daf7742bf9192778877d8c8f6609;
                CreateDependencyGroupForSecretCompletedEventHandler e;
                do {
                    e = c;
                    CreateDependencyGroupForSecretCompletedEventHandler i = global::System.Delegate.Combine(e, value) as CreateDependencyGroupForSecretCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c5516daf7742bf9192778877d8c8f6609, i, e);
                } while ((object)c != (object)e);
            }
            // Removing a multi-handler delegate [X,Y] from [W,X,Y] removes the matching contiguous
            // run and leaves [W]. If the list were [X,W,Y], nothing would match and the list would
            // stay unchanged.
            remove {
                CreateDependencyGroupForSecretCompletedEventHandler c = this.c5516daf7742bf9192778877d8c8f6609;
                CreateDependencyGroupForSecretCompletedEventHandler e;
                do {
                    e = c;
                    CreateDependencyGroupForSecretCompletedEventHandler i = global::System.Delegate.Remove(e, value) as CreateDependencyGroupForSecretCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c5516daf7742bf9192778877d8c8f6609, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c638aaffe8e280329e465d994a0c034aa. Subscribing a delegate that already holds
        /// several handlers appends all of them in their order, for example [A] plus [B,C] gives
        /// [A,B,C].
        /// </summary>
        public event GetDependencyGroupsForSecretCompletedEventHandler GetDependencyGroupsForSecretCompleted {
            add {
                GetDependencyGroupsForSecretCompletedEventHandler c = this.c638aaffe8e280329e465d994a0c034aa;
                GetDependencyGroupsForSecretCompletedEventHandler e;
                do {
                    e = c;
                    GetDependencyGroupsForSecretCompletedEventHandler i = global::System.Delegate.Combine(e, value) as GetDependencyGroupsForSecretCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c638aaffe8e280329e465d994a0c034aa, i, e);
                } while ((object)c != (object)e);
            }
            // Once the last handler is removed the field holds null, which is the same state as
            // before any subscription.
            remove {
                GetDependencyGroupsForSecretCompletedEventHandler c = this.c638aaffe8e280329e465d994a0c034aa;
                GetDependencyGroupsForSecretCompletedEventHandler e;
                do {
                    e = c;
                    GetDependencyGroupsForSecretCompletedEventHandler i = global::System.Delegate.Remove(e, value) as GetDependencyGroupsForSecretCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c638aaffe8e280329e465d994a0c034aa, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c046f5c99350d73eaa621eb45215a706f and maintained with the same lock-free loop
        /// as the other events.
        /// </summary>
        public event UpdateDependencyGroupForSecretCompletedEventHandler UpdateDependencyGroupForSecretCompleted {
            add {
                UpdateDependencyGroupForSecretCompletedEventHandler c = this.c046f5c99350d73eaa621eb45215a706f;
                UpdateDependencyGroupForSecretCompletedEventHandler e;
                do {
                    e = c;
                    UpdateDependencyGroupForSecretCompletedEventHandler i = global::System.Delegate.Combine(e, value) as UpdateDependencyGroupForSecretCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c046f5c99350d73eaa621eb45215a706f, i, e);
                } while ((object)c != (object)e);
            }
            // Each pass builds its reduced list from the snapshot e, not from the live field, so a
            // list built before another thread's change is never stored.
            remove {
                UpdateDependencyGroupForSecretCompletedEventHandler c = this.c046f5c99350d73eaa621eb45215a706f;
                UpdateDependencyGroupForSecretCompletedEventHandler e;
                do {
                    e = c;
                    UpdateDependencyGroupForSecretCompletedEventHandler i = global::System.Delegate.Remove(e, value) as UpdateDependencyGroupForSecretCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c046f5c99350d73eaa621eb45215a706f, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by ce7139e91f0e80144dea1f32115e964d4. If the loop is retried, the delegate built
        /// in the discarded pass is simply dropped.
        /// </summary>
        public event RemoveDependencyGroupForSecretCompletedEventHandler RemoveDependencyGroupForSecretCompleted {
            add {
                RemoveDependencyGroupForSecretCompletedEventHandler c = this.ce7139e91f0e80144dea1f32115e964d4;
                RemoveDependencyGroupForSecretCompletedEventHandler e;
                do {
                    e = c;
                    RemoveDependencyGroupForSecretCompletedEventHandler i = global::System.Delegate.Combine(e, value) as RemoveDependencyGroupForSecretCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.ce7139e91f0e80144dea1f32115e964d4, i, e);
                } while ((object)c != (object)e);
            }
            // Removal behaves exactly as for the other events: the last matching occurrence goes,
            // and a missing handler is ignored.
            remove {
                RemoveDependencyGroupForSecretCompletedEventHandler c = this.ce7139e91f0e80144dea1f32115e964d4;
                RemoveDependencyGroupForSecretCompletedEventHandler e;
                do {
                    e = c;
                    RemoveDependencyGroupForSecretCompletedEventHandler i = global::System.Delegate.Remove(e, value) as RemoveDependencyGroupForSecretCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.ce7139e91f0e80144dea1f32115e964d4, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by cf995d72f9675bbd1bfe72d55b83042ba and follows the same add and remove rules as
        /// SetCheckOutEnabledCompleted.
        /// </summary>
        public event GetDistributedEnginesCompletedEventHandler GetDistributedEnginesCompleted {
            add {
                GetDistributedEnginesCompletedEventHandler c = this.cf995d72f9675bbd1bfe72d55b83042ba;
                GetDistributedEnginesCompletedEventHandler e;
                do {
                    e = c;
                    GetDistributedEnginesCompletedEventHandler i = global::System.Delegate.Combine(e, value) as GetDistributedEnginesCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cf995d72f9675bbd1bfe72d55b83042ba, i, e);
                } while ((object)c != (object)e);
            }
            // Three threads removing different handlers at the same time each retry until their
            // own change lands, so all three removals take effect.
            remove {
                GetDistributedEnginesCompletedEventHandler c = this.cf995d72f9675bbd1bfe72d55b83042ba;
                GetDistributedEnginesCompletedEventHandler e;
                do {
                    e = c;
                    GetDistributedEnginesCompletedEventHandler i = global::System.Delegate.Remove(e, value) as GetDistributedEnginesCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cf995d72f9675bbd1bfe72d55b83042ba, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c8364992a91e354809a7b3e4fc730fca0, with the same compare-and-swap subscription
        /// as the other events.
        /// </summary>
        public event GetTicketSystemsCompletedEventHandler GetTicketSystemsCompleted {
            add {
                GetTicketSystemsCompletedEventHandler c = this.c8364992a91e354809a7b3e4fc730fca0;
                GetTicketSystemsCompletedEventHandler e;
                do {
                    e = c;
                    GetTicketSystemsCompletedEventHandler i = global::System.Delegate.Combine(e, value) as GetTicketSystemsCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c8364992a91e354809a7b3e4fc730fca0, i, e);
                } while ((object)c != (object)e);
            }
            // Reduces the list through Delegate.Remove and republishes it only if the field is
            // still unchanged since the snapshot.
            remove {
                GetTicketSystemsCompletedEventHandler c = this.c8364992a91e354809a7b3e4fc730fca0;
                GetTicketSystemsCompletedEventHandler e;
                do {
                    e = c;
                    GetTicketSystemsCompletedEventHandler i = global::System.Delegate.Remove(e, value) as GetTicketSystemsCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c8364992a91e354809a7b3e4fc730fca0, i, e);
                } while ((object)c != (object)e);
            }
        }

        /// <summary>
        /// Backed by c095c01f066014180d5deb76d5d135b42. A subscription made by one thread is
        /// visible to other threads as soon as its exchange succeeds.
        /// </summary>
        public event AssignSiteCompletedEventHandler AssignSiteCompleted {
            add {
                AssignSiteCompletedEventHandler c = this.c095c01f066014180d5deb76d5d135b42;
                AssignSiteCompletedEventHandler e;
                do {
                    e = c;
                    AssignSiteCompletedEventHandler i = global::System.Delegate.Combine(e, value) as AssignSiteCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c095c01f066014180d5deb76d5d135b42, i, e);
                } while ((object)c != (object)e);
            }
            // Removal follows the same lock-free loop. Unsubscribing a handler that was never
            // added does nothing.
            remove {
                AssignSiteCompletedEventHandler c = this.c095c01f066014180d5deb76d5d135b42;
                AssignSiteCompletedEventHandler e;
                do {
                    e = c;
                    AssignSiteCompletedEventHandler i = global::System.Delegate.Remove(e, value) as AssignSiteCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c095c01f066014180d5deb76d5d135b42, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c08e498be7ab36a254def9a2f8575dbe7, with the same subscription loop as the
        /// other events.
        /// </summary>
        public event CheckInCompletedEventHandler CheckInCompleted {
            add {
                CheckInCompletedEventHandler c = this.c08e498be7ab36a254def9a2f8575dbe7;
                CheckInCompletedEventHandler e;
                do {
                    e = c;
                    CheckInCompletedEventHandler i = global::System.Delegate.Combine(e, value) as CheckInCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c08e498be7ab36a254def9a2f8575dbe7, i, e);
                } while ((object)c != (object)e);
            }
            // When several copies are present, the last copy added is the one removed, so the
            // earlier copies stay in place.
            remove {
                CheckInCompletedEventHandler c = this.c08e498be7ab36a254def9a2f8575dbe7;
                CheckInCompletedEventHandler e;
                do {
                    e = c;
                    CheckInCompletedEventHandler i = global::System.Delegate.Remove(e, value) as CheckInCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c08e498be7ab36a254def9a2f8575dbe7, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c524d6d673d4cfa90d0b2ae5c59d6d1c7. Combine with an empty field returns the
        /// handler itself, so a single subscriber is stored without a wrapper list.
        /// </summary>
        public event AddSecretCustomAuditCompletedEventHandler AddSecretCustomAuditCompleted {
            add {
                AddSecretCustomAuditCompletedEventHandler c = this.c524d6d673d4cfa90d0b2ae5c59d6d1c7;
                AddSecretCustomAuditCompletedEventHandler e;
                do {
                    e = c;
                    AddSecretCustomAuditCompletedEventHandler i = global::System.Delegate.Combine(e, value) as AddSecretCustomAuditCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c524d6d673d4cfa90d0b2ae5c59d6d1c7, i, e);
                } while ((object)c != (object)e);
            }
            // Uses the same lock-free removal, returning the field to null when its only handler
            // leaves.
            remove {
                AddSecretCustomAuditCompletedEventHandler c = this.c524d6d673d4cfa90d0b2ae5c59d6d1c7;
                AddSecretCustomAuditCompletedEventHandler e;
                do {
                    e = c;
                    AddSecretCustomAuditCompletedEventHandler i = global::System.Delegate.Remove(e, value) as AddSecretCustomAuditCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c524d6d673d4cfa90d0b2ae5c59d6d1c7, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by ca305aeb9da431c5b7a56513379984fae and kept with the same retrying exchange as
        /// the other events.
        /// </summary>
        public event UpdateSecretPermissionCompletedEventHandler UpdateSecretPermissionCompleted {
            add {
                UpdateSecretPermissionCompletedEventHandler c = this.ca305aeb9da431c5b7a56513379984fae;
                UpdateSecretPermissionCompletedEventHandler e;
                do {
                    e = c;
                    UpdateSecretPermissionCompletedEventHandler i = global::System.Delegate.Combine(e, value) as UpdateSecretPermissionCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.ca305aeb9da431c5b7a56513379984fae, i, e);
                } while ((object)c != (object)e);
            }
            // Other threads never see a half-removed list, because the new delegate is complete
            // before it is published.
            remove {
                UpdateSecretPermissionCompletedEventHandler c = this.ca305aeb9da431c5b7a56513379984fae;
                UpdateSecretPermissionCompletedEventHandler e;
                do {
                    e = c;
                    UpdateSecretPermissionCompletedEventHandler i = global::System.Delegate.Remove(e, value) as UpdateSecretPermissionCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.ca305aeb9da431c5b7a56513379984fae, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by cf4a1ce6aacbb4ba42b884122e9c66327, which is separate from the CheckInCompleted
        /// list, so handlers for one of these events never run for the other.
        /// </summary>
        public event CheckInByKeyCompletedEventHandler CheckInByKeyCompleted {
            add {
                CheckInByKeyCompletedEventHandler c = this.cf4a1ce6aacbb4ba42b884122e9c66327;
                CheckInByKeyCompletedEventHandler e;
                do {
                    e = c;
                    CheckInByKeyCompletedEventHandler i = global::System.Delegate.Combine(e, value) as CheckInByKeyCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cf4a1ce6aacbb4ba42b884122e9c66327, i, e);
                } while ((object)c != (object)e);
            }
            // Same removal rules as the other events: the last occurrence is removed, and a
            // missing or null handler leaves the list unchanged.
            remove {
                CheckInByKeyCompletedEventHandler c = this.cf4a1ce6aacbb4ba42b884122e9c66327;
                CheckInByKeyCompletedEventHandler e;
                do {
                    e = c;
                    CheckInByKeyCompletedEventHandler i = global::System.Delegate.Remove(e, value) as CheckInByKeyCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cf4a1ce6aacbb4ba42b884122e9c66327, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by cb0db60a9a40d878fc85c759b2fa7c481 and uses the same lock-free add loop.
        /// </summary>
        public event WhoAmICompletedEventHandler WhoAmICompleted {
            add {
                WhoAmICompletedEventHandler c = this.cb0db60a9a40d878fc85c759b2fa7c481;
                WhoAmICompletedEventHandler e;
                do {
                    e = c;
                    WhoAmICompletedEventHandler i = global::System.Delegate.Combine(e, value) as WhoAmICompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cb0db60a9a40d878fc85c759b2fa7c481, i, e);
                } while ((object)c != (object)e);
            }
            // The retry condition compares references only, so the loop ends only when the
            // exchange stored this pass's delegate.
            remove {
                WhoAmICompletedEventHandler c = this.cb0db60a9a40d878fc85c759b2fa7c481;
                WhoAmICompletedEventHandler e;
                do {
                    e = c;
                    WhoAmICompletedEventHandler i = global::System.Delegate.Remove(e, value) as WhoAmICompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cb0db60a9a40d878fc85c759b2fa7c481, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by c084055670bbb9d841dbfcbc3df5d718d, with the same append-at-end behavior and
        /// duplicate handling as the other events.
        /// </summary>
        public event GetAllGroupsCompletedEventHandler GetAllGroupsCompleted {
            add {
                GetAllGroupsCompletedEventHandler c = this.c084055670bbb9d841dbfcbc3df5d718d;
                GetAllGroupsCompletedEventHandler e;
                do {
                    e = c;
                    GetAllGroupsCompletedEventHandler i = global::System.Delegate.Combine(e, value) as GetAllGroupsCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c084055670bbb9d841dbfcbc3df5d718d, i, e);
                } while ((object)c != (object)e);
            }
            // Unsubscribes with the same compare-and-swap loop used throughout this class.
            remove {
                GetAllGroupsCompletedEventHandler c = this.c084055670bbb9d841dbfcbc3df5d718d;
                GetAllGroupsCompletedEventHandler e;
                do {
                    e = c;
                    GetAllGroupsCompletedEventHandler i = global::System.Delegate.Remove(e, value) as GetAllGroupsCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.c084055670bbb9d841dbfcbc3df5d718d, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by cef16aebc1ba842ab484a7fa5895e153b. Concurrent adds and removes on this event
        /// never block each other; they only retry.
        /// </summary>
        public event AssignUserToGroupCompletedEventHandler AssignUserToGroupCompleted {
            add {
                AssignUserToGroupCompletedEventHandler c = this.cef16aebc1ba842ab484a7fa5895e153b;
                AssignUserToGroupCompletedEventHandler e;
                do {
                    e = c;
                    AssignUserToGroupCompletedEventHandler i = global::System.Delegate.Combine(e, value) as AssignUserToGroupCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cef16aebc1ba842ab484a7fa5895e153b, i, e);
                } while ((object)c != (object)e);
            }
            // Removal works as for every other event in this part of the class.
            remove {
                AssignUserToGroupCompletedEventHandler c = this.cef16aebc1ba842ab484a7fa5895e153b;
                AssignUserToGroupCompletedEventHandler e;
                do {
                    e = c;
                    AssignUserToGroupCompletedEventHandler i = global::System.Delegate.Remove(e, value) as AssignUserToGroupCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cef16aebc1ba842ab484a7fa5895e153b, i, e);
                } while ((object)c != (object)e);
            }
        }
        
        /// <summary>
        /// Backed by cff41331319cb973dedfc8c05f7a61086, the last of the events here, with the same
        /// accessor pattern.
        /// </summary>
        public event GetSSHLoginCredentialsCompletedEventHandler GetSSHLoginCredentialsCompleted {
            add {
                GetSSHLoginCredentialsCompletedEventHandler c = this.cff41331319cb973dedfc8c05f7a61086;
                GetSSHLoginCredentialsCompletedEventHandler e;
                do {
                    e = c;
                    GetSSHLoginCredentialsCompletedEventHandler i = global::System.Delegate.Combine(e, value) as GetSSHLoginCredentialsCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cff41331319cb973dedfc8c05f7a61086, i, e);
                } while ((object)c != (object)e);
            }
            // Republishes the reduced list only when the field still holds the snapshot, retrying
            // otherwise as the other accessors do.
            remove {
                GetSSHLoginCredentialsCompletedEventHandler c = this.cff41331319cb973dedfc8c05f7a61086;
                GetSSHLoginCredentialsCompletedEventHandler e;
                do {
                    e = c;
                    GetSSHLoginCredentialsCompletedEventHandler i = global::System.Delegate.Remove(e, value) as GetSSHLoginCredentialsCompletedEventHandler;
                    c = global::System.Threading.Interlocked.CompareExchange(ref this.cff41331319cb973dedfc8c05f7a61086, i, e);
                } while ((object)c != (object)e);
            }
        }
    }
}
