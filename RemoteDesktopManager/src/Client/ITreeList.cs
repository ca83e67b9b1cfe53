/*
 * Abstracts a tree control: append nodes from column-value arrays under an optional parent, remove
 * them by reference or index, reorder, refresh, and observe renames through NodeRenamed.
 */
using System.Collections;

namespace Client
{
	public interface ITreeList : IEnumerable
	{
		event RenameNodeEventHandler NodeRenamed;

		ITreeListNode[] Nodes { get; }

		ITreeListNode AppendNode(object[] values, ITreeListNode parent = null);

		void Clear(ITreeListNode parent = null);

		void Refresh();

		void Refresh(bool recalcNodeHeights);

		void RemoveNode(ITreeListNode node, ITreeListNode parent = null);

		void RemoveNodeAt(int index, ITreeListNode parent = null);

		void SetNodeIndex(ITreeListNode node, int index);
	}
}
