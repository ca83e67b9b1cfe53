/*
 * Declares public completion events on a SOAP client proxy, each backed by its own delegate field,
 * and sends every subscribe and unsubscribe through one generic helper. The helper builds a new
 * invocation list with Delegate.Combine or Delegate.Remove and publishes it with
 * Interlocked.CompareExchange. If another thread changed the field in the meantime, it retries.
 * Concurrent adds and removes therefore need no lock and none of them is lost. Since delegates are
 * immutable, a reader that copies a field sees a consistent list even while it is being replaced.
 */
using System;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
     public partial class RDMServices : System.Web.Services.Protocols.SoapHttpClientProtocol
     {
          /// <summary>
          /// The subscribe flag chooses between appending value to the invocation list and taking
          /// it out. The double cast through object is needed because C# rejects a direct cast from
          /// a class-constrained type parameter to Delegate.
          /// </summary>
          private static void ChangeHandler<T>(ref T handler, T value, bool subscribe) where T : class {
               // The field is read once here. After that, each pass starts from the value that
               // CompareExchange reported, not from a fresh read.
               T current = handler;
               T previous;
               do {
                    previous = current;
                    // Combining with a null list returns value itself, so the first subscriber
                    // becomes the whole list. Removing the only remaining handler returns null,
                    // which leaves the field empty again. Removing a handler that isn't in the
                    // list returns previous unchanged. A null value also leaves the list as it is.
                    Delegate updated = subscribe
                         ? Delegate.Combine((Delegate)(object)previous, (Delegate)(object)value)
                         : Delegate.Remove((Delegate)(object)previous, (Delegate)(object)value);
                    // The new list is written only if the field still holds previous, and the call
                    // returns whatever the field held. Example: this thread reads null, another
                    // thread stores handler X, and this swap then fails and returns X. The loop
                    // then combines X with value, so neither subscription is dropped.
                    current = Interlocked.CompareExchange(ref handler, (T)(object)updated, previous);
               } while (current != previous);
          }

          /// <summary>
          /// Custom accessors replace the compiler's field-like ones. The add and remove of each
          /// event must name the same field, or unsubscribing would act on a different list than
          /// subscribing.
          /// </summary>
          public event DeleteHistoryCompletedEventHandler DeleteHistoryCompleted {
               add { ChangeHandler(ref this.ae, value, true); }
               remove { ChangeHandler(ref this.ae, value, false); }
          }

          public event DeleteHistory2CompletedEventHandler DeleteHistory2Completed {
               // Removing passes false, so Delegate.Remove takes out the last matching occurrence,
               // and a handler added twice needs two removals.
               add { ChangeHandler(ref this.af, value, true); }
               remove { ChangeHandler(ref this.af, value, false); }
          }

          public event DeleteUserInfoCompletedEventHandler DeleteUserInfoCompleted {
               add { ChangeHandler(ref this.ag, value, true); }
               remove { ChangeHandler(ref this.ag, value, false); }
          }

          public event DeleteUserLicenseCompletedEventHandler DeleteUserLicenseCompleted {
               add { ChangeHandler(ref this.ah, value, true); }
               remove { ChangeHandler(ref this.ah, value, false); }
          }

          public event ErrorTestCompletedEventHandler ErrorTestCompleted {
               add { ChangeHandler(ref this.ai, value, true); }
               remove { ChangeHandler(ref this.ai, value, false); }
          }

          public event ErrorTestThrowCompletedEventHandler ErrorTestThrowCompleted {
               add { ChangeHandler(ref this.aj, value, true); }
               remove { ChangeHandler(ref this.aj, value, false); }
          }

          public event GetAccountInfoCompletedEventHandler GetAccountInfoCompleted {
               add { ChangeHandler(ref this.ak, value, true); }
               remove { ChangeHandler(ref this.ak, value, false); }
          }

          public event GetAttachmentDocumentCompletedEventHandler GetAttachmentDocumentCompleted {
               add { ChangeHandler(ref this.al, value, true); }
               remove { ChangeHandler(ref this.al, value, false); }
          }

          public event GetAttachmentsCompletedEventHandler GetAttachmentsCompleted {
               add { ChangeHandler(ref this.am, value, true); }
               remove { ChangeHandler(ref this.am, value, false); }
          }

          public event GetBackupDataSourcesCompletedEventHandler GetBackupDataSourcesCompleted {
               add { ChangeHandler(ref this.an, value, true); }
               remove { ChangeHandler(ref this.an, value, false); }
          }

          public event GetBackupHistoryCompletedEventHandler GetBackupHistoryCompleted {
               add { ChangeHandler(ref this.ao, value, true); }
               remove { ChangeHandler(ref this.ao, value, false); }
          }

          public event GetConnectionCacheIDCompletedEventHandler GetConnectionCacheIDCompleted {
               add { ChangeHandler(ref this.ap, value, true); }
               remove { ChangeHandler(ref this.ap, value, false); }
          }

          /// <summary>
          /// This event has a field separate from GetConnectionCacheIDCompleted, so a handler on
          /// one does not receive completions meant for the other.
          /// </summary>
          public event GetConnectionCacheIDAndVersionCompletedEventHandler GetConnectionCacheIDAndVersionCompleted {
               add { ChangeHandler(ref this.aq, value, true); }
               remove { ChangeHandler(ref this.aq, value, false); }
          }

          public event GetConnectionOverridesHashCompletedEventHandler GetConnectionOverridesHashCompleted {
               add { ChangeHandler(ref this.ar, value, true); }
               remove { ChangeHandler(ref this.ar, value, false); }
          }

          public event GetConnectionsCompletedEventHandler GetConnectionsCompleted {
               add { ChangeHandler(ref this.at, value, true); }
               remove { ChangeHandler(ref this.at, value, false); }
          }

          public event GetConnectionsExCompletedEventHandler GetConnectionsExCompleted {
               add { ChangeHandler(ref this.au, value, true); }
               remove { ChangeHandler(ref this.au, value, false); }
          }

          public event GetCustomInstallerExeFileCompletedEventHandler GetCustomInstallerExeFileCompleted {
               add { ChangeHandler(ref this.av, value, true); }
               remove { ChangeHandler(ref this.av, value, false); }
          }

          public event GetCustomInstallerExeFileUrlCompletedEventHandler GetCustomInstallerExeFileUrlCompleted {
               add { ChangeHandler(ref this.aw, value, true); }
               remove { ChangeHandler(ref this.aw, value, false); }
          }

          public event GetCustomInstallerMsiFileCompletedEventHandler GetCustomInstallerMsiFileCompleted {
               add { ChangeHandler(ref this.ax, value, true); }
               remove { ChangeHandler(ref this.ax, value, false); }
          }

          public event GetCustomInstallerMsiFileUrlCompletedEventHandler GetCustomInstallerMsiFileUrlCompleted {
               add { ChangeHandler(ref this.ay, value, true); }
               remove { ChangeHandler(ref this.ay, value, false); }
          }

          public event GetCustomInstallersCompletedEventHandler GetCustomInstallersCompleted {
               add { ChangeHandler(ref this.az, value, true); }
               remove { ChangeHandler(ref this.az, value, false); }
          }

          /// <summary>
          /// The Pvm variants use fields of their own, apart from their plain counterparts, so each
          /// needs its own subscription.
          /// </summary>
          public event GetCustomInstallersPvmCompletedEventHandler GetCustomInstallersPvmCompleted {
               add { ChangeHandler(ref this.ba, value, true); }
               remove { ChangeHandler(ref this.ba, value, false); }
          }

          public event GetCustomInstallerTemplatesCompletedEventHandler GetCustomInstallerTemplatesCompleted {
               add { ChangeHandler(ref this.bb, value, true); }
               remove { ChangeHandler(ref this.bb, value, false); }
          }

          public event GetCustomInstallerTemplatesPvmCompletedEventHandler GetCustomInstallerTemplatesPvmCompleted {
               add { ChangeHandler(ref this.bc, value, true); }
               remove { ChangeHandler(ref this.bc, value, false); }
          }

          public event GetDataSourceDetailInfoCompletedEventHandler GetDataSourceDetailInfoCompleted {
               add { ChangeHandler(ref this.bd, value, true); }
               remove { ChangeHandler(ref this.bd, value, false); }
          }

          public event GetDataSourceInfoCompletedEventHandler GetDataSourceInfoCompleted {
               add { ChangeHandler(ref this.be, value, true); }
               remove { ChangeHandler(ref this.be, value, false); }
          }

          /// <summary>
          /// The same pattern holds here. Adding another event means declaring a new field and
          /// pairing both accessors with it.
          /// </summary>
          public event GetDataSourcesCompletedEventHandler GetDataSourcesCompleted {
               add { ChangeHandler(ref this.bf, value, true); }
               remove { ChangeHandler(ref this.bf, value, false); }
          }
     }
}
