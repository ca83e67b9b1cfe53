using System;
using AppKit;

namespace Client
{
    public partial class LucidAuthenticationViewController
    {
        /// <summary>
        /// The diagnostic button (AwakeFromNib attaches it, CloseWindow detaches it): shows the lines logged so far
        /// in the diagnostic panel, and opens or closes the panel (OnAnimationDiagnostic).
        /// </summary>
        private void Diagnostic_Activated(object sender, EventArgs e)
        {
            if (diagnosticTextView != null)
            {
                diagnosticTextView.Value = string.Join(Environment.NewLine, _diagnostics);
            }

            NSAnimationContext.RunAnimation(OnAnimationDiagnostic);
        }
    }
}
