/*
 * Base class for connectors. The Connect overload without a mode and the overload that takes a
 * window both pass into the abstract two-argument Connect, which subclasses implement.
 * ApplyOpenConnectionMode turns the requested mode into the connection's OpenEmbedded flag.
 * Subclasses can write session content to a temp file with a cleaned-up name and get back its
 * path.
 */
using System.IO;
using System.Text;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    public abstract class BaseConnector
    {
        public string Name => GetType().Name;

        /// <summary>
        /// Only External and Embedded change OpenEmbedded. Any other mode, such as Normal, keeps
        /// the connection's stored setting, and a null connection is ignored.
        /// </summary>
        public virtual void ApplyOpenConnectionMode(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection == null)
                return;

            switch (openConnectionMode)
            {
                case OpenConnectionMode.External:
                    connection.OpenEmbedded = false;
                    break;
                case OpenConnectionMode.Embedded:
                    connection.OpenEmbedded = true;
                    break;
            }
        }
        public abstract ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode);

        /// <summary>Opens the connection the normal way.</summary>
        public ConnectionResult Connect(Connection connection) => Connect(connection, OpenConnectionMode.Normal);

        /// <summary>
        /// The base version ignores undockedWindow and uses the two-argument Connect.
        /// </summary>
        public virtual ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode, IForm undockedWindow)
        {
            return this.Connect(connection, openConnectionMode);
        }

        /// <summary>
        /// Empty or null content returns null and writes nothing. Otherwise an existing file with
        /// the same name is overwritten, and the returned path is the combined one, not the full
        /// path. For example, "my/box" with ".rdp" gives "mybox.rdp" in the temp folder.
        /// </summary>
        protected static string CreateTempConnectionConfigurationFile(string content, string fileName, string fileExtension, Encoding encoding)
        {
            if (string.IsNullOrEmpty(content))
                return null;

            if (string.IsNullOrEmpty(fileName))
                fileName = "session";

            fileName = GetSafeFileName(fileName);
            fileName = FileUtils.Combine(Kernel.FileService.TempDirectory, fileName + fileExtension);

            File.WriteAllText(FileUtils.GetFullPath(fileName), content, encoding);

            return fileName;
        }

        /// <summary>
        /// Removes every character the platform bans in file names, so a name made only of such
        /// characters ends up empty.
        /// </summary>
        private static string GetSafeFileName(string fileName)
        {
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(invalidChar.ToString(), string.Empty);
            }

            return fileName;
        }
    }
}
