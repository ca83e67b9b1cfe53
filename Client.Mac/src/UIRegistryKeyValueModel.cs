using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A value of a remote registry key as a row of the values list; IsNew marks a row added but not yet written to
    /// the host.
    /// </summary>
    public class UIRegistryKeyValueModel : NSObject
    {
        public UIRegistryKeyValueModel(UIRegistryKeyValue registryKeyValue)
        {
            UIRegistryKeyValue = registryKeyValue;
        }

        public UIRegistryKeyValue UIRegistryKeyValue { get; }

        public bool IsNew { get; set; }

        public string Name => UIRegistryKeyValue.Name;

        private string editedName;

        /// <summary>
        /// The name the row shows: while a rename is edited, the edited name; the value keeps its
        /// own name until CommitNameChange.
        /// </summary>
        [Export("formattedName")]
        public string FormattedName
        {
            get => editedName ?? UIRegistryKeyValue.Name;
            set
            {
                WillChangeValue("formattedName");
                editedName = value;
                DidChangeValue("formattedName");
            }
        }

        public void CommitNameChange()
        {
            if (editedName != null)
            {
                UIRegistryKeyValue.Name = editedName;
                editedName = null;
            }
        }

        public void CancelNameChange()
        {
            WillChangeValue("formattedName");
            editedName = null;
            DidChangeValue("formattedName");
        }

        public void SetKeyValueType(RemoteRegistryKeyValueType type)
        {
            WillChangeValue("type");
            UIRegistryKeyValue.Type = type;
            DidChangeValue("type");
        }

        [Export("type")]
        public string Type => UIRegistryKeyValue.Type.ToString();

        [Export("data")]
        public string Data => UIRegistryKeyValue.Data?.ToString() ?? string.Empty;

        public void SetData(object data)
        {
            WillChangeValue("data");
            UIRegistryKeyValue.Data = data;
            DidChangeValue("data");
        }
    }
}
