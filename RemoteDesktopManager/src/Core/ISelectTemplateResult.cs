/*
 * Template choice outcome: the dialog result, a template ID string, an array of Guid template IDs,
 * and whether to use credentials from the template.
 */
using System;
using System.Windows.Forms;

namespace Core
{
    public interface ISelectTemplateResult
    {
        DialogResult Result { get; }
        string TemplateId { get; }
        Guid[] TemplateIds { get; }
        bool UseCredentialsFromTemplate { get; }
    }
}
