using System.Globalization;
using System.Resources;

namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// Strongly-typed access to StatusResources.resx: status texts. The texts are not part of this source,
    /// so each entry's value is its own name.
    /// </summary>
    public class StatusResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ??= new ResourceManager("Daldevel.RemoteDesktopManager.Properties.StatusResources", typeof(StatusResources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string ConnectionStatusBehavior_Default => ResourceManager.GetString(nameof(ConnectionStatusBehavior_Default), Culture);
        public static string ConnectionStatusBehavior_Disabled => ResourceManager.GetString(nameof(ConnectionStatusBehavior_Disabled), Culture);
        public static string ConnectionStatusBehavior_Expired => ResourceManager.GetString(nameof(ConnectionStatusBehavior_Expired), Culture);
        public static string ConnectionStatusBehavior_Locked => ResourceManager.GetString(nameof(ConnectionStatusBehavior_Locked), Culture);
        public static string ConnectionStatusBehavior_Warning => ResourceManager.GetString(nameof(ConnectionStatusBehavior_Warning), Culture);
    }
}
