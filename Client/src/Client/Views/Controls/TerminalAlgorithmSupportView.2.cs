/*
 * Edits which SSH cipher, host-key, key-exchange and MAC algorithms are enabled, shown as four
 * lists on notebook pages built from a builder definition. LoadSshAlgorithms copies each algorithm
 * list into its ListStore, or empties all four stores when it is given null. The user flips rows
 * through the toggle handlers, which change only the enabled column of the store.
 * SaveSshAlgorithms then walks each tree view's model and writes the SSH name and enabled flag of
 * every row into a new SshAlgorithms, which it returns; it does not write back into the object
 * passed to LoadSshAlgorithms.
 */
using System;
using Daldevel.Protocols;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using TreeView = Gtk.TreeView;

namespace Client.Views.Controls
{
    public class TerminalAlgorithmSupportView : Notebook
    {
        /// <summary>
        /// Row layout of each store, matching the AppendValues order in InitializeList: column 0
        /// holds the display name, 1 the SSH name and 2 the enabled flag. If that order changes,
        /// these indexes must change with it.
        /// </summary>
        private const int MODEL_SSHNAME_COLUMN = 1;
        private const int MODEL_ENABLED_COLUMN = 2;
        
        [Builder.Object] private readonly TreeView tvCipher;
        [Builder.Object] private readonly TreeView tvHostKey;
        [Builder.Object] private readonly TreeView tvKex;
        [Builder.Object] private readonly TreeView tvMac;
        
        [Builder.Object] private readonly ListStore storeCipher;
        [Builder.Object] private readonly ListStore storeHostKey;
        [Builder.Object] private readonly ListStore storeKex;
        [Builder.Object] private readonly ListStore storeMac;

        private SshAlgorithms sshAlgorithms;
        
        public TerminalAlgorithmSupportView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Takes the object named after this class from the builder as the notebook's native
        /// widget. Autoconnect then fills the [Builder.Object] fields and binds the builder's
        /// signal handlers to this instance, so it must run before any field is touched.
        /// </summary>
        private TerminalAlgorithmSupportView(Builder builder) : base(builder.GetRawOwnedObject(nameof(TerminalAlgorithmSupportView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public void LoadSshAlgorithms(SshAlgorithms algorithms)
        {
            sshAlgorithms = algorithms;
            
            if (sshAlgorithms != null) {
                InitializeList(sshAlgorithms.GetCipherList(), storeCipher);
                InitializeList(sshAlgorithms.GetHostKeyList(), storeHostKey);
                InitializeList(sshAlgorithms.GetKexList(), storeKex);
                InitializeList(sshAlgorithms.GetMacList(), storeMac);
            }
            else {
                storeCipher.Clear();
                storeHostKey.Clear();
                storeKex.Clear();
                storeMac.Clear();
            }

        }

        public SshAlgorithms SaveSshAlgorithms()
        {
            SshAlgorithms result = new SshAlgorithms();
            
            // Returning false from the Foreach callback tells GTK to keep iterating, so every row
            // of the list is visited.
            tvCipher.Model.Foreach((model, _, iter) => {
                result.SetCipherEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;                
            });
            
            tvHostKey.Model.Foreach((model, _, iter) => {
                result.SetHostKeyEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;                
            });
            
            tvKex.Model.Foreach((model, _, iter) => {
                result.SetKexEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;                
            });
            
            tvMac.Model.Foreach((model, _, iter) => {
                result.SetMacEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;              
            });

            return result;
        }

        private void InitializeList(SshAlgorithms.Item[] itemList, ListStore store)
        {
            // Clearing first lets the same store be reloaded without keeping rows from the
            // previous load.
            store.Clear();

            foreach (var item in itemList)
            {
                store.AppendValues(item.DisplayName, item.SshName, item.IsEnabled);
            }
        }

        private void OnCipherToggle(object sender, ToggledArgs args)
        {
            // args.Path is the string path of the clicked row, for example "3" for the fourth row;
            // if it no longer resolves, GetIter returns false and nothing changes.
            if (storeCipher.GetIter(out TreeIter iter, new TreePath(args.Path)))
            {
                storeCipher.SetValue(iter, MODEL_ENABLED_COLUMN, !(bool)storeCipher.GetValue(iter, MODEL_ENABLED_COLUMN));
            }
        }

        private void OnHostKeyToggle(object sender, ToggledArgs args)
        {
            if (storeHostKey.GetIter(out TreeIter iter, new TreePath(args.Path)))
            {
                storeHostKey.SetValue(iter, MODEL_ENABLED_COLUMN, !(bool)storeHostKey.GetValue(iter, MODEL_ENABLED_COLUMN));
            }
        }

        private void OnKexToggle(object sender, ToggledArgs args)
        {
            if (storeKex.GetIter(out TreeIter iter, new TreePath(args.Path)))
            {
                storeKex.SetValue(iter, MODEL_ENABLED_COLUMN, !(bool)storeKex.GetValue(iter, MODEL_ENABLED_COLUMN));
            }
        }

        private void OnMacToggle(object sender, ToggledArgs args)
        {
            if (storeMac.GetIter(out TreeIter iter, new TreePath(args.Path)))
            {
                storeMac.SetValue(iter, MODEL_ENABLED_COLUMN, !(bool)storeMac.GetValue(iter, MODEL_ENABLED_COLUMN));
            }
        }
    }
}
