/*
 * Provides file and folder browse dialogs by handing them to native panels through the UI service,
 * with each call marshalled through ThreadManager. The topLevel, title and suggested name
 * arguments are not used. BrowseFiles blocks its caller until the panel's callback reports a
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Daldevel.RemoteDesktopManager.Managers;
using DaldevelUIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class AvaloniaDialogService : BaseDialogService
    {
        public override async Task<IEnumerable<string>> BrowseFiles(TopLevel topLevel, string title, string suggestedFileName, IReadOnlyList<FilePickerFileType> filters = null, bool allowMultiple = false)
        {
            // Flattens the patterns of all filters into one extension list; null filters give an
            // empty list, which is passed on unchanged.
            var extensions = filters?
                .Where(filter => filter.Patterns != null)
                .SelectMany(filter => filter.Patterns ?? Array.Empty<string>())
                .ToArray() ?? Array.Empty<string>();

            using var autoResetEvent = new System.Threading.AutoResetEvent(false);
            string[] selectedFiles = null;

            ThreadManager.Invoke(() =>
            {
                DaldevelUIService.ShowOpenPanel(extensions, allowMultiple, files =>
                {
                    selectedFiles = files;
                    autoResetEvent.Set();
                });
            });

            // Blocks the calling thread synchronously until the panel callback sets the event;
            // nothing in the method is awaited.
            autoResetEvent.WaitOne();
            // A cancelled or empty selection yields a single empty string rather than an empty
            // sequence, so callers must check for that value.
            return selectedFiles != null && selectedFiles.Length > 0 ? selectedFiles : new[] { string.Empty };
        }

        /// <summary>
        /// InvokeAndReturn runs the folder panel synchronously, and the result is wrapped in an
        /// already completed task.
        /// </summary>
        public override Task<string> BrowseFolders(TopLevel topLevel, string title, Uri suggestedStartLocation = null)
            => Task.FromResult(ThreadManager.InvokeAndReturn(() => DaldevelUIService.ShowSelectFolder(suggestedStartLocation?.LocalPath)));
    }
}
