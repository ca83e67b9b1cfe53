/*
 * Recovers readable text from imported content with a masterkey. Null, empty or markup-like
 * content is returned as is. Otherwise the content is decoded and decrypted with the key as raw
 * bytes, with the key as a password, or through salted decryption when the signature is absent.
 * Errors never escape: they become an Error save result inside the returned entity.
 */
using System;
using System.Text;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Helpers
{
    public static class ImportExportHelper
    {
        public static Entities.InfoDataEntity<string> Unprotect(string content, string masterkey)
        {

            string result;

            // With "x</y>" the index is 1, so the content is kept as text; an index of 0 does not
            // count here.
            if (String.IsNullOrEmpty(content) || SerializationManager.IsXml(content) || content.IndexOf("</", StringComparison.Ordinal) > 0)
            {
                result = content;
            }
            else
            {
                try
                {
                    var bytes = Cryptography.Utils.Decode(content);

                    if (Cryptography.Utils.ValidateSignature(bytes, DataType.Encrypted))
                    {
                        var masterkeyBytes = Cryptography.Utils.Decode(masterkey);

                        // The masterkey doubles as either a key or a password, depending on
                        // whether it decodes.
                        if (masterkeyBytes != null)
                        {
                            result = Managed.DecryptWithKeyAsString(bytes, masterkeyBytes);
                        }
                        else
                        {
                            result = Managed.DecryptWithPasswordAsString(bytes, masterkey);
                        }
                    }
                    else
                    {
                        result = Encoding.UTF8.GetString(EncryptionManager.DecryptWithSalt(bytes, masterkey, Guid.Empty.ToString()));
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including a wrong key, gives null data and an Error result
                    // whose message adds the exception text after a blank line.
                    return new Entities.InfoDataEntity<string>(null, new Entities.SaveInfoEntity(SaveResult.Error, MsgResources.TheEnteredMasterkeyIsInvalid + "\r\n\r\n" + e.Message));
                }
            }

            return new Entities.InfoDataEntity<string>(result);
        }
    }
}
