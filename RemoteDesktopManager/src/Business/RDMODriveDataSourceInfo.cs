/*
 * Holds a data source name, empty by default to match its DefaultValue; the one-argument
 * constructor stores the given name as is.
 */
using System;
namespace Daldevel.RemoteDesktopManager.Business
{
    public class RDMODriveDataSourceInfo
    {
        public RDMODriveDataSourceInfo()
        {
            this.Name = String.Empty;
        }

        public RDMODriveDataSourceInfo(string name)
        {
            this.Name = name;
        }

        [System.ComponentModel.DefaultValue("")]
        public string Name { get; set; }
    }
}
