/*
 * Hands out the loaded option sets and their save calls, all held by Kernel.OptionService. The
 * options come in four parts: the main options plus the encryption, extension and sensitive ones.
 * Each part is saved by its own call, and SaveAllOptions runs the four in a fixed order.
 * DuoAutoCapability and OptionsLoaded can also be set here, writing straight through to the
 * service.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static class OptionManager
    {
        internal static DuoCapability DuoAutoCapability
        {
            get => Kernel.OptionService.DuoAutoCapability;
            set => Kernel.OptionService.DuoAutoCapability = value;
        }

        internal static OptionEncryption OptionEncryption => Kernel.OptionService.OptionEncryption;

        internal static OptionExtension OptionExtension => Kernel.OptionService.OptionExtension;

        internal static IOption Options => Kernel.OptionService.Options;

        internal static OptionSensitive OptionSensitive => Kernel.OptionService.OptionSensitive;

        /// <summary>
        /// Writable, so callers can mark the options as loaded or not; the flag itself lives in the
        /// service.
        /// </summary>
        internal static bool OptionsLoaded { get => Kernel.OptionService.OptionsLoaded; set => Kernel.OptionService.OptionsLoaded = value; }

        internal static void AddBeforeSaveAllOptionExtension(EventHandler beforeSaveAllOptionExtension) => Kernel.OptionService.AddBeforeSaveAllOptionExtension(beforeSaveAllOptionExtension);

        internal static void BackupCurrentOptionFileName() => Kernel.OptionService.BackupCurrentOptionFileName();

        internal static void ClearLocalLicenseToken() => Kernel.OptionService.ClearLocalLicenseToken();

        internal static void SetDataSourceToDefault(Guid datasourceID) => Kernel.OptionService.SetDataSourceToDefault(datasourceID);

        internal static void LoadDefaultOption() => Kernel.OptionService.LoadDefaultOption();

        /// <summary>
        /// forceSave defaults to false, and SaveAllOptions calls it that way.
        /// </summary>
        internal static void SaveOptions(bool forceSave = false) => Kernel.OptionService.SaveOptions(forceSave);

        internal static void SaveOptionsEncryption() => Kernel.OptionService.SaveOptionsEncryption();

        internal static void SaveOptionExtension() => Kernel.OptionService.SaveOptionExtension();

        internal static void SaveOptionsSensitive() => Kernel.OptionService.SaveOptionsSensitive();

        /// <summary>
        /// Saves the options and their encryption, extension and sensitive parts.
        /// </summary>
        internal static void SaveAllOptions()
        {
            // SaveOptions runs first, with forceSave left false. Nothing here catches exceptions,
            // so a failure in any call stops the calls after it.
            SaveOptions();
            SaveOptionsEncryption();
            SaveOptionExtension();
            SaveOptionsSensitive();
        }
    }
}
