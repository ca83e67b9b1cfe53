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

        [Export("formattedName")]
        public string FormattedName
        {
            get => UIRegistryKeyValue.Name;
            set
            {
                WillChangeValue("formattedName");
                UIRegistryKeyValue.Name = value;
                DidChangeValue("formattedName");
            }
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
