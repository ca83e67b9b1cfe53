/*
 * Edits which SSH algorithms are enabled, in four lists for ciphers, host keys, key exchange and
 * MACs. LoadSshAlgorithms fills each list store from an SshAlgorithms object, or clears all four
 * when it is null. Each checkbox toggle flips the row's enabled flag in its store.
 * SaveSshAlgorithms reads the four tree view models back into a new SshAlgorithms. The widget tree
 * and the fields marked UI come from a builder object named TerminalAlgorithmSupportView.
 */
using Client.Helpers;
using Daldevel.Protocols;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Controls
{
    public class TerminalAlgorithmSupportView : Notebook
    {
        /// <summary>
        /// The row layout is set by InitializeList: column 0 holds the display name, column 1 the
        /// SSH name and column 2 the enabled flag.
        /// </summary>
        private const int MODEL_SSHNAME_COLUMN = 1;
        private const int MODEL_ENABLED_COLUMN = 2;

        [UI] private readonly TreeView tvCipher;
        [UI] private readonly TreeView tvHostKey;
        [UI] private readonly TreeView tvKex;
        [UI] private readonly TreeView tvMac;

        [UI] private readonly ListStore storeCipher;
        [UI] private readonly ListStore storeHostKey;
        [UI] private readonly ListStore storeKex;
        [UI] private readonly ListStore storeMac;

        private SshAlgorithms sshAlgorithms;

        public TerminalAlgorithmSupportView() :
            this(BuilderHelper.CreateBuilder())
        {
        }
        
        /// <summary>
        /// The base wraps the builder's widget. Autoconnect then fills the UI fields and connects
        /// handlers by name, so nothing may touch those fields before it runs.
        /// </summary>
        private TerminalAlgorithmSupportView(Builder builder) : base(builder.GetRawOwnedObject("TerminalAlgorithmSupportView"))
        {
            builder.Autoconnect(this);
            this.Translate();
        }

        public void LoadSshAlgorithms(SshAlgorithms algorithms)
        {
            this.sshAlgorithms = algorithms;

            if (this.sshAlgorithms != null)
            {
                InitializeList(this.sshAlgorithms.GetCipherList(), this.storeCipher);
                InitializeList(this.sshAlgorithms.GetHostKeyList(), this.storeHostKey);
                InitializeList(this.sshAlgorithms.GetKexList(), this.storeKex);
                InitializeList(this.sshAlgorithms.GetMacList(), this.storeMac);
            }
            else
            {
                this.storeCipher.Clear();
                this.storeHostKey.Clear();
                this.storeKex.Clear();
                this.storeMac.Clear();
            }
        }

        public SshAlgorithms SaveSshAlgorithms()
        {
            // Builds a new object on each call from the rows now in the lists, keyed by SSH name.
            // The object passed to LoadSshAlgorithms is not modified.
            SshAlgorithms sshAlgorithms = new SshAlgorithms();

            this.tvCipher.Model.Foreach((model, path, iter) =>
            {
                // Returning false from the callback lets Foreach go on to the next row.
                sshAlgorithms.SetCipherEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;
            });
            this.tvHostKey.Model.Foreach((model, path, iter) =>
            {
                sshAlgorithms.SetHostKeyEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;
            });
            this.tvKex.Model.Foreach((model, path, iter) =>
            {
                sshAlgorithms.SetKexEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;
            });
            this.tvMac.Model.Foreach((model, path, iter) =>
            {
                sshAlgorithms.SetMacEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;
            });

            return sshAlgorithms;
        }

        private void InitializeList(SshAlgorithms.Item[] itemList, ListStore store)
        {
            // Clearing first makes a reload replace the rows instead of appending after the old
            // ones.
            store.Clear();
            foreach (SshAlgorithms.Item item in itemList)
            {
                // The order of the values must match the column constants above.
                store.AppendValues(item.DisplayName, item.SshName, item.IsEnabled);
            }
        }

        private void OnCipherToggle(object sender, ToggledArgs args)
        {
            // A path that does not resolve to a row is ignored; otherwise the enabled flag is
            // inverted.
            if (!this.storeCipher.GetIter(out var iter, new TreePath(args.Path)))
            {
                return;
            }
            this.storeCipher.SetValue(iter, MODEL_ENABLED_COLUMN, !((bool)this.storeCipher.GetValue(iter, MODEL_ENABLED_COLUMN)));
        }

        private void OnHostKeyToggle(object sender, ToggledArgs args)
        {
            if (!this.storeHostKey.GetIter(out var iter, new TreePath(args.Path)))
            {
                return;
            }
            this.storeHostKey.SetValue(iter, MODEL_ENABLED_COLUMN, !((bool)this.storeHostKey.GetValue(iter, MODEL_ENABLED_COLUMN)));
        }

        private void OnKexToggle(object sender, ToggledArgs args)
        {
            if (!this.storeKex.GetIter(out var iter, new TreePath(args.Path)))
            {
                return;
            }
            this.storeKex.SetValue(iter, MODEL_ENABLED_COLUMN, !((bool)this.storeKex.GetValue(iter, MODEL_ENABLED_COLUMN)));
        }

        private void OnMacToggle(object sender, ToggledArgs args)
        {
            if (!this.storeMac.GetIter(out var iter, new TreePath(args.Path)))
            {
                return;
            }
            this.storeMac.SetValue(iter, MODEL_ENABLED_COLUMN, !((bool)this.storeMac.GetValue(iter, MODEL_ENABLED_COLUMN)));
        }
    }
}
