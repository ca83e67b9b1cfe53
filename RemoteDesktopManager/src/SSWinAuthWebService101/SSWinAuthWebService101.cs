/*
 * Keeps the handler lists for a series of events on a SOAP HTTP client proxy, and keeps them
 * consistent when several threads subscribe or unsubscribe at once. Each event has an add accessor
 * and a remove accessor. Each accessor reads the event's delegate field, builds a new delegate
 * with the handler combined in or taken out, and publishes it with Interlocked.CompareExchange. If
 * another thread changed the field between the read and the publish, the exchange fails, the value
 * it returns becomes the next starting point, and the accessor tries again. No lock is taken and
 * no call order is needed; the delegate fields are the only shared state.
 */
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    public partial class SSWinAuthWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <summary>
        /// Handlers for this event are held as one multicast delegate in
        /// c2c9251ccc367642d68a4ca436946a09a. The field is null until the first handler is added,
        /// and both accessors below change it only through a compare-exchange loop.
        /// </summary>
        public event FolderExtendedCreateCompletedEventHandler FolderExtendedCreateCompleted {
            add {
                // This first read is unsynchronized and may already be stale. That does no harm,
                // because a stale value makes the exchange fail, and the exchange then hands back
                // the current value.
                FolderExtendedCreateCompletedEventHandler FolderExtendedCreateCompletedEventLocal = this.c2c9251ccc367642d68a4ca436946a09a;
                FolderExtendedCreateCompletedEventHandler FolderExtendedCreateCompletedEventLocalCurr;
                do
                {
                    // The snapshot serves two roles: it is the list the new delegate is built
                    // from, and it is the comparand, so the exchange succeeds only if no other
                    // thread replaced the field in the meantime.
                    FolderExtendedCreateCompletedEventLocalCurr = FolderExtendedCreateCompletedEventLocal;
                    // Combining never changes the snapshot, because delegates are immutable; it
                    // yields a new instance. Example: the field holds [A], and two threads add B
                    // and C at once. Both take [A] as their snapshot. The first exchange stores
                    // [A,B] and returns [A]. The second returns [A,B], which is not its [A], so it
                    // loops, builds [A,B,C] and stores that.
                    FolderExtendedCreateCompletedEventLocal = System.Threading.Interlocked.CompareExchange<FolderExtendedCreateCompletedEventHandler>(ref this.c2c9251ccc367642d68a4ca436946a09a, FolderExtendedCreateCompletedEventLocalCurr + value, FolderExtendedCreateCompletedEventLocalCurr);
                }
                while (((object)FolderExtendedCreateCompletedEventLocal != (object)FolderExtendedCreateCompletedEventLocalCurr));
            }
            // Removal uses the same retry pattern as add. A remove that started from an older list
            // therefore never discards a handler that another thread added meanwhile.
            remove {
                FolderExtendedCreateCompletedEventHandler FolderExtendedCreateCompletedEventLocal = this.c2c9251ccc367642d68a4ca436946a09a;
                FolderExtendedCreateCompletedEventHandler FolderExtendedCreateCompletedEventLocalCurr;
                do
                {
                    FolderExtendedCreateCompletedEventLocalCurr = FolderExtendedCreateCompletedEventLocal;
                    // Delegate.Remove returns a plain Delegate, hence the cast back to the handler
                    // type. If value is not in the snapshot, the same instance comes back, and the
                    // exchange simply writes the field with itself.
                    FolderExtendedCreateCompletedEventLocal = System.Threading.Interlocked.CompareExchange<FolderExtendedCreateCompletedEventHandler>(ref this.c2c9251ccc367642d68a4ca436946a09a, ((FolderExtendedCreateCompletedEventHandler)(System.Delegate.Remove(FolderExtendedCreateCompletedEventLocalCurr, value))), FolderExtendedCreateCompletedEventLocalCurr);
                }
                while (((object)FolderExtendedCreateCompletedEventLocal != (object)FolderExtendedCreateCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// Subscribers to this event live in cb2f1379d95c24ae15d9a757ee3fb5312. Subscribing and
        /// unsubscribing never block, and a thread repeats its attempt only when the field changed
        /// after it was read.
        /// </summary>
        public event FolderExtendedGetCompletedEventHandler FolderExtendedGetCompleted {
            add {
                FolderExtendedGetCompletedEventHandler FolderExtendedGetCompletedEventLocal = this.cb2f1379d95c24ae15d9a757ee3fb5312;
                FolderExtendedGetCompletedEventHandler FolderExtendedGetCompletedEventLocalCurr;
                // The do loop always runs at least once; without contention, exactly one exchange
                // is made.
                do
                {
                    FolderExtendedGetCompletedEventLocalCurr = FolderExtendedGetCompletedEventLocal;
                    // While the field is still null, combining null with value gives value itself,
                    // so the first subscriber becomes the whole list. Adding a null value gives
                    // back the snapshot unchanged, and the exchange succeeds without any effect.
                    FolderExtendedGetCompletedEventLocal = System.Threading.Interlocked.CompareExchange<FolderExtendedGetCompletedEventHandler>(ref this.cb2f1379d95c24ae15d9a757ee3fb5312, FolderExtendedGetCompletedEventLocalCurr + value, FolderExtendedGetCompletedEventLocalCurr);
                }
                while (((object)FolderExtendedGetCompletedEventLocal != (object)FolderExtendedGetCompletedEventLocalCurr));
            }
            remove {
                FolderExtendedGetCompletedEventHandler FolderExtendedGetCompletedEventLocal = this.cb2f1379d95c24ae15d9a757ee3fb5312;
                FolderExtendedGetCompletedEventHandler FolderExtendedGetCompletedEventLocalCurr;
                do
                {
                    FolderExtendedGetCompletedEventLocalCurr = FolderExtendedGetCompletedEventLocal;
                    // Delegate.Remove takes out the last occurrence of value. Example: from
                    // snapshot [A,B,A], removing A leaves [A,B]. Removing the only handler leaves
                    // null, and the event then has no subscribers.
                    FolderExtendedGetCompletedEventLocal = System.Threading.Interlocked.CompareExchange<FolderExtendedGetCompletedEventHandler>(ref this.cb2f1379d95c24ae15d9a757ee3fb5312, ((FolderExtendedGetCompletedEventHandler)(System.Delegate.Remove(FolderExtendedGetCompletedEventLocalCurr, value))), FolderExtendedGetCompletedEventLocalCurr);
                }
                while (((object)FolderExtendedGetCompletedEventLocal != (object)FolderExtendedGetCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// This event's list is kept in c935ca4cf8976c8202de430d712f56ed5. Every published list is
        /// a new immutable delegate, so anyone holding an earlier list keeps a complete, unchanged
        /// set of handlers while a replacement is published.
        /// </summary>
        public event FolderExtendedUpdateCompletedEventHandler FolderExtendedUpdateCompleted {
            add {
                // Starting the loop from this read lets later passes reuse the value the exchange
                // returned, instead of reading the field again.
                FolderExtendedUpdateCompletedEventHandler FolderExtendedUpdateCompletedEventLocal = this.c935ca4cf8976c8202de430d712f56ed5;
                FolderExtendedUpdateCompletedEventHandler FolderExtendedUpdateCompletedEventLocalCurr;
                do
                {
                    FolderExtendedUpdateCompletedEventLocalCurr = FolderExtendedUpdateCompletedEventLocal;
                    // The loop condition casts both sides to object on purpose. Delegate == and !=
                    // compare invocation lists by content, while CompareExchange compares
                    // references, so only a reference test shows whether the exchange really
                    // stored the new list.
                    FolderExtendedUpdateCompletedEventLocal = System.Threading.Interlocked.CompareExchange<FolderExtendedUpdateCompletedEventHandler>(ref this.c935ca4cf8976c8202de430d712f56ed5, FolderExtendedUpdateCompletedEventLocalCurr + value, FolderExtendedUpdateCompletedEventLocalCurr);
                }
                while (((object)FolderExtendedUpdateCompletedEventLocal != (object)FolderExtendedUpdateCompletedEventLocalCurr));
            }
            remove {
                FolderExtendedUpdateCompletedEventHandler FolderExtendedUpdateCompletedEventLocal = this.c935ca4cf8976c8202de430d712f56ed5;
                FolderExtendedUpdateCompletedEventHandler FolderExtendedUpdateCompletedEventLocalCurr;
                do
                {
                    FolderExtendedUpdateCompletedEventLocalCurr = FolderExtendedUpdateCompletedEventLocal;
                    // If another thread removed the same handler first, the retry starts from a
                    // list that no longer contains it. Remove then returns that list unchanged, so
                    // the handler is not taken out a second time.
                    FolderExtendedUpdateCompletedEventLocal = System.Threading.Interlocked.CompareExchange<FolderExtendedUpdateCompletedEventHandler>(ref this.c935ca4cf8976c8202de430d712f56ed5, ((FolderExtendedUpdateCompletedEventHandler)(System.Delegate.Remove(FolderExtendedUpdateCompletedEventLocalCurr, value))), FolderExtendedUpdateCompletedEventLocalCurr);
                }
                while (((object)FolderExtendedUpdateCompletedEventLocal != (object)FolderExtendedUpdateCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// Handlers for this event are stored in cac7cea58032437e93b46101f2989a2f3. These accessors
        /// follow the same pattern as the ones above; only the field and the handler type differ.
        /// </summary>
        public event FolderExtendedGetNewCompletedEventHandler FolderExtendedGetNewCompleted {
            add {
                FolderExtendedGetNewCompletedEventHandler FolderExtendedGetNewCompletedEventLocal = this.cac7cea58032437e93b46101f2989a2f3;
                FolderExtendedGetNewCompletedEventHandler FolderExtendedGetNewCompletedEventLocalCurr;
                do
                {
                    FolderExtendedGetNewCompletedEventLocalCurr = FolderExtendedGetNewCompletedEventLocal;
                    // Adding the same handler twice stores it twice: from [A], adding A gives
                    // [A,A]. A later single removal takes back only one of the two.
                    FolderExtendedGetNewCompletedEventLocal = System.Threading.Interlocked.CompareExchange<FolderExtendedGetNewCompletedEventHandler>(ref this.cac7cea58032437e93b46101f2989a2f3, FolderExtendedGetNewCompletedEventLocalCurr + value, FolderExtendedGetNewCompletedEventLocalCurr);
                }
                while (((object)FolderExtendedGetNewCompletedEventLocal != (object)FolderExtendedGetNewCompletedEventLocalCurr));
            }
            remove {
                FolderExtendedGetNewCompletedEventHandler FolderExtendedGetNewCompletedEventLocal = this.cac7cea58032437e93b46101f2989a2f3;
                FolderExtendedGetNewCompletedEventHandler FolderExtendedGetNewCompletedEventLocalCurr;
                do
                {
                    FolderExtendedGetNewCompletedEventLocalCurr = FolderExtendedGetNewCompletedEventLocal;
                    // A multicast value is removed only where its whole invocation list appears as
                    // one contiguous run. Removing [B,C] from [A,B,C] leaves [A]; removing it from
                    // [B,A,C] removes nothing.
                    FolderExtendedGetNewCompletedEventLocal = System.Threading.Interlocked.CompareExchange<FolderExtendedGetNewCompletedEventHandler>(ref this.cac7cea58032437e93b46101f2989a2f3, ((FolderExtendedGetNewCompletedEventHandler)(System.Delegate.Remove(FolderExtendedGetNewCompletedEventLocalCurr, value))), FolderExtendedGetNewCompletedEventLocalCurr);
                }
                while (((object)FolderExtendedGetNewCompletedEventLocal != (object)FolderExtendedGetNewCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// The subscribers of this event sit in c635342d2a4fc1e771298e9de60af3e31, which the two
        /// accessors below read and replace through compare-exchange.
        /// </summary>
        public event GetSecretLegacyCompletedEventHandler GetSecretLegacyCompleted {
            add {
                GetSecretLegacyCompletedEventHandler GetSecretLegacyCompletedEventLocal = this.c635342d2a4fc1e771298e9de60af3e31;
                GetSecretLegacyCompletedEventHandler GetSecretLegacyCompletedEventLocalCurr;
                do
                {
                    GetSecretLegacyCompletedEventLocalCurr = GetSecretLegacyCompletedEventLocal;
                    // CompareExchange returns whatever the field held at the moment of the
                    // attempt. That return value is both the success test and, on failure, the
                    // snapshot for the next pass.
                    GetSecretLegacyCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetSecretLegacyCompletedEventHandler>(ref this.c635342d2a4fc1e771298e9de60af3e31, GetSecretLegacyCompletedEventLocalCurr + value, GetSecretLegacyCompletedEventLocalCurr);
                }
                while (((object)GetSecretLegacyCompletedEventLocal != (object)GetSecretLegacyCompletedEventLocalCurr));
            }
            remove {
                GetSecretLegacyCompletedEventHandler GetSecretLegacyCompletedEventLocal = this.c635342d2a4fc1e771298e9de60af3e31;
                GetSecretLegacyCompletedEventHandler GetSecretLegacyCompletedEventLocalCurr;
                do
                {
                    GetSecretLegacyCompletedEventLocalCurr = GetSecretLegacyCompletedEventLocal;
                    // Removing from a field that is null gives null, so the exchange replaces null
                    // with null and the loop ends after a single pass.
                    GetSecretLegacyCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetSecretLegacyCompletedEventHandler>(ref this.c635342d2a4fc1e771298e9de60af3e31, ((GetSecretLegacyCompletedEventHandler)(System.Delegate.Remove(GetSecretLegacyCompletedEventLocalCurr, value))), GetSecretLegacyCompletedEventLocalCurr);
                }
                while (((object)GetSecretLegacyCompletedEventLocal != (object)GetSecretLegacyCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// This event keeps its handlers in c4fbfc44e8316e4686a36b5cea67ddb26. Both accessors of an
        /// event must name the same field; a remove aimed at a different field would leave the
        /// handler subscribed.
        /// </summary>
        public event GetSecretCompletedEventHandler GetSecretCompleted {
            add {
                GetSecretCompletedEventHandler GetSecretCompletedEventLocal = this.c4fbfc44e8316e4686a36b5cea67ddb26;
                GetSecretCompletedEventHandler GetSecretCompletedEventLocalCurr;
                do
                {
                    GetSecretCompletedEventLocalCurr = GetSecretCompletedEventLocal;
                    // A failed exchange always means the field changed after the snapshot was
                    // taken. A thread may loop several times under heavy contention, but it never
                    // waits on a lock.
                    GetSecretCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetSecretCompletedEventHandler>(ref this.c4fbfc44e8316e4686a36b5cea67ddb26, GetSecretCompletedEventLocalCurr + value, GetSecretCompletedEventLocalCurr);
                }
                while (((object)GetSecretCompletedEventLocal != (object)GetSecretCompletedEventLocalCurr));
            }
            remove {
                GetSecretCompletedEventHandler GetSecretCompletedEventLocal = this.c4fbfc44e8316e4686a36b5cea67ddb26;
                GetSecretCompletedEventHandler GetSecretCompletedEventLocalCurr;
                do
                {
                    GetSecretCompletedEventLocalCurr = GetSecretCompletedEventLocal;
                    // Handlers are matched by target object and method, not by delegate instance.
                    // A newly created delegate for the same method on the same object therefore
                    // removes the one added earlier.
                    GetSecretCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetSecretCompletedEventHandler>(ref this.c4fbfc44e8316e4686a36b5cea67ddb26, ((GetSecretCompletedEventHandler)(System.Delegate.Remove(GetSecretCompletedEventLocalCurr, value))), GetSecretCompletedEventLocalCurr);
                }
                while (((object)GetSecretCompletedEventLocal != (object)GetSecretCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// The list for this event is held in c3ec12593c63bfbf8b240a4838cc79615, and both accessors
        /// update it without locking.
        /// </summary>
        public event GetSecretsByFieldValueCompletedEventHandler GetSecretsByFieldValueCompleted {
            add {
                GetSecretsByFieldValueCompletedEventHandler GetSecretsByFieldValueCompletedEventLocal = this.c3ec12593c63bfbf8b240a4838cc79615;
                GetSecretsByFieldValueCompletedEventHandler GetSecretsByFieldValueCompletedEventLocalCurr;
                do
                {
                    GetSecretsByFieldValueCompletedEventLocalCurr = GetSecretsByFieldValueCompletedEventLocal;
                    // Combine appends value to the end of the snapshot's invocation list, so
                    // handlers stay in the order in which they were subscribed. Example: [A] plus
                    // B gives [A,B], and A is called before B.
                    GetSecretsByFieldValueCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetSecretsByFieldValueCompletedEventHandler>(ref this.c3ec12593c63bfbf8b240a4838cc79615, GetSecretsByFieldValueCompletedEventLocalCurr + value, GetSecretsByFieldValueCompletedEventLocalCurr);
                }
                while (((object)GetSecretsByFieldValueCompletedEventLocal != (object)GetSecretsByFieldValueCompletedEventLocalCurr));
            }
            remove {
                GetSecretsByFieldValueCompletedEventHandler GetSecretsByFieldValueCompletedEventLocal = this.c3ec12593c63bfbf8b240a4838cc79615;
                GetSecretsByFieldValueCompletedEventHandler GetSecretsByFieldValueCompletedEventLocalCurr;
                do
                {
                    GetSecretsByFieldValueCompletedEventLocalCurr = GetSecretsByFieldValueCompletedEventLocal;
                    // Passing a null value to Delegate.Remove returns the snapshot as it is. The
                    // exchange then succeeds at once and the list is left unchanged.
                    GetSecretsByFieldValueCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetSecretsByFieldValueCompletedEventHandler>(ref this.c3ec12593c63bfbf8b240a4838cc79615, ((GetSecretsByFieldValueCompletedEventHandler)(System.Delegate.Remove(GetSecretsByFieldValueCompletedEventLocalCurr, value))), GetSecretsByFieldValueCompletedEventLocalCurr);
                }
                while (((object)GetSecretsByFieldValueCompletedEventLocal != (object)GetSecretsByFieldValueCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// This event's subscribers are kept in c0c8a5f46be43b1b9dfd5fdb6f0725be6, which is written
        /// only through the compare-exchange below.
        /// </summary>
        public event SearchSecretsByFieldValueCompletedEventHandler SearchSecretsByFieldValueCompleted {
            add {
                SearchSecretsByFieldValueCompletedEventHandler SearchSecretsByFieldValueCompletedEventLocal = this.c0c8a5f46be43b1b9dfd5fdb6f0725be6;
                SearchSecretsByFieldValueCompletedEventHandler SearchSecretsByFieldValueCompletedEventLocalCurr;
                do
                {
                    // The variable ending in Curr is overwritten on every pass, so it always holds
                    // the list that this pass is trying to replace.
                    SearchSecretsByFieldValueCompletedEventLocalCurr = SearchSecretsByFieldValueCompletedEventLocal;
                    // The generic CompareExchange<T> works here because delegate types are
                    // reference types. It avoids casting through object and keeps the field
                    // strongly typed.
                    SearchSecretsByFieldValueCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByFieldValueCompletedEventHandler>(ref this.c0c8a5f46be43b1b9dfd5fdb6f0725be6, SearchSecretsByFieldValueCompletedEventLocalCurr + value, SearchSecretsByFieldValueCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByFieldValueCompletedEventLocal != (object)SearchSecretsByFieldValueCompletedEventLocalCurr));
            }
            remove {
                SearchSecretsByFieldValueCompletedEventHandler SearchSecretsByFieldValueCompletedEventLocal = this.c0c8a5f46be43b1b9dfd5fdb6f0725be6;
                SearchSecretsByFieldValueCompletedEventHandler SearchSecretsByFieldValueCompletedEventLocalCurr;
                do
                {
                    SearchSecretsByFieldValueCompletedEventLocalCurr = SearchSecretsByFieldValueCompletedEventLocal;
                    // Example of a remove racing with an add: the field holds [A,B]. One thread
                    // removes A while another adds C, and both start from [A,B]. If the add wins,
                    // the field becomes [A,B,C], the remove's exchange fails, and it retries from
                    // [A,B,C] to store [B,C].
                    SearchSecretsByFieldValueCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByFieldValueCompletedEventHandler>(ref this.c0c8a5f46be43b1b9dfd5fdb6f0725be6, ((SearchSecretsByFieldValueCompletedEventHandler)(System.Delegate.Remove(SearchSecretsByFieldValueCompletedEventLocalCurr, value))), SearchSecretsByFieldValueCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByFieldValueCompletedEventLocal != (object)SearchSecretsByFieldValueCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// Handlers for this event live in c081b934ee043e8a4398bb5191be3ca19. Subscribing again
        /// after the last handler was removed starts from null once more, just as for the first
        /// subscriber.
        /// </summary>
        public event GetSecretsByExposedFieldValueCompletedEventHandler GetSecretsByExposedFieldValueCompleted {
            add {
                GetSecretsByExposedFieldValueCompletedEventHandler GetSecretsByExposedFieldValueCompletedEventLocal = this.c081b934ee043e8a4398bb5191be3ca19;
                GetSecretsByExposedFieldValueCompletedEventHandler GetSecretsByExposedFieldValueCompletedEventLocalCurr;
                do
                {
                    // The snapshot must be a local copy. If the field were read again for the
                    // comparand, the test could match a list other than the one the new delegate
                    // was built from.
                    GetSecretsByExposedFieldValueCompletedEventLocalCurr = GetSecretsByExposedFieldValueCompletedEventLocal;
                    // Interlocked.CompareExchange is a full memory barrier, so once it succeeds,
                    // the new list is visible to other threads that read the field afterwards.
                    GetSecretsByExposedFieldValueCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetSecretsByExposedFieldValueCompletedEventHandler>(ref this.c081b934ee043e8a4398bb5191be3ca19, GetSecretsByExposedFieldValueCompletedEventLocalCurr + value, GetSecretsByExposedFieldValueCompletedEventLocalCurr);
                }
                while (((object)GetSecretsByExposedFieldValueCompletedEventLocal != (object)GetSecretsByExposedFieldValueCompletedEventLocalCurr));
            }
            remove {
                GetSecretsByExposedFieldValueCompletedEventHandler GetSecretsByExposedFieldValueCompletedEventLocal = this.c081b934ee043e8a4398bb5191be3ca19;
                GetSecretsByExposedFieldValueCompletedEventHandler GetSecretsByExposedFieldValueCompletedEventLocalCurr;
                do
                {
                    GetSecretsByExposedFieldValueCompletedEventLocalCurr = GetSecretsByExposedFieldValueCompletedEventLocal;
                    // Example of emptying the list: the snapshot is [X]. Removing X returns null,
                    // which is then stored, and a later add starts again from null.
                    GetSecretsByExposedFieldValueCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetSecretsByExposedFieldValueCompletedEventHandler>(ref this.c081b934ee043e8a4398bb5191be3ca19, ((GetSecretsByExposedFieldValueCompletedEventHandler)(System.Delegate.Remove(GetSecretsByExposedFieldValueCompletedEventLocalCurr, value))), GetSecretsByExposedFieldValueCompletedEventLocalCurr);
                }
                while (((object)GetSecretsByExposedFieldValueCompletedEventLocal != (object)GetSecretsByExposedFieldValueCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// This event's list is stored in cc41d932dc0d44908bb1382fbcb57fcf5; the add and remove
        /// accessors are its only writers shown here.
        /// </summary>
        public event SearchSecretsByExposedFieldValueCompletedEventHandler SearchSecretsByExposedFieldValueCompleted {
            add {
                SearchSecretsByExposedFieldValueCompletedEventHandler SearchSecretsByExposedFieldValueCompletedEventLocal = this.cc41d932dc0d44908bb1382fbcb57fcf5;
                SearchSecretsByExposedFieldValueCompletedEventHandler SearchSecretsByExposedFieldValueCompletedEventLocalCurr;
                do
                {
                    SearchSecretsByExposedFieldValueCompletedEventLocalCurr = SearchSecretsByExposedFieldValueCompletedEventLocal;
                    // Under no contention: the snapshot equals the field, the exchange stores
                    // snapshot plus value, it returns the snapshot, the references match, and the
                    // loop ends after one pass.
                    SearchSecretsByExposedFieldValueCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByExposedFieldValueCompletedEventHandler>(ref this.cc41d932dc0d44908bb1382fbcb57fcf5, SearchSecretsByExposedFieldValueCompletedEventLocalCurr + value, SearchSecretsByExposedFieldValueCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByExposedFieldValueCompletedEventLocal != (object)SearchSecretsByExposedFieldValueCompletedEventLocalCurr));
            }
            // The remove loop mirrors the add loop exactly. Only the way the new list is built
            // differs.
            remove {
                SearchSecretsByExposedFieldValueCompletedEventHandler SearchSecretsByExposedFieldValueCompletedEventLocal = this.cc41d932dc0d44908bb1382fbcb57fcf5;
                SearchSecretsByExposedFieldValueCompletedEventHandler SearchSecretsByExposedFieldValueCompletedEventLocalCurr;
                do
                {
                    SearchSecretsByExposedFieldValueCompletedEventLocalCurr = SearchSecretsByExposedFieldValueCompletedEventLocal;
                    // Removing a handler that was never added makes the exchange rewrite the field
                    // with the same reference, so unsubscribing twice has no effect.
                    SearchSecretsByExposedFieldValueCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByExposedFieldValueCompletedEventHandler>(ref this.cc41d932dc0d44908bb1382fbcb57fcf5, ((SearchSecretsByExposedFieldValueCompletedEventHandler)(System.Delegate.Remove(SearchSecretsByExposedFieldValueCompletedEventLocalCurr, value))), SearchSecretsByExposedFieldValueCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByExposedFieldValueCompletedEventLocal != (object)SearchSecretsByExposedFieldValueCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// Subscribers to this event are held in c13a0255155cace7b3c936df302752d45, which the
        /// accessors replace as a whole rather than editing in place.
        /// </summary>
        public event SearchSecretsByExposedValuesCompletedEventHandler SearchSecretsByExposedValuesCompleted {
            add {
                SearchSecretsByExposedValuesCompletedEventHandler SearchSecretsByExposedValuesCompletedEventLocal = this.c13a0255155cace7b3c936df302752d45;
                SearchSecretsByExposedValuesCompletedEventHandler SearchSecretsByExposedValuesCompletedEventLocalCurr;
                do
                {
                    SearchSecretsByExposedValuesCompletedEventLocalCurr = SearchSecretsByExposedValuesCompletedEventLocal;
                    // The new list is built from the snapshot, not from the field, so even after a
                    // retry it is based on exactly the value that the exchange compares against.
                    SearchSecretsByExposedValuesCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByExposedValuesCompletedEventHandler>(ref this.c13a0255155cace7b3c936df302752d45, SearchSecretsByExposedValuesCompletedEventLocalCurr + value, SearchSecretsByExposedValuesCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByExposedValuesCompletedEventLocal != (object)SearchSecretsByExposedValuesCompletedEventLocalCurr));
            }
            remove {
                SearchSecretsByExposedValuesCompletedEventHandler SearchSecretsByExposedValuesCompletedEventLocal = this.c13a0255155cace7b3c936df302752d45;
                SearchSecretsByExposedValuesCompletedEventHandler SearchSecretsByExposedValuesCompletedEventLocalCurr;
                do
                {
                    SearchSecretsByExposedValuesCompletedEventLocalCurr = SearchSecretsByExposedValuesCompletedEventLocal;
                    // If the list held [A,B,C] and B is removed, the result is a new delegate
                    // [A,C]. The old [A,B,C] instance stays intact for anyone already holding it.
                    SearchSecretsByExposedValuesCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByExposedValuesCompletedEventHandler>(ref this.c13a0255155cace7b3c936df302752d45, ((SearchSecretsByExposedValuesCompletedEventHandler)(System.Delegate.Remove(SearchSecretsByExposedValuesCompletedEventLocalCurr, value))), SearchSecretsByExposedValuesCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByExposedValuesCompletedEventLocal != (object)SearchSecretsByExposedValuesCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// This event's handlers are kept in c05785a53aa5debfe20024500ac63abf7, updated through the
        /// same retry loop as the other events.
        /// </summary>
        public event SearchSecretsCompletedEventHandler SearchSecretsCompleted {
            add {
                SearchSecretsCompletedEventHandler SearchSecretsCompletedEventLocal = this.c05785a53aa5debfe20024500ac63abf7;
                SearchSecretsCompletedEventHandler SearchSecretsCompletedEventLocalCurr;
                do
                {
                    SearchSecretsCompletedEventLocalCurr = SearchSecretsCompletedEventLocal;
                    // Concurrent adds from many threads all end up in the list: each failed
                    // attempt rebuilds from the newer value, so no subscription is lost. Their
                    // final order follows the order in which the exchanges succeeded.
                    SearchSecretsCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsCompletedEventHandler>(ref this.c05785a53aa5debfe20024500ac63abf7, SearchSecretsCompletedEventLocalCurr + value, SearchSecretsCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsCompletedEventLocal != (object)SearchSecretsCompletedEventLocalCurr));
            }
            remove {
                SearchSecretsCompletedEventHandler SearchSecretsCompletedEventLocal = this.c05785a53aa5debfe20024500ac63abf7;
                SearchSecretsCompletedEventHandler SearchSecretsCompletedEventLocalCurr;
                do
                {
                    SearchSecretsCompletedEventLocalCurr = SearchSecretsCompletedEventLocal;
                    // Removal never throws for an unknown or null handler. Delegate.Remove returns
                    // the snapshot in both cases, and the accessor returns normally.
                    SearchSecretsCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsCompletedEventHandler>(ref this.c05785a53aa5debfe20024500ac63abf7, ((SearchSecretsCompletedEventHandler)(System.Delegate.Remove(SearchSecretsCompletedEventLocalCurr, value))), SearchSecretsCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsCompletedEventLocal != (object)SearchSecretsCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// The handler list for this event is in ccc38b3807f80c80e18c83c0f726baf38, updated without
        /// taking a lock.
        /// </summary>
        public event SearchSecretsLegacyCompletedEventHandler SearchSecretsLegacyCompleted {
            add {
                SearchSecretsLegacyCompletedEventHandler SearchSecretsLegacyCompletedEventLocal = this.ccc38b3807f80c80e18c83c0f726baf38;
                SearchSecretsLegacyCompletedEventHandler SearchSecretsLegacyCompletedEventLocalCurr;
                do
                {
                    SearchSecretsLegacyCompletedEventLocalCurr = SearchSecretsLegacyCompletedEventLocal;
                    // The exchange writes only when the field still references the snapshot. Any
                    // other value, even one with equal content, counts as a change and causes a
                    // retry.
                    SearchSecretsLegacyCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsLegacyCompletedEventHandler>(ref this.ccc38b3807f80c80e18c83c0f726baf38, SearchSecretsLegacyCompletedEventLocalCurr + value, SearchSecretsLegacyCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsLegacyCompletedEventLocal != (object)SearchSecretsLegacyCompletedEventLocalCurr));
            }
            remove {
                SearchSecretsLegacyCompletedEventHandler SearchSecretsLegacyCompletedEventLocal = this.ccc38b3807f80c80e18c83c0f726baf38;
                SearchSecretsLegacyCompletedEventHandler SearchSecretsLegacyCompletedEventLocalCurr;
                do
                {
                    SearchSecretsLegacyCompletedEventLocalCurr = SearchSecretsLegacyCompletedEventLocal;
                    // With duplicates, only the most recently added copy goes. From [A,B,A],
                    // removing A gives [A,B], and removing A again gives [B].
                    SearchSecretsLegacyCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsLegacyCompletedEventHandler>(ref this.ccc38b3807f80c80e18c83c0f726baf38, ((SearchSecretsLegacyCompletedEventHandler)(System.Delegate.Remove(SearchSecretsLegacyCompletedEventLocalCurr, value))), SearchSecretsLegacyCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsLegacyCompletedEventLocal != (object)SearchSecretsLegacyCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// Subscribers to this event live in c6e90bc5ad750cacc8ed03043889103a8, and both accessors
        /// below read and publish that field.
        /// </summary>
        public event SearchSecretsByFolderCompletedEventHandler SearchSecretsByFolderCompleted {
            add {
                SearchSecretsByFolderCompletedEventHandler SearchSecretsByFolderCompletedEventLocal = this.c6e90bc5ad750cacc8ed03043889103a8;
                SearchSecretsByFolderCompletedEventHandler SearchSecretsByFolderCompletedEventLocalCurr;
                do
                {
                    SearchSecretsByFolderCompletedEventLocalCurr = SearchSecretsByFolderCompletedEventLocal;
                    // Adding one multicast delegate appends all of its handlers in their own
                    // order. Example: [A] plus [B,C] gives [A,B,C].
                    SearchSecretsByFolderCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByFolderCompletedEventHandler>(ref this.c6e90bc5ad750cacc8ed03043889103a8, SearchSecretsByFolderCompletedEventLocalCurr + value, SearchSecretsByFolderCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByFolderCompletedEventLocal != (object)SearchSecretsByFolderCompletedEventLocalCurr));
            }
            remove {
                SearchSecretsByFolderCompletedEventHandler SearchSecretsByFolderCompletedEventLocal = this.c6e90bc5ad750cacc8ed03043889103a8;
                SearchSecretsByFolderCompletedEventHandler SearchSecretsByFolderCompletedEventLocalCurr;
                do
                {
                    SearchSecretsByFolderCompletedEventLocalCurr = SearchSecretsByFolderCompletedEventLocal;
                    // A remove that races with another remove of a different handler retries from
                    // the other's result. Example: from [A,B], removing A and removing B in
                    // parallel ends with null.
                    SearchSecretsByFolderCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByFolderCompletedEventHandler>(ref this.c6e90bc5ad750cacc8ed03043889103a8, ((SearchSecretsByFolderCompletedEventHandler)(System.Delegate.Remove(SearchSecretsByFolderCompletedEventLocalCurr, value))), SearchSecretsByFolderCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByFolderCompletedEventLocal != (object)SearchSecretsByFolderCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// This event stores its handlers in c940bb606f9f3844ac181899daf2a9cd5, using the same
        /// lock-free add and remove as the others.
        /// </summary>
        public event SearchSecretsByFolderLegacyCompletedEventHandler SearchSecretsByFolderLegacyCompleted {
            add {
                SearchSecretsByFolderLegacyCompletedEventHandler SearchSecretsByFolderLegacyCompletedEventLocal = this.c940bb606f9f3844ac181899daf2a9cd5;
                SearchSecretsByFolderLegacyCompletedEventHandler SearchSecretsByFolderLegacyCompletedEventLocalCurr;
                do
                {
                    // The snapshot is copied from the value produced by the previous read or
                    // exchange, not from the field, so each pass reads shared state only once.
                    SearchSecretsByFolderLegacyCompletedEventLocalCurr = SearchSecretsByFolderLegacyCompletedEventLocal;
                    SearchSecretsByFolderLegacyCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByFolderLegacyCompletedEventHandler>(ref this.c940bb606f9f3844ac181899daf2a9cd5, SearchSecretsByFolderLegacyCompletedEventLocalCurr + value, SearchSecretsByFolderLegacyCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByFolderLegacyCompletedEventLocal != (object)SearchSecretsByFolderLegacyCompletedEventLocalCurr));
            }
            remove {
                SearchSecretsByFolderLegacyCompletedEventHandler SearchSecretsByFolderLegacyCompletedEventLocal = this.c940bb606f9f3844ac181899daf2a9cd5;
                SearchSecretsByFolderLegacyCompletedEventHandler SearchSecretsByFolderLegacyCompletedEventLocalCurr;
                do
                {
                    SearchSecretsByFolderLegacyCompletedEventLocalCurr = SearchSecretsByFolderLegacyCompletedEventLocal;
                    // The cast back to SearchSecretsByFolderLegacyCompletedEventHandler is needed
                    // because CompareExchange<T> takes a value of exactly the event's handler
                    // type, while Delegate.Remove returns the base type.
                    SearchSecretsByFolderLegacyCompletedEventLocal = System.Threading.Interlocked.CompareExchange<SearchSecretsByFolderLegacyCompletedEventHandler>(ref this.c940bb606f9f3844ac181899daf2a9cd5, ((SearchSecretsByFolderLegacyCompletedEventHandler)(System.Delegate.Remove(SearchSecretsByFolderLegacyCompletedEventLocalCurr, value))), SearchSecretsByFolderLegacyCompletedEventLocalCurr);
                }
                while (((object)SearchSecretsByFolderLegacyCompletedEventLocal != (object)SearchSecretsByFolderLegacyCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// Handlers for this event are stored in c510c39ce8d24be5761dbe54ef4c874ad, and all updates
        /// go through compare-exchange.
        /// </summary>
        public event ExpireSecretCompletedEventHandler ExpireSecretCompleted {
            add {
                ExpireSecretCompletedEventHandler ExpireSecretCompletedEventLocal = this.c510c39ce8d24be5761dbe54ef4c874ad;
                ExpireSecretCompletedEventHandler ExpireSecretCompletedEventLocalCurr;
                do
                {
                    ExpireSecretCompletedEventLocalCurr = ExpireSecretCompletedEventLocal;
                    // The + on two delegates of this type is Delegate.Combine. Here it combines
                    // the snapshot with value into a fresh list, and the field is left alone until
                    // the exchange.
                    ExpireSecretCompletedEventLocal = System.Threading.Interlocked.CompareExchange<ExpireSecretCompletedEventHandler>(ref this.c510c39ce8d24be5761dbe54ef4c874ad, ExpireSecretCompletedEventLocalCurr + value, ExpireSecretCompletedEventLocalCurr);
                }
                while (((object)ExpireSecretCompletedEventLocal != (object)ExpireSecretCompletedEventLocalCurr));
            }
            remove {
                ExpireSecretCompletedEventHandler ExpireSecretCompletedEventLocal = this.c510c39ce8d24be5761dbe54ef4c874ad;
                ExpireSecretCompletedEventHandler ExpireSecretCompletedEventLocalCurr;
                do
                {
                    ExpireSecretCompletedEventLocalCurr = ExpireSecretCompletedEventLocal;
                    // If value is itself a multicast delegate that matches the whole snapshot, the
                    // result is null, and the event is left with no subscribers.
                    ExpireSecretCompletedEventLocal = System.Threading.Interlocked.CompareExchange<ExpireSecretCompletedEventHandler>(ref this.c510c39ce8d24be5761dbe54ef4c874ad, ((ExpireSecretCompletedEventHandler)(System.Delegate.Remove(ExpireSecretCompletedEventLocalCurr, value))), ExpireSecretCompletedEventLocalCurr);
                }
                while (((object)ExpireSecretCompletedEventLocal != (object)ExpireSecretCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// This event's subscriber list is held in cb501b865d72f1faba3c9d3404f881fbf, written only
        /// inside the two loops below.
        /// </summary>
        public event GetFavoritesCompletedEventHandler GetFavoritesCompleted {
            add {
                GetFavoritesCompletedEventHandler GetFavoritesCompletedEventLocal = this.cb501b865d72f1faba3c9d3404f881fbf;
                GetFavoritesCompletedEventHandler GetFavoritesCompletedEventLocalCurr;
                do
                {
                    GetFavoritesCompletedEventLocalCurr = GetFavoritesCompletedEventLocal;
                    // When the field is null and the value is null, the combination is null. The
                    // exchange swaps null for null and the loop ends after a single pass.
                    GetFavoritesCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetFavoritesCompletedEventHandler>(ref this.cb501b865d72f1faba3c9d3404f881fbf, GetFavoritesCompletedEventLocalCurr + value, GetFavoritesCompletedEventLocalCurr);
                }
                while (((object)GetFavoritesCompletedEventLocal != (object)GetFavoritesCompletedEventLocalCurr));
            }
            remove {
                GetFavoritesCompletedEventHandler GetFavoritesCompletedEventLocal = this.cb501b865d72f1faba3c9d3404f881fbf;
                GetFavoritesCompletedEventHandler GetFavoritesCompletedEventLocalCurr;
                do
                {
                    GetFavoritesCompletedEventLocalCurr = GetFavoritesCompletedEventLocal;
                    // Because the loop compares references, an unchanged result from Remove still
                    // counts as success as long as no other thread changed the field.
                    GetFavoritesCompletedEventLocal = System.Threading.Interlocked.CompareExchange<GetFavoritesCompletedEventHandler>(ref this.cb501b865d72f1faba3c9d3404f881fbf, ((GetFavoritesCompletedEventHandler)(System.Delegate.Remove(GetFavoritesCompletedEventLocalCurr, value))), GetFavoritesCompletedEventLocalCurr);
                }
                while (((object)GetFavoritesCompletedEventLocal != (object)GetFavoritesCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// Handlers for this event are kept in c27462486b02cc84ff2a9100abef11b75, with adds and
        /// removes that never block each other.
        /// </summary>
        public event UpdateIsFavoriteCompletedEventHandler UpdateIsFavoriteCompleted {
            add {
                UpdateIsFavoriteCompletedEventHandler UpdateIsFavoriteCompletedEventLocal = this.c27462486b02cc84ff2a9100abef11b75;
                UpdateIsFavoriteCompletedEventHandler UpdateIsFavoriteCompletedEventLocalCurr;
                do
                {
                    UpdateIsFavoriteCompletedEventLocalCurr = UpdateIsFavoriteCompletedEventLocal;
                    // Worked example with three threads: from [A], threads add B, C and D. The
                    // first exchange to succeed stores, say, [A,C]. The others retry, and the
                    // field ends with all four handlers in the order their exchanges won.
                    UpdateIsFavoriteCompletedEventLocal = System.Threading.Interlocked.CompareExchange<UpdateIsFavoriteCompletedEventHandler>(ref this.c27462486b02cc84ff2a9100abef11b75, UpdateIsFavoriteCompletedEventLocalCurr + value, UpdateIsFavoriteCompletedEventLocalCurr);
                }
                while (((object)UpdateIsFavoriteCompletedEventLocal != (object)UpdateIsFavoriteCompletedEventLocalCurr));
            }
            remove {
                UpdateIsFavoriteCompletedEventHandler UpdateIsFavoriteCompletedEventLocal = this.c27462486b02cc84ff2a9100abef11b75;
                UpdateIsFavoriteCompletedEventHandler UpdateIsFavoriteCompletedEventLocalCurr;
                do
                {
                    UpdateIsFavoriteCompletedEventLocalCurr = UpdateIsFavoriteCompletedEventLocal;
                    // Removing one handler while two others are added: every thread's retry is
                    // based on the latest stored list, so the end result has both additions and
                    // lacks only the removed handler.
                    UpdateIsFavoriteCompletedEventLocal = System.Threading.Interlocked.CompareExchange<UpdateIsFavoriteCompletedEventHandler>(ref this.c27462486b02cc84ff2a9100abef11b75, ((UpdateIsFavoriteCompletedEventHandler)(System.Delegate.Remove(UpdateIsFavoriteCompletedEventLocalCurr, value))), UpdateIsFavoriteCompletedEventLocalCurr);
                }
                while (((object)UpdateIsFavoriteCompletedEventLocal != (object)UpdateIsFavoriteCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// This event holds its handlers in c08e498be7ab36a254def9a2f8575dbe7; replacing the whole
        /// immutable list on each change keeps the field consistent.
        /// </summary>
        public event CheckInCompletedEventHandler CheckInCompleted {
            add {
                CheckInCompletedEventHandler CheckInCompletedEventLocal = this.c08e498be7ab36a254def9a2f8575dbe7;
                CheckInCompletedEventHandler CheckInCompletedEventLocalCurr;
                do
                {
                    CheckInCompletedEventLocalCurr = CheckInCompletedEventLocal;
                    // The local holding the exchange result is what the loop condition tests. If
                    // it differs from the snapshot, it has already been loaded with the field's
                    // current value for the next pass.
                    CheckInCompletedEventLocal = System.Threading.Interlocked.CompareExchange<CheckInCompletedEventHandler>(ref this.c08e498be7ab36a254def9a2f8575dbe7, CheckInCompletedEventLocalCurr + value, CheckInCompletedEventLocalCurr);
                }
                while (((object)CheckInCompletedEventLocal != (object)CheckInCompletedEventLocalCurr));
            }
            remove {
                CheckInCompletedEventHandler CheckInCompletedEventLocal = this.c08e498be7ab36a254def9a2f8575dbe7;
                CheckInCompletedEventHandler CheckInCompletedEventLocalCurr;
                do
                {
                    CheckInCompletedEventLocalCurr = CheckInCompletedEventLocal;
                    // A handler that was added twice must be removed twice before it stops
                    // appearing. Each remove takes only the last copy out of the list.
                    CheckInCompletedEventLocal = System.Threading.Interlocked.CompareExchange<CheckInCompletedEventHandler>(ref this.c08e498be7ab36a254def9a2f8575dbe7, ((CheckInCompletedEventHandler)(System.Delegate.Remove(CheckInCompletedEventLocalCurr, value))), CheckInCompletedEventLocalCurr);
                }
                while (((object)CheckInCompletedEventLocal != (object)CheckInCompletedEventLocalCurr));
            }
        }

        /// <summary>
        /// Subscribers to this event live in c8bf957d7be644c6fcb8f2c01e58a9a02, which starts as
        /// null and is replaced on every add or remove.
        /// </summary>
        public event AddSecretCompletedEventHandler AddSecretCompleted {
            add {
                AddSecretCompletedEventHandler AddSecretCompletedEventLocal = this.c8bf957d7be644c6fcb8f2c01e58a9a02;
                AddSecretCompletedEventHandler AddSecretCompletedEventLocalCurr;
                do
                {
                    AddSecretCompletedEventLocalCurr = AddSecretCompletedEventLocal;
                    // Each pass allocates a new combined delegate. A failed pass discards its
                    // delegate, and the next pass builds another from the newer snapshot.
                    AddSecretCompletedEventLocal = System.Threading.Interlocked.CompareExchange<AddSecretCompletedEventHandler>(ref this.c8bf957d7be644c6fcb8f2c01e58a9a02, AddSecretCompletedEventLocalCurr + value, AddSecretCompletedEventLocalCurr);
                }
                while (((object)AddSecretCompletedEventLocal != (object)AddSecretCompletedEventLocalCurr));
            }
            remove {
                AddSecretCompletedEventHandler AddSecretCompletedEventLocal = this.c8bf957d7be644c6fcb8f2c01e58a9a02;
                AddSecretCompletedEventHandler AddSecretCompletedEventLocalCurr;
                do
                {
                    AddSecretCompletedEventLocalCurr = AddSecretCompletedEventLocal;
                    // When the snapshot is [A] and A is removed, null is stored. When it is [A,B],
                    // [B] is stored as a new instance, and [A,B] itself is not altered.
                    AddSecretCompletedEventLocal = System.Threading.Interlocked.CompareExchange<AddSecretCompletedEventHandler>(ref this.c8bf957d7be644c6fcb8f2c01e58a9a02, ((AddSecretCompletedEventHandler)(System.Delegate.Remove(AddSecretCompletedEventLocalCurr, value))), AddSecretCompletedEventLocalCurr);
                }
                while (((object)AddSecretCompletedEventLocal != (object)AddSecretCompletedEventLocalCurr));
            }
        }
        
        /// <summary>
        /// The last event's handlers are kept in c8d62a22bab2f4164c50bf1d3935843b8 and updated with
        /// the same compare-exchange loop used for every event here.
        /// </summary>
        public event AddNewSecretCompletedEventHandler AddNewSecretCompleted {
            add {
                AddNewSecretCompletedEventHandler AddNewSecretCompletedEventLocal = this.c8d62a22bab2f4164c50bf1d3935843b8;
                AddNewSecretCompletedEventHandler AddNewSecretCompletedEventLocalCurr;
                do
                {
                    AddNewSecretCompletedEventLocalCurr = AddNewSecretCompletedEventLocal;
                    // The loop has no retry limit. It stops as soon as one exchange finds the
                    // field unchanged since its snapshot, which can only fail while other writers
                    // keep changing it.
                    AddNewSecretCompletedEventLocal = System.Threading.Interlocked.CompareExchange<AddNewSecretCompletedEventHandler>(ref this.c8d62a22bab2f4164c50bf1d3935843b8, AddNewSecretCompletedEventLocalCurr + value, AddNewSecretCompletedEventLocalCurr);
                }
                while (((object)AddNewSecretCompletedEventLocal != (object)AddNewSecretCompletedEventLocalCurr));
            }
            remove {
                AddNewSecretCompletedEventHandler AddNewSecretCompletedEventLocal = this.c8d62a22bab2f4164c50bf1d3935843b8;
                AddNewSecretCompletedEventHandler AddNewSecretCompletedEventLocalCurr;
                do
                {
                    AddNewSecretCompletedEventLocalCurr = AddNewSecretCompletedEventLocal;
                    // Delegate.Remove matches from the end of the snapshot's list. From [A,B,C,B],
                    // removing B gives [A,B,C], leaving the earlier B in place.
                    AddNewSecretCompletedEventLocal = System.Threading.Interlocked.CompareExchange<AddNewSecretCompletedEventHandler>(ref this.c8d62a22bab2f4164c50bf1d3935843b8, ((AddNewSecretCompletedEventHandler)(System.Delegate.Remove(AddNewSecretCompletedEventLocalCurr, value))), AddNewSecretCompletedEventLocalCurr);
                }
                while (((object)AddNewSecretCompletedEventLocal != (object)AddNewSecretCompletedEventLocalCurr));
            }
        }
    }
}
