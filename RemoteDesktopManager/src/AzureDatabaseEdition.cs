using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Enum that describe the type of an Azure database
    /// </summary>
    public enum AzureDatabaseEdition
    {
        Basic,
        Standard,
        Premium
    }

    /// <summary>
    /// Enum that describe the service objective of a database
    /// </summary>
    public enum AzureDatabaseServiceObjective
    {
        Basic,
        S0,
        S1,
        S2,
        S3,
        P1,
        P2,
        P3
    }

    /// <summary>
    /// Enume that described the maximum size of a database
    /// </summary>
    public enum AzureDatabaseMaxSize
    {
        /// <summary>
        /// Values are ordinal positions, not sizes; insert new sizes only at the end.
        /// </summary>
        Size100MB,
        Size500MB,
        Size1GB,
        Size2GB,
        Size5GB,
        Size10GB,
        Size20GB,
        Size30GB,
        Size40GB,
        Size50GB,
        Size100GB,
        Size150GB,
        Size200GB,
        Size250GB,
        Size300GB,
        Size400GB,
        Size500GB,
        MaxSize500MB,
        MaxSize1GB,
        MaxSize2GB,
        MaxSize5GB,
        MaxSize10GB,
        MaxSize20GB,
        MaxSize30GB,
        MaxSize40GB,
        MaxSize50GB,
        MaxSize100GB,
        MaxSize150GB,
        MaxSize200GB,
        MaxSize250GB,
        MaxSize300GB,
        MaxSize400GB,
        MaxSize500GB,
        MaxSize100MB,
    }
}
