/*
 * Result of prompting for in-memory credential fields: the dialog result and the entered fields
 * keyed by Guid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface IPromptInMemoryFieldsResult
    {
        Dictionary<Guid, InMemoryCredentialField> Fields { get; }
        DialogResult Result { get; }
    }
}
