/*
 * Resolves a private key's text and the passphrase that unlocks it. GetPrivateKeyData returns
 * inline key text or reads a key file, trying the raw name as a local path before the
 * variable-expanded value as a URI through ScopedStorageHelper. GetPassPhrase then takes that key
 * data and prompts until a KeyConverter accepts the passphrase. Both return null on missing data,
 * a missing file or a cancelled prompt.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Android.Net;
using Android.Widget;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Utils.Android;
using Uri = Android.Net.Uri;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PrivateKeyHelper
    {
        /// <summary>
        /// Key types other than Text and File fall through to null, as does any exception, which is
        /// logged silently instead of propagating.
        /// </summary>
        public static string GetPrivateKeyData(PrivateKeyType privateKeyType, string privateKeyData, string privateKeyFileName, Connection connection)
        {
            try
            {
                if (privateKeyType == PrivateKeyType.Text)
                {
                    return privateKeyData;
                }

                if (privateKeyType == PrivateKeyType.File)
                {
                    Uri fileUri = null;

                    // Variables in the file name are expanded using the connection before parsing,
                    // so this URI can differ from the raw name checked below.
                    fileUri = Uri.Parse(VariableManager.ReplaceVariables(privateKeyFileName, connection));

                    string file = null;
                    // The raw name is tried as a local path before the variable-expanded value is
                    // used as a URI.
                    if (System.IO.File.Exists(privateKeyFileName))
                    {
                        file = System.IO.File.ReadAllText(privateKeyFileName);
                    }
                    else
                    {
                        if (fileUri != null && !ScopedStorageHelper.FileExits(fileUri))
                        {
                            return null;
                        }

                        file = fileUri.ReadAllTextFromUri();
                    }


                    return file;
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }

            return null;
        }

        /// <summary>
        /// Keeps prompting until the passphrase opens the key; cancel returns null, as does empty
        /// key data.
        /// </summary>
        public static SecretString GetPassPhrase(string keyTitle, string privateKeyData)
        {
            if (string.IsNullOrEmpty(privateKeyData))
            {
                return null;
            }

            SecretString passphrase = null;

            // Starting at Error guarantees the prompt loop runs at least once.
            CompletionCode completionCode = CompletionCode.Error;

            var converter = new KeyConverter();


            while (completionCode != CompletionCode.Success)
            {
                if (UIService.ShowSecureValuePromptDialog(keyTitle, MsgResources.PleaseEnterThePassphrase, out passphrase) == DialogResult.Cancel)
                {
                    return null;
                }

                // Set checks the key data against the typed passphrase; anything but Success shows
                // a toast and the loop prompts again.
                completionCode = converter.Set(privateKeyData, passphrase);

                if (completionCode != CompletionCode.Success)
                {
                    UIUtils.ShowToast(UIResources.lblThePassphraseIsInvalid, ToastLength.Long);
                }
            }

            return passphrase;
        }
    }
}
