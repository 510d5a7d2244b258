// Stand-in for EZData's Collection<T> (the binding library is not available here): the items kept in
// order. Nothing here draws them or tracks a selected item.
using System.Collections.Generic;

namespace EZData
{
	public class Collection<T> where T : Context
	{
		readonly List<T> _items = new List<T>();

		public Collection(bool autoSelect)
		{
		}

		public int Count { get { return _items.Count; } }

		public T GetItem(int index)
		{
			if (index < 0 || index >= _items.Count)
				return null;
			return _items[index];
		}

		public void Clear()
		{
			_items.Clear();
		}

		public void Add(T item)
		{
			_items.Add(item);
		}

		public void Insert(int position, T item)
		{
			_items.Insert(position, item);
		}

		public void Remove(int position)
		{
			_items.RemoveAt(position);
		}
	}
}
