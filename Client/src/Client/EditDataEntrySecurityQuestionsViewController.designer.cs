using Client.Controls;
using Foundation;
using System.CodeDom.Compiler;

namespace Client
{
	partial class EditDataEntrySecurityQuestionsView
	{
	}

	partial class EditDataEntrySecurityQuestionsViewController
	{
		[Outlet]
		HeaderView headerView { get; set; }

		[Outlet]
		RDMPasswordView securityPasswordView1 { get; set; }

		[Outlet]
		RDMPasswordView securityPasswordView2 { get; set; }

		[Outlet]
		RDMPasswordView securityPasswordView3 { get; set; }

		[Outlet]
		RDMPasswordView securityPasswordView4 { get; set; }

		[Outlet]
		RDMPasswordView securityPasswordView5 { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (securityPasswordView1 != null) {
				securityPasswordView1.Dispose ();
				securityPasswordView1 = null;
			}

			if (securityPasswordView2 != null) {
				securityPasswordView2.Dispose ();
				securityPasswordView2 = null;
			}

			if (securityPasswordView4 != null) {
				securityPasswordView4.Dispose ();
				securityPasswordView4 = null;
			}

			if (securityPasswordView5 != null) {
				securityPasswordView5.Dispose ();
				securityPasswordView5 = null;
			}

			if (securityPasswordView3 != null) {
				securityPasswordView3.Dispose ();
				securityPasswordView3 = null;
			}
		}
	}
}
