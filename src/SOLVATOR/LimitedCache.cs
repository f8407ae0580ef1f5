using System;
using System.Collections.Generic;

namespace SOLVATOR
{
	// cache ordered from the least to the most recently used
	public class LimitedCache<T> : List<T>
	{
		// adds item as the newest; returns the oldest one pushed out over the limit, else default
		public T push(T item, int limit)
		{
			Add(item);
			if (Count <= limit)
				return default(T);
			T oldest = this[0];
			RemoveAt(0);
			return oldest;
		}

		// finds an item and makes it the newest
		public T touch(Predicate<T> match)
		{
			int index = FindIndex(match);
			if (index < 0)
				return default(T);
			T item = this[index];
			RemoveAt(index);
			Add(item);
			return item;
		}
	}
}
