using Client;

namespace Daldevel.RemoteDesktopManager
{
	public static partial class DialogHelper
	{
		/// <summary>
		/// The dialog window around the controller, not shown yet: the caller shows it and the
		/// controller closes it through its DialogHost. Its buttons ask the controller's
		/// OnBefore...Click first (a controller may set its own callback on the host instead).
		/// </summary>
		public static DialogWindowController GetDialogWindowForViewController(BaseViewController controller, bool isSheet = false)
		{
			var dialogWindowController = new DialogWindowController(controller, isSheet);
			controller.DialogHost = dialogWindowController;
			dialogWindowController.BeforeOKClick = controller.OnBeforeOKClick;
			dialogWindowController.BeforeCancelClick = controller.CanCancel;
			dialogWindowController.BeforeOtherClick = controller.OnBeforeOtherClick;
			dialogWindowController.DialogWillClose += controller.OnClose;
			return dialogWindowController;
		}
	}
}
