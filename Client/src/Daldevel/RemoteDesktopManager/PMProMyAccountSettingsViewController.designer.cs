using System.Linq;
using AppKit;
using Client.Scaffolds;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class PMProMyAccountSettingsViewController
	{
		[Export("hasSelection")]
		bool HasSelection
		{
			get {return hasSelection;}
			set
			{
				WillChangeValue("hasSelection");
				hasSelection = value;
				DidChangeValue("hasSelection");
			}
		}

		PMProTokenModel SelectedToken
		{
			get
			{
				if (acAccounts.SelectedObjects.Length < 1)
				{
					return null;
				}

				return acAccounts.SelectedObjects[0] as PMProTokenModel;
			}
		}

		PMProTokenModel[] AllTokens
		{
			get { return acAccounts.ArrangedObjects().Cast<PMProTokenModel>().ToArray(); }
		}

		[Export("sortDescriptors")]
		NSSortDescriptor[] SortDescriptors
		{
			get {return sortDescriptors;}
			set
			{
				WillChangeValue("sortDescriptors");
				sortDescriptors = value;
				DidChangeValue("sortDescriptors");
			}
		}

		void ReleaseDesignerOutlets()
		{
			if (acAccounts != null)
			{
				acAccounts.Dispose();
				acAccounts = null;
			}

			if (tcAccounts != null)
			{
				tcAccounts.Dispose();
				tcAccounts = null;
			}

			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
