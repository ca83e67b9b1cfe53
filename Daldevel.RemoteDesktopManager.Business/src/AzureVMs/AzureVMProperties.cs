/*
 * Data classes that form a tree for an Azure virtual machine's properties. The tree covers
 * hardware size, storage (image and OS disk), the OS profile with its Windows configuration and
 * patch settings, network interfaces, diagnostics and extra capabilities. They hold no logic.
 * Strings start empty, booleans start false and every nested profile is nullable. Code reading a
 * value such as the VM size must therefore null-check each level on the way down.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.AzureVMs
{
    public class AzureVMProperties
    {
        public AzureVMAdditionalCapabilities? AdditionalCapabilities { get; set; }
        public AzureVMDiagnosticsProfile? DiagnosticsProfile { get; set; }
        public AzureVMHardwareProfile? HardwareProfile { get; set; }
        public string LicenseType { get; set; } = string.Empty;
        public AzureVMNetworkProfile? NetworkProfile { get; set; }
        public AzureVMOSProfile? OSProfile { get; set; }
        public string ProvisioningState { get; set; } = string.Empty;
        public AzureVMStorageProfile? StorageProfile { get; set; }
        /// <summary>
        /// A DateTime is a value type, so it cannot be null. If never set it holds
        /// DateTime.MinValue, which cannot be told apart from a real creation time by a null check.
        /// </summary>
        public DateTime TimeCreated { get; set; }
        public string VmId { get; set; } = string.Empty;

        public AzureVMProperties()
        {
        }
    }

    /// <summary>
    /// VmSize is an empty string until set.
    /// </summary>
    public class AzureVMHardwareProfile
    {
        public string VmSize { get; set; } = string.Empty;

        public AzureVMHardwareProfile()
        {
        }
    }

    /// <summary>
    /// HibernationEnabled defaults to false when never set.
    /// </summary>
    public class AzureVMAdditionalCapabilities
    {
        public bool HibernationEnabled { get; set; }

        public AzureVMAdditionalCapabilities()
        {
        }
    }

    public class AzureVMStorageProfile
    {
        /// <summary>
        /// Data disks are kept as untyped objects. The list is null unless assigned.
        /// </summary>
        public List<object>? DataDisks { get; set; }
        public AzureVMImageReference? ImageReference { get; set; }
        public AzureVMOSDisk? OsDisk { get; set; }
        public string DiskControllerType { get; set; } = string.Empty;

        public AzureVMStorageProfile()
        {

        }
    }

    /// <summary>
    /// All five image fields are strings that start empty. This class has no properties of a
    /// reference or nullable type.
    /// </summary>
    public class AzureVMImageReference
    {
        public AzureVMImageReference()
        {
        }

        public string ExactVersion { get; set; } = string.Empty;
        public string Offer { get; set; } = string.Empty;
        public string Publisher { get; set; } = string.Empty;
        public string Sku { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
    }

    /// <summary>
    /// Carries only the Id of the managed disk.
    /// </summary>
    public class AzureVMManagedDisk
    {
        public string Id { get; set; } = string.Empty;

        public AzureVMManagedDisk()
        {
        }
    }

    /// <summary>
    /// Both booleans default to false. Secrets are untyped objects, and WindowsConfiguration stays
    /// null unless assigned.
    /// </summary>
    public class AzureVMOSProfile
    {
        public bool AllowExtensionOperations { get; set; }
        public string AdminUsername { get; set; } = string.Empty;
        public string ComputerName { get; set; } = string.Empty;
        public bool RequireGuestProvisionSignal { get; set; }
        public List<object>? Secrets { get; set; }
        public AzureVMWindowsConfiguration? WindowsConfiguration { get; set; }

        public AzureVMOSProfile()
        {
        }
    }

    /// <summary>
    /// All three flags default to false when never set. PatchSettings is nullable.
    /// </summary>
    public class AzureVMWindowsConfiguration
    {
        public bool EnableAutomaticUpdates { get; set; }
        public bool EnableVMAgentPlatformUpdates { get; set; }
        public AzureVMPatchSettings? PatchSettings { get; set; }
        public bool ProvisionVMAgent { get; set; }

        public AzureVMWindowsConfiguration()
        {
        }
    }

    /// <summary>
    /// Both modes are kept as plain strings that start empty.
    /// </summary>
    public class AzureVMPatchSettings
    {
        public string AssessmentMode { get; set; } = string.Empty;
        public string PatchMode { get; set; } = string.Empty;

        public AzureVMPatchSettings()
        {
        }
    }

    /// <summary>
    /// The list is null until assigned, so an empty list and a missing list are different cases.
    /// </summary>
    public class AzureVMNetworkProfile
    {
        public List<AzureVMNetworkInterface>? NetworkInterfaces { get; set; }

        public AzureVMNetworkProfile()
        {
        }
    }
}
