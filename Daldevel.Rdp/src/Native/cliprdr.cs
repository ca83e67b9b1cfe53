/*
 * Copies a native clipboard format list into managed CliprdrFormat objects and defines clipboard
 * feature settings. ToArray steps through the native array one struct size at a time. Each format
 * then takes its own heap copy of the name through the FormatName setter. That setter frees any
 * earlier copy before duplicating the new one, so each object holds at most one allocation, and
 * Dispose releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native
{
    public static class CliprdrExtensions
    {
        public static CliprdrFormat[] ToArray(this CLIPRDR_FORMAT_LIST formatList)
        {
            var array = new CliprdrFormat[formatList.numFormats];

            for (var i = 0; i < formatList.numFormats; i++)
            {
                // Element i is read at formats + i * sizeof(CLIPRDR_FORMAT). For example, if the
                // struct marshals to 16 bytes, element 2 is read at byte offset 32.
                var format = Marshal.PtrToStructure<CLIPRDR_FORMAT>(IntPtr.Add(formatList.formats, i * Marshal.SizeOf<CLIPRDR_FORMAT>()));
                array[i] = new CliprdrFormat(format.formatId);
                // The setter duplicates the native name, so the returned array does not rely on
                // the native list's name memory staying alive.
                array[i].FormatName = format.formatName;
            }

            return array;
        }
    }

    public class CliprdrFormat : IDisposable
    {
        private IntPtr formatName = IntPtr.Zero;

        public uint FormatId { get; private set; }

        public IntPtr FormatName
        {
            get => formatName;

            // Replacing a name frees the old copy first. Assigning IntPtr.Zero only frees, which
            // is how Dispose clears the name.
            set
            {
                if (this.formatName != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this.formatName);
                    this.formatName = IntPtr.Zero;
                }

                if (value != IntPtr.Zero)
                {
                    this.formatName = value.Strdup();
                }
            }
        }

        public CliprdrFormat(uint formatId)
        {
            this.FormatId = formatId;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            this.FormatName = IntPtr.Zero;
        }
    }

    /// <summary>
    /// This struct is read straight from native memory by PtrToStructure, so its field order and
    /// types must match the native layout.
    /// </summary>
    internal struct CLIPRDR_FORMAT
    {
        internal uint formatId;
        internal IntPtr formatName;

        internal CLIPRDR_FORMAT(uint formatId)
        {
            this.formatId = formatId;
            this.formatName = IntPtr.Zero;
        }
    }

    public class CliprdrSettings
    {
        public bool EnableManagedClipboard { get; set; } = true;

        /// <summary>
        /// Get-only, so plain text support cannot be turned off through this class.
        /// </summary>
        public bool SupportPlainText { get; } = true;

        public bool SupportUnicodeText { get; set; } = true;

        public bool SupportRichText { get; set; } = true;

        public bool SupportHtml { get; set; } = true;

        public bool SupportBitmap { get; set; } = true;

        public bool SupportFileTransfer { get; set; } = true;

        public bool SupportLargeFiles { get; set; } = true;

        public bool AutomatedRenderDetection { get; set; }

        public bool UseTransientPasteboardMarker { get; set; }

        public TimeSpan RenderTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public TimeSpan AutomatedRenderTimeout { get; set; } = TimeSpan.FromMilliseconds(250);

        public TimeSpan AutomatedRenderThreshold { get; set; } = TimeSpan.FromMilliseconds(100);
    }
}
