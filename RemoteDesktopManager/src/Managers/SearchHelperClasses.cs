/*
 * Search descriptors that each tell a text search which value of a Connection to match, one class
 * per SearchItemType. Each constructor sets the SearchItemType it stands for, and each GetText
 * override returns the text to test for that connection. The OS and URL descriptors also offer a
 * static list of existing values, built from ConnectionManager.Connections, for filling a combo
 * box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class SearchOSDescriptor : SearchTextDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchOSDescriptor()
        {
            SearchItemType = SearchItemType.OS;
        }

        /// <summary>
        /// Scans every connection and keeps each non-empty OS once, so two connections with
        /// "Windows" give one item and a null or empty OS gives none. The duplicate check uses
        /// List.Contains, which compares strings exactly, so "windows" and "Windows" both appear.
        /// The list is sorted before it is returned, and it is empty when no connection has an OS.
        /// </summary>
        public static string[] GetComboBoxContent()
        {
            List<string> items = new List<string>();
            foreach (Connection connection in ConnectionManager.Connections)
            {
                if (!items.Contains(connection.MetaInformation.OS) && !string.IsNullOrEmpty(connection.MetaInformation.OS))
                {
                    items.Add(connection.MetaInformation.OS);                
                }
            }
            items.Sort();
            return items.ToArray();
        }

        protected override string GetText(Connection connection)
        {
            return connection.MetaInformation.OS;
        }
    }

    public class SearchSerialNumberDescriptor : SearchTextDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchSerialNumberDescriptor()
        {
            SearchItemType = SearchItemType.SerialNumber;
        }

        protected override string GetText(Connection connection)
        {
                // A Software connection with serials returns both values joined by a newline, so a
                // search can match either one. For example, serials "ABC" and serial number "123"
                // give "ABC" + newline + "123". Other connections, or a Software one without
                // serials, give only the meta serial number.
                if (connection.ConnectionType == ConnectionType.Software && !string.IsNullOrEmpty(connection.DataEntry.SoftwareSerials)
                    )
                {
                    return connection.DataEntry.SoftwareSerials + Environment.NewLine + connection.MetaInformation.SerialNumber;
                }
                return connection.MetaInformation.SerialNumber;
        }
    }

    public class SearchSoftwareDescriptor : SearchTextDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchSoftwareDescriptor()
        {
            SearchItemType = SearchItemType.Software;
        }

        protected override string GetText(Connection connection)
        {
            return connection.MetaInformation.Softwares;
        }
    }

    public class SearchStatusDescriptor : SearchTextDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchStatusDescriptor()
        {
            SearchItemType = SearchItemType.Status;
        }

        protected override string GetText(Connection connection)
        {
            // Status is matched by the name that ToString gives the behavior enum value, not by a
            // stored text field.
            return ConnectionStatusManager.GetConnectionStatusBehavior(connection).ToString();
        }
    }

    public class SearchUrlDescriptor : SearchTextDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchUrlDescriptor()
        {
            SearchItemType = SearchItemType.Url;
        }

        /// <summary>
        /// Builds the same kind of list as the OS version, from each connection's HostUrl: each
        /// value appears once, null or empty values are skipped, and the result is sorted.
        /// </summary>
        public static string[] GetComboBoxContent()
        {
            List<string> items = new List<string>();
            foreach (Connection connection in ConnectionManager.Connections)
            {
                if (!items.Contains(connection.HostUrl) && !string.IsNullOrEmpty(connection.HostUrl))
                {
                    items.Add(connection.HostUrl);                   
                }
            }
            items.Sort();
            return items.ToArray();
        }

        protected override string GetText(Connection connection)
        {
            return connection.HostUrl;
        }
    }

    public class SearchUsernameDescriptor : SearchTextDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchUsernameDescriptor()
        {
            SearchItemType = SearchItemType.UserName;
        }

        protected override string GetText(Connection connection)
        {
            return ConnectionTypeManager.GetHostUserName(connection, false);
        }
    }

    public class SearchVersionDescriptor : SearchTextDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchVersionDescriptor()
        {
            SearchItemType = SearchItemType.Version;
        }

        protected override string GetText(Connection connection)
        {
            return connection.MetaInformation.Version;
        }
    }
}
