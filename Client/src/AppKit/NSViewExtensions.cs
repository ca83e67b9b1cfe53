namespace AppKit
{
	public static class NSViewExtensions
	{
		/// <summary>
		/// Whether the view is its window's first responder, the one that gets the key events.
		/// </summary>
		public static bool IsFirstResponder(this NSView view)
		{
			return view.Window != null && view.Window.FirstResponder == view;
		}

		/// <summary>
		/// Lays a view already added to container over all of it, following its size.
		/// </summary>
		public static void ResetConstraintsForEmbedding(this NSView view, NSView container)
		{
			view.TranslatesAutoresizingMaskIntoConstraints = false;
			view.RemoveConstraints(view.Constraints);
			container.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1, 0),
			});
		}

		/// <summary>
		/// True while the view stands in a window.
		/// </summary>
		public static bool InWindow(this NSView view) => view.Window != null;
	}
}
