using Client.Scaffolds;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class PMProAccountEditorViewController
	{
		[Export("pmProToken")]
		public PMProTokenModel PmProToken
		{
			get { return pmProToken; }
			private set
			{
				pmProToken = value;
			}
		}

		[Export("headerTitle")]
		string HeaderTitle
		{
			get {return headerTitle;}
			set
			{
				WillChangeValue("headerTitle");
				headerTitle = value;
				DidChangeValue("headerTitle");
			}
		}
		
		[Export("tokenOnlyMode")]
		bool TokenOnlyMode
		{
			get {return tokenOnlyMode;}
		}

		[Export("usernames")]
		string[] Usernames
		{
			get {return usernames;}
			set
			{
				usernames = value;
			}
		}

		public new PMProAccountEditorView View => (PMProAccountEditorView)base.View;

		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
