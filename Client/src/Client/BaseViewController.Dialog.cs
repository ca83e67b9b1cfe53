namespace Client
{
	/// <summary>
	/// The options the dialog window takes from the controller it shows.
	/// </summary>
	public partial class BaseViewController
	{
		/// <summary>
		/// Called by the dialog window before it lays out its buttons: the controller sets its dialog options here.
		/// </summary>
		public virtual void ConfigureDialog()
		{
		}

		/// <summary>
		/// Whether the dialog hides its button panel (the controller has its own buttons).
		/// </summary>
		public virtual bool HideFooter { get; set; }

		public bool CanResize { get; set; } = true;

		public bool CloseButtonVisible { get; set; } = true;

		public bool MiniaturizeButtonVisible { get; set; } = true;
	}
}
