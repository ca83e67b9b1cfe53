/*
 * Wraps any caller-built NSView as a grid cell of fixed height and exposes that view unchanged as
 * its native view; a width reaches the base cell only through the three-argument constructor.
 */
using AppKit;


namespace Daldevel.UIGrid
{
	public class UICustomViewCell : UICell
	{

		#region Member Variables
		private readonly float height;
		private readonly NSView view;
		#endregion

		#region Constructors
		public UICustomViewCell(float height, NSView view)
		{
			this.height = height;
			this.view = view;
		}
		public UICustomViewCell(float width, float height, NSView view)
			: base(width)
		{
			this.height = height;
			this.view = view;
		}
		#endregion

		#region Properties
		public override float Height { get { return this.height; } }
		#endregion

		#region Native UI Elements
		public override NSView NativeView { get { return this.view; } }
		#endregion
	}
}
