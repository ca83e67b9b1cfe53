using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the security provider lists show of any provider.
    /// </summary>
    public static class SecurityProviderExtensions
    {
        extension(ISecurityProvider provider)
        {
            /// <summary>
            /// The provider name in the user's language: a BaseSecurityProvider's own, else the translated Name.
            /// </summary>
            public string TranslatedName => provider is BaseSecurityProvider baseProvider ? baseProvider.TranslatedName : LocalizationManager.Source.GetTranslation(provider.Name);
        }
    }
}
