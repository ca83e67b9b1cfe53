using System;
using System.Collections.Generic;

namespace Client
{
	public static class ToolStripMenuItemExtensions
	{
		/// <summary>
		/// The items as a menu shows them: hidden items left out, and no separator at the start, at
		/// the end or next to another one, so hiding a group leaves no empty section.
		/// </summary>
		public static List<IToolStripMenuItem> GetArrangedMenuItems(this IEnumerable<IToolStripMenuItem> items)
		{
			var arranged = new List<IToolStripMenuItem>();
			if (items == null)
			{
				return arranged;
			}

			foreach (var item in items)
			{
				if (item == null || !item.Visible)
				{
					continue;
				}

				if (item.IsSeparatorItem && (arranged.Count == 0 || arranged[arranged.Count - 1].IsSeparatorItem))
				{
					continue;
				}

				arranged.Add(item);
			}

			if (arranged.Count > 0 && arranged[arranged.Count - 1].IsSeparatorItem)
			{
				arranged.RemoveAt(arranged.Count - 1);
			}

			return arranged;
		}

		/// <summary>
		/// Each item followed by all the items below it (children first-to-last, depth first).
		/// </summary>
		public static IEnumerable<T> Flatten<T>(this IEnumerable<T> items, Func<T, IEnumerable<T>> getChildren)
		{
			if (items == null)
			{
				yield break;
			}

			foreach (var item in items)
			{
				yield return item;

				foreach (var child in getChildren(item).Flatten(getChildren))
				{
					yield return child;
				}
			}
		}
	}
}
