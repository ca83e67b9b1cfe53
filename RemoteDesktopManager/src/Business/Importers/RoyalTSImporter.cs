/*
 * Turns a Royal TS session document, read from a file path or from XML text, into an array of this
 * program's RDP connections. Both public Import entry points hand the deserialized RTSDocument to
 * the private Import, which checks the document's protection level, walks every category and its
 * connections, and maps each through ConvertToConnection. Saved passwords go through Decrypt,
 * which rebuilds the cipher from the salt stored in the first bytes of the encoded value. Problems
 * are reported through UIService dialogs and end in an empty array or null rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public static class RoyalTSImporter
    {
        /// <summary>
        /// Fixed password passed to Decrypt for every saved connection password; the file itself
        /// supplies only the salt.
        /// </summary>
        private const string DefaultPassword = "<default-password>";

        /// <summary>
        /// Expects Base64 text whose first 8 decoded bytes are the salt and the rest the
        /// ciphertext; empty input, bad Base64, fewer than 8 bytes, a wrong password or padding
        /// errors all end in string.Empty.
        /// </summary>
        public static string Decrypt(string encryptedValue, string password)
        {
            try
            {
                if (string.IsNullOrEmpty(encryptedValue))
                {
                    return string.Empty;
                }

                string result;

                byte[] rawData = GetRawData(encryptedValue);

                using (MemoryStream stream = new MemoryStream())
                {
                    // The key comes from PBKDF2 over the password and salt with SHA-1 and 1000
                    // iterations, and decryption uses that Rijndael's default mode and padding.
                    using (CryptoStream cryptoStream = new CryptoStream(stream, GetRijndaelWith(new Rfc2898DeriveBytes(password, GetSalt(rawData), 1000, HashAlgorithmName.SHA1)).CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        // Skips the 8 salt bytes so only the ciphertext is decrypted.
                        cryptoStream.Write(rawData, 8, rawData.Length - 8);
                        // Closing flushes the final padded block into the memory stream; reading
                        // it before this would lose the tail of the plaintext.
                        cryptoStream.Close();

                        result = Encoding.UTF8.GetString(stream.ToArray());
                    }
                }
                
                return result;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Shows an error and returns an empty array when the file is missing; otherwise the loaded
        /// document goes through the same checks as ImportFromFileContent.
        /// </summary>
        public static Connection[] Import(string fileName)
        {
            if (!File.Exists(fileName))
            {
                UIService.ShowErrorMessage(MsgResources.UnableToFindTheRoyalTSSessionList, false);
                return new Connection[0];
            }

            return Import(SerializationManager.LoadObjectFromFile<RTSDocument>(fileName, true));
        }
        
        public static Connection[] ImportFromFileContent(string fileContent)
        {
            if (string.IsNullOrEmpty(fileContent))
            {
                UIService.ShowErrorMessage(MsgResources.UnableToFindTheRoyalTSSessionList, false);
                return new Connection[0];
            }
            
            return Import(SerializationManager.LoadObjectFromString<RTSDocument>(fileContent, true));
        }

        /// <summary>
        /// Every connection becomes an RDPConfigured connection; boolean fields are Royal TS
        /// strings compared against "true", and several are inverted because the two programs name
        /// the options the opposite way round.
        /// </summary>
        private static Connection ConvertToConnection(RTSDocumentCategoriesRTSCategoryConnectionsRTSConnection connectionTS)
        {
            Connection result = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false, true, null);
            result.Name = connectionTS.ConnectionName;
            
            result.Url = connectionTS.Host;
            // Appends a non-default port, so host "srv" with port "3390" gives "srv:3390", while
            // port "3389" or an empty port leaves "srv".
            if (!string.IsNullOrEmpty(connectionTS.RdpPort) && connectionTS.RdpPort != "3389")
            {
                result.Url = result.Url + ":" + connectionTS.RdpPort;
            }
            
            result.MetaInformation.MAC = connectionTS.PhysicalAddress;

            result.Description = connectionTS.Description;
            
            result.RDP.UserName = connectionTS.User;
            result.RDP.Domain = connectionTS.Domain;
            
            if (!string.IsNullOrEmpty(connectionTS.SavedPassword))
            {
                result.RDP.Password = Decrypt(connectionTS.SavedPassword, DefaultPassword);
            }
            
            result.ScreenColor = ToScreenColor(connectionTS.ColorDepth);
            
            
            // AutoExpand means full screen; otherwise the stored width and height are used, each
            // turning into 0 when it cannot be parsed.
            if (IsTrue(connectionTS.AutoExpand))
            {
                result.ScreenSize = ScreenSize.FullScreen;
                result.RDP.ScreenSizingMode = RDPScreenSizingMode.SmartReconnect;
            }
            else
            {
                result.ScreenSize = ScreenSize.Custom;
                result.RDP.CustomWidth = ToInt(connectionTS.DesktopWidth);
                result.RDP.CustomHeight = ToInt(connectionTS.DesktopHeight);
            }

            // This runs after the AutoExpand branch, so SmartSize true replaces the SmartReconnect mode
            // set there with SmartSizing.
            result.RDP.ScreenSizingMode = IsTrue(connectionTS.SmartSize) ? RDPScreenSizingMode.SmartSizing : result.RDP.ScreenSizingMode;
            
            result.OpenEmbedded = !IsTrue(connectionTS.ExternalWindow);
            result.DisableBitmapCache = !IsTrue(connectionTS.BitmapCaching);

            result.UsesHardDrives = IsTrue(connectionTS.RedirectDisks);
            result.UsesSerialPorts = IsTrue(connectionTS.RedirectPorts);
            result.UsesPrinters = IsTrue(connectionTS.RedirectPrinters);
            result.UsesSmartDevices = IsTrue(connectionTS.RedirectSmartCard);

            result.Console = IsTrue(connectionTS.ConnectToConsole);

            // Windows key combinations go to the remote computer only when EnableWindowsKeys is
            // "true"; any other value keeps them local.
            if (IsTrue(connectionTS.EnableWindowsKeys))
            {
                result.KeyboardHook = KeyboardHook.OnTheRemoteComputer;
            }
            else
            {
                result.KeyboardHook = KeyboardHook.OnTheLocalComputer;
            }

            result.DisableWallpaper = !IsTrue(connectionTS.AllowWallpaper);
            result.DisableThemes = !IsTrue(connectionTS.AllowThemes);
            result.DesktopComposition = IsTrue(connectionTS.DesktopComposition);
            result.FontSmoothing = IsTrue(connectionTS.FontSmoothing);

            result.SoundHook = ToSoundHook(connectionTS.AudioSetting);

            result.AlternateShell = connectionTS.StartProgram;
            result.ShellWorkingDirectory = connectionTS.WorkDir;

            return result;
        }
        
        /// <summary>
        /// Rejects data too short to hold the 8-byte salt, so GetSalt and the offset used in
        /// Decrypt can index it without range checks.
        /// </summary>
        private static byte[] GetRawData(string value)
        {
            byte[] bytes = Convert.FromBase64String(value);

            if (bytes.Length < 8)
            {
                throw new ArgumentException("Invalid input value");
            }

            return bytes;
        }

        /// <summary>
        /// IV and key are drawn one after the other from the same generator, so swapping these two
        /// lines would produce different bytes for both and break decryption; with the default
        /// 128-bit block and 256-bit key this takes 16 bytes and then 32.
        /// </summary>
        private static Rijndael GetRijndaelWith(DeriveBytes keyGenerator)
        {
            Rijndael rijndael = Rijndael.Create();
            rijndael.IV = keyGenerator.GetBytes(rijndael.BlockSize / 8);
            rijndael.Key = keyGenerator.GetBytes(rijndael.KeySize / 8);
            return rijndael;
        }

        /// <summary>
        /// Copies the leading 8 bytes of the decoded value as the PBKDF2 salt.
        /// </summary>
        private static byte[] GetSalt(byte[] rawData)
        {
            byte[] result = new byte[8];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = rawData[i];
            }

            return result;
        }

        /// <summary>
        /// Returns an empty array when the document or its categories are missing, but null when
        /// the user declines to continue or the file is level 2, so callers have to handle both
        /// results.
        /// </summary>
        private static Connection[] Import(RTSDocument document)
        {
            if (document == null || document.Categories == null)
            {
                UIService.ShowErrorMessage(MsgResources.UnableToLoadTheRoyalTSSessionFromXML, false);
                return new Connection[0];
            }
            
            // Level "1" files are imported only if the user answers yes to continuing without the
            // encrypted passwords.
            if (document.Level == "1" && UIService.ShowYesNoQuestionMessage(MsgResources.RoyalTSUnableToImportEncryptedPasswordContinue) == DialogResult.No)
            {
                return null;
            }

            // Level "2" files are refused outright with a warning.
            if (document.Level == "2")
            {
                UIService.ShowWarningMessage(MsgResources.TheRoyalTSFileIsEncryptedUseTheApplicationTo, false);
                return null;
            }

            List<Connection> conList = new List<Connection>();

            foreach (RTSDocumentCategoriesRTSCategory category in document.Categories)
            {
                foreach (RTSDocumentCategoriesRTSCategoryConnectionsRTSConnection connection in category.Connections)
                {
                    Connection c = ConvertToConnection(connection);

                    if (c != null)
                    {
                        // The Royal TS category name becomes the connection's group, so
                        // connections keep their folder layout.
                        c.Group = category.CategoryName;
                        conList.Add(c);
                    }
                }
            }

            return conList.ToArray();
        }

        /// <summary>
        /// Matches "true" ignoring case, so "True" and "TRUE" both count.
        /// </summary>
        private static bool IsTrue(string value)
        {
            return StringUtils.AreCaseInsensitiveEquals(value, "true");
        }

        /// <summary>
        /// Any parse failure, such as non-numeric text or a value beyond the int range, yields 0
        /// instead of an exception.
        /// </summary>
        private static int ToInt(string value)
        {
            try
            {
                return int.Parse(value);
            }
            catch { }

            return 0;
        }

        private static ScreenColor ToScreenColor(string depth)
        {
            switch (depth)
            {
                case "BPP8_256Colors": return ScreenColor.C256;
                case "BPP15_HighColor": return ScreenColor.C15Bits;
                case "BPP16_HighColor": return ScreenColor.C16Bits;
                case "BPP24_TrueColor": return ScreenColor.C24Bits;
                case "BPP32_TrueColor": return ScreenColor.C32Bits;
            }
            // Any other depth name, including a missing one, falls back to 16-bit colour.
            return ScreenColor.C16Bits;
        }
        
        private static SoundHook ToSoundHook(string setting)
        {
            switch (setting)
            {
                case "PlayOnClient": return SoundHook.BringToThisComputer;
                case "PlayNoSound": return SoundHook.DoNotPlay;
                case "PlayOnRemote": return SoundHook.LeaveAtRemoteComputer;
            }
            
            // Unknown or missing settings play sound locally, the same as "PlayOnClient".
            return SoundHook.BringToThisComputer;
        }
    }
}
