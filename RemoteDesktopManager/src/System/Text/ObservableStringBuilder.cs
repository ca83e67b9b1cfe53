/*
 * Wraps a StringBuilder and raises ValueChanged after each Append, AppendLine or Clear unless
 * DisableEvents is true, logging any exception a handler throws instead of passing it to the
 * caller.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace System.Text
{
    public class ObservableStringBuilder
    {
        public ObservableStringBuilder()
        {
            StringBuilder = new StringBuilder();
        }

        public event EventHandler ValueChanged;

        public bool DisableEvents { get; set; }

        /// <summary>
        /// Edits made directly on this builder bypass the wrapper methods and raise no event.
        /// </summary>
        public StringBuilder StringBuilder { get; private set; }

        public void Append(string value)
        {
            StringBuilder.Append(value);
            InvokeValueChanged();
        }

        public void AppendLine(string value)
        {
            StringBuilder.AppendLine(value);
            InvokeValueChanged();
        }

        public void Clear()
        {
            StringBuilder.Clear();
            InvokeValueChanged();
        }

        private void InvokeValueChanged()
        {
            try
            {
                // With DisableEvents set, the text still changes but subscribers are not told.
                if (ValueChanged != null && DisableEvents == false)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }
    }
}
