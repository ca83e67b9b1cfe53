/*
 * A List<T> that raises OnListChanged, passing itself, after each Add, AddRange, Clear, Remove or
 * Insert. These methods hide the list's own methods rather than override them, so the event fires
 * only when calls go through an ObservableList<T> reference. Other mutators, such as RemoveAt or
 * the indexer setter, raise nothing.
 */
using System.Collections.Generic;

namespace RemoteDesktopManager
{
    public class ObservableList<T> : List<T>
    {
        public delegate void ObservableListEvent(ObservableList<T> list);

        public event ObservableListEvent OnListChanged;

        public new void Add(T value)
        {
            base.Add(value);
            this.OnListChanged?.Invoke(this);
        }

        public new void AddRange(IEnumerable<T> values)
        {
            base.AddRange(values);
            this.OnListChanged?.Invoke(this);
        }

        public new void Clear()
        {
            base.Clear();
            this.OnListChanged?.Invoke(this);
        }

        public new void Remove(T item)
        {
            // The event fires after the call even when the item was not found and the list is
            // unchanged.
            base.Remove(item);
            this.OnListChanged?.Invoke(this);
        }

        public new void Insert(int index, T item)
        {
            base.Insert(index, item);
            this.OnListChanged?.Invoke(this);
        }
    }
}
