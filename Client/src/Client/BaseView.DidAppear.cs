using System;

namespace Client
{
	public partial class BaseView
	{
		/// <summary>
		/// The name the tree controllers use for DidMoveToWindow: raised once the view is in a
		/// window.
		/// </summary>
		public event Action DidAppear
		{
			add => DidMoveToWindow += value;
			remove => DidMoveToWindow -= value;
		}
	}
}
