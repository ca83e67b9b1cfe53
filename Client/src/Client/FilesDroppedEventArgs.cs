/*
 * Carries the paths of files dropped onto a view to the event's handlers.
 */
using System;

namespace Client
{
    public class FilesDroppedEventArgs : EventArgs
    {
        public FilesDroppedEventArgs(string[] filePaths)
        {
            this.FilePaths = filePaths;
        }

        public string[] FilePaths { get; }
    }
}
