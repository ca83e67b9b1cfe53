/*
 * Writes a PDF to a temporary file and prints it through the GTK print dialog, deleting the file
 * once printing ends or fails. PrintAsync owns the file. SendPrintJobAsync runs all GTK work on
 * the main loop through Application.Invoke. A TaskCompletionSource carries the outcome back to the
 * awaiting caller, and the cancellation token is tied to whichever dialog is currently open.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Presents the native GTK print dialog for a complete PDF document.
    ///
    /// GTK needs an explicit source before <c>PrintJob.Send</c>. The document is first materialised
    /// in a private temporary file, then handed to GTK via
    /// <c>gtk_print_job_set_source_file</c>. Requiring AcceptsPdf rejects non-PDF destinations.
    /// </summary>
    internal static class LinuxPdfPrintService
    {
        public static async Task PrintAsync(byte[] pdf, string title, CancellationToken cancellationToken)
        {
            var path = Path.Combine(Path.GetTempPath(), $"rdm-print-{Guid.NewGuid():N}.pdf");
            try
            {
                // CreateNew fails rather than overwrite an existing file; the Unix mode limits
                // access to the owner, and FileShare.None blocks other opens while writing.
                await using (var stream = new FileStream(path, new FileStreamOptions
                {
                    Mode = FileMode.CreateNew,
                    Access = FileAccess.Write,
                    Share = FileShare.None,
                    Options = FileOptions.Asynchronous,
                    UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite
                }))
                {
                    await stream.WriteAsync(pdf, cancellationToken);
                }
                // The print job is awaited in full before the finally block deletes the file,
                // because GTK reads the source file while the job is being sent.
                await SendPrintJobAsync(path, title, cancellationToken);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static async Task SendPrintJobAsync(string path, string title, CancellationToken cancellationToken)
        {
            // RunContinuationsAsynchronously keeps the caller's continuation from running inline
            // on the GTK thread when the result is set inside a GTK callback.
            var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Gtk.PrintUnixDialog? activeDialog = null;
            // Cancellation is marshalled to the GTK thread and answers any open dialog with
            // Cancel, which ends Run; if no dialog is open, nothing happens.
            using var cancelRegistration = cancellationToken.Register(() =>
            {
                Gtk.Application.Invoke(delegate
                {
                    (activeDialog as Gtk.Dialog)?.Respond(Gtk.ResponseType.Cancel);
                });
            });

            Gtk.Application.Invoke(delegate
            {
                try
                {
                    // A token already cancelled before the dialog opens faults the task with
                    // OperationCanceledException through the outer catch.
                    cancellationToken.ThrowIfCancellationRequested();

                    using var dialog = new Gtk.PrintUnixDialog(UIResources.lblPrint, null);
                    activeDialog = dialog;
                    var response = (Gtk.ResponseType)dialog.Run();
                    activeDialog = null;
                    // Only Ok prints; closing, Cancel or cancellation while the dialog was open
                    // completes without error.
                    if (response != Gtk.ResponseType.Ok || cancellationToken.IsCancellationRequested)
                    {
                        completion.TrySetResult();
                        return;
                    }

                    var printer = dialog.SelectedPrinter;
                    // A missing printer or one that cannot take PDF throws, and the outer catch
                    // turns that into a faulted task.
                    if (printer is null || !printer.AcceptsPdf)
                    {
                        throw new InvalidOperationException(
                            string.Format(MsgResources.FileFormatNotSupported, ".pdf"));
                    }

                    var job = new Gtk.PrintJob(
                        title,
                        printer,
                        dialog.Settings ?? new Gtk.PrintSettings(),
                        dialog.PageSetup ?? new Gtk.PageSetup());
                    try
                    {
                        if (!job.SetSourceFile(path))
                            throw new IOException(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);

                        dialog.Destroy();
                        // A zero error pointer means success. The callback disposes the job
                        // itself, so the catch below disposes it only when setup fails.
                        job.Send((_, _, error) =>
                        {
                            try
                            {
                                if (error == IntPtr.Zero)
                                    completion.TrySetResult();
                                else
                                    completion.TrySetException(new IOException(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation));
                            }
                            catch (Exception ex)
                            {
                                completion.TrySetException(ex);
                            }
                            finally
                            {
                                job.Dispose();
                            }
                        });
                    }
                    catch
                    {
                        job.Dispose();
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Clearing the field stops a later cancellation from responding to a dialog
                    // that has already been disposed.
                    activeDialog = null;
                    completion.TrySetException(ex);
                }
            });

            // Any error raised on the GTK thread surfaces here and reaches PrintAsync, whose
            // finally block still deletes the file.
            await completion.Task;
        }
    }
}
