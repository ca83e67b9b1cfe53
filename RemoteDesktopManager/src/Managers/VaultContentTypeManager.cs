/*
 * Keeps the five vault content type descriptors, loaded once when the class is first used, and
 * works out which content type applies. Find looks up a descriptor and treats None as Everything.
 * GetVaultContentType takes the value from the repository settings or the root connection,
 * depending on the data source, and falls back to Everything when no specific type is set.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class VaultContentTypeManager
{
    private static readonly List<VaultContentTypeDescriptor> descriptors = new();

    /// <summary>
    /// A new array is built on each read, so callers cannot change the list itself.
    /// </summary>
    public static VaultContentTypeDescriptor[] Descriptors => descriptors.ToArray();

    static VaultContentTypeManager()
    {
        Load();
    }

    public static VaultContentTypeDescriptor Find(VaultContentType vaultContentType)
    {
        if (vaultContentType == VaultContentType.None)
        {
            vaultContentType = VaultContentType.Everything;
        }

        // Null is returned when no descriptor has the requested type.
        return descriptors.FirstOrDefault(descriptor => descriptor.VaultContentType == vaultContentType);
    }

    public static VaultContentType GetVaultContentType(ConnectionEngine engine)
    {
        // A null engine means the current UI engine is used.
        engine ??= EngineCurrencyManager.CurrentUIEngine;

        if (engine.IsGlobal)
        {
            return VaultContentType.Everything;
        }

        // Data sources without content type support in repository settings take it from the root
        // connection, and None there falls back to Everything.
        if (!engine.DataSource.SupportVaultContentTypeInRepositorySettings)
        {
            if (engine.RootConnection.ContentType != VaultContentType.None)
            {
                return engine.RootConnection.ContentType;
            }

            return VaultContentType.Everything;
        }


        RepositorySettings repositorySettings = engine.Repository.RepositorySettings;

        // The pattern requires a value that is present and not None; a null setting or None both
        // give Everything.
        if (repositorySettings is {VaultContentType: not null} and {VaultContentType: not VaultContentType.None})
        {
            return repositorySettings.VaultContentType.Value;
        }

        return VaultContentType.Everything;
    }

    private static void Load()
    {
        // Adding order sets the order of Descriptors and which descriptor Find returns first for a
        // type.
        descriptors.Add(new VaultContentTypeEverythingDescriptor());
        descriptors.Add(new VaultContentTypeSecretsDescriptor());
        descriptors.Add(new VaultContentTypeCredentialsDescriptor());
        descriptors.Add(new VaultContentTypeBusinessInformationDescriptor());
        descriptors.Add(new VaultContentTypePAMDescriptor());
    }
}
