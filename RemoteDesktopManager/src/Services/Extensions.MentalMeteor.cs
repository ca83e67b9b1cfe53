using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Security;
using Core;
using Daldevel.Drawing;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Microsoft.Data.Sqlite;

namespace Daldevel.RemoteDesktopManager.Services
{
    public static class Extensions
    {
        public static void ChangePassword(this SqliteConnection sqliteConnection, string secretString)
        {
            using (DbCommand command = sqliteConnection.CreateCommand())
            {
                command.CommandText = "PRAGMA rekey = " + QuoteLiteral(sqliteConnection, secretString);
                command.ExecuteNonQuery();
            }
        }

        public static void SetPassword(this SqliteConnection sqliteConnection, string secretString)
        {
            using (DbCommand command = sqliteConnection.CreateCommand())
            {
                command.CommandText = "PRAGMA key = " + QuoteLiteral(sqliteConnection, secretString);
                command.ExecuteNonQuery();
            }
        }

        private static string QuoteLiteral(SqliteConnection sqliteConnection, string value)
        {
            using (SqliteCommand quoteCommand = sqliteConnection.CreateCommand())
            {
                // The value is bound as a parameter rather than concatenated, so SQLite's quote
                // function formats it. The result comes back as a single scalar string.
                quoteCommand.CommandText = "SELECT quote($value);";
                quoteCommand.Parameters.AddWithValue("$value", value);
                return (string)quoteCommand.ExecuteScalar();
            }
        }

        public static void Navigate(this WebView browser, string address)
        {
            browser.LoadUrl(address);
        }

        public static byte[] ToByteArray(this Image image)
        {
            if (image == null)
            {
                // A missing image, or one without a native bitmap, gives a zero-length array
                // rather than null.
                return new byte[0];
            }

            Bitmap bitmap = image.NativeImage;
            if (bitmap == null)
            {
                return new byte[0];
            }

            using (var memoryStream = new MemoryStream())
            {
                // PNG is lossless, so the quality argument of 100 does not change the output.
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, memoryStream);
                return memoryStream.ToArray();
            }
        }

        public static Bitmap ToNativeImage(this Image image)
        {
            if (image == null)
            {
                return null;
            }

            return image.NativeImage;
        }

        public static Core.DataTable ToPortableDataTable(this System.Data.DataTable dataTable)
        {
            if (dataTable == null)
            {
                return null;
            }

            Core.DataTable portableDataTable = new Core.DataTable();

            foreach (System.Data.DataColumn dataColumn in dataTable.Columns)
            {
                // Columns are added in source order with their names and types, so each row's
                // ItemArray values line up by position when added below.
                portableDataTable.Columns.Add(dataColumn.ColumnName, dataColumn.DataType);
            }

            foreach (System.Data.DataRow dataRow in dataTable.Rows)
            {
                portableDataTable.Rows.Add(dataRow.ItemArray);
            }

            return portableDataTable;
        }

        public static ProxyType ToProtocolsProxyType(this ProxyTunnelType proxyType)
        {
            switch (proxyType)
            {
                case ProxyTunnelType.HTTP: return ProxyType.PROXY_TYPE_HTTP;
                case ProxyTunnelType.SOCKS4: return ProxyType.PROXY_TYPE_SOCKS4;
                case ProxyTunnelType.SOCKS5: return ProxyType.PROXY_TYPE_SOCKS5;
                // Any other tunnel type maps to no proxy.
                default: return ProxyType.PROXY_TYPE_NONE;
            }
        }

        public static SecretString ToSecretString(this SecureString secureString)
        {
            return StringUtils.FromSecureString(secureString).ToSecretString();
        }

        public static SecretString ToSecretString(this String plainString)
        {
            return SecretStringUtils.FromString(plainString);
        }
    }
}
