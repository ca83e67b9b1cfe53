/*
 * Holds the designer-side halves of several partial views and controllers. Each registers its
 * class name with the Objective-C runtime and supplies ReleaseDesignerOutlets, which disposes
 * every non-null outlet and nulls it so it cannot be disposed twice. Warning 1591, missing XML
 * documentation, is silenced for these members.
 */
#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("BatchActionSelectionViewController")]
	public partial class BatchActionSelectionViewController : Client.BaseViewController
	{
		#region Fields

		/// <summary>
		/// Covers all five outlets of the selection controller; the view classes below declare no
		/// outlets, so their versions are empty.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (acActions != null) {
				acActions.Dispose ();
				acActions = null;
			}

			if (cvActions != null) {
				cvActions.Dispose ();
				cvActions = null;
			}

			if (ovCategories != null) {
				ovCategories.Dispose ();
				ovCategories = null;
			}

			if (tcCategories != null) {
				tcCategories.Dispose ();
				tcCategories = null;
			}

		}

		#endregion
	}

	[Foundation.Register ("BatchActionResultView")]
	public partial class BatchActionResultView : Client.BaseView
	{
		#region Fields

		void ReleaseDesignerOutlets ()
		{
		}

		#endregion
	}

	[Foundation.Register ("BatchActionResultViewController")]
	public partial class BatchActionResultViewController : Client.BaseViewController
	{
		#region Fields

		/// <summary>
		/// headerView is the result controller's only outlet.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

		}

		#endregion
	}

	[Foundation.Register ("TodoAssignmentsView")]
	public partial class TodoAssignmentsView : Client.BaseView
	{
		#region Fields

		void ReleaseDesignerOutlets ()
		{
		}

		#endregion
	}

	[Foundation.Register ("TodoAssignmentsViewController")]
	public partial class TodoAssignmentsViewController : Client.BaseViewController
	{
		#region Fields

		[Foundation.ActionAttribute ("butCurrentUser_Click:")]
		partial void ButCurrentUser_Click (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
		}

		#endregion
	}

	[Foundation.Register ("TodoEditorView")]
	public partial class TodoEditorView : Client.BaseView
	{
		#region Fields

		void ReleaseDesignerOutlets ()
		{
		}

		#endregion
	}
}
#pragma warning restore 1591
