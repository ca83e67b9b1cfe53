/*
 * Abstracts a list's group collection: enumerate, count, add or insert by key and header text,
 * find by name, clear, and signal changes.
 */
using System.Collections;

namespace Client
{
	public interface IListGroupCollection : IEnumerable
	{
		int Count { get; }

		IListGroup Add(string key, string headerText);

		IListGroup Insert(int index, string key, string headerText);

		void Clear();

		IListGroup Find(string name);

		void SendChangeNotification();
	}
}
