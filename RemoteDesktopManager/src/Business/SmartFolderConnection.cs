/*
 * Holds the search settings of a smart folder: a name, tags, a PowerShell command, a search mode,
 * and flags for requiring all tags and showing sub-connections. TagsToSearch is the only property
 * with a custom setter. Every assignment to it, the constructor's included, passes through
 * StringUtils.ReplaceXmlLine before being stored.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SmartFolderConnection : BaseConnection
    {
        private string tagsToSearch;

        public SmartFolderConnection()
        {
            NameToSearch = string.Empty;
            TagsToSearch = string.Empty;
            PowerShellCommand = string.Empty;
        }
        [DefaultValue("")]
        public string NameToSearch { get; set; }
        [DefaultValue("")]
        public string PowerShellCommand { get; set; }
        [DefaultValue(SmartFolderSearchMode.Default)]
        public SmartFolderSearchMode SmartFolderSearchMode { get; set; }
        [DefaultValue(false)]
        public bool RequireAllTags { get; set; }
        [DefaultValue(true)]
        public bool ShowSubConnections { get; set; } = true;
        [DefaultValue("")]
        public string TagsToSearch
        {
            get
            {
                return tagsToSearch;
            }
            set
            {
                // The getter returns the result of this call, not the assigned text, so a read
                // after a write yields ReplaceXmlLine's output.
                tagsToSearch = StringUtils.ReplaceXmlLine(value);
            }
        }
        public SmartFolderConnection ShallowCopy()
        {
            SmartFolderConnection connection = (SmartFolderConnection)this.MemberwiseClone();
            return connection;
        }
    }
}
