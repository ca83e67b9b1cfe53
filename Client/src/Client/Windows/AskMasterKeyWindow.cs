/*
 * Prompts for a master key in a modal dialog and exposes the typed text through MasterKey after
 * OK.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows {

    public class AskMasterKeyWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Image imgDatasourceLock = null;
        [Builder.Object] private readonly Entry txtMasterKey = null;
        
        /// <summary>
        /// The chained constructor runs Autoconnect first, so the image widget is bound before its
        /// picture is set here.
        /// </summary>
        public AskMasterKeyWindow() : this(BuilderHelper.CreateBuilder()) {
            imgDatasourceLock.Pixbuf = (Gdk.Pixbuf) ImageResources.RibbonLockLarge;
        }

        private AskMasterKeyWindow(Builder builder)
			: base(builder.GetRawOwnedObject("AskMasterKeyWindow"))
		{
			builder.Autoconnect((object)this);
			BuilderHelper.Translate(this);
		}
      
        public string MasterKey { get; set; }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }
        
        private void OnBtnOkClicked(object sender, EventArgs args)
        {
            // The key is copied only on OK, so after Cancel MasterKey keeps its previous value,
            // which is null unless the caller set it.
            MasterKey = txtMasterKey.Text;
            Respond(ResponseType.Ok);
        }
    }
}
