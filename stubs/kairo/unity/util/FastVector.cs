// Stand-in for the maker's framework (kairo.unity.util.FastVector), written from its callers.
using System;

namespace kairo.unity.util
{
	/// <summary>
	/// A growable array list without enumerator allocation. RemoveAllElementsKeep empties it but
	/// keeps the storage, so a list that is filled and emptied every frame does not reallocate.
	/// </summary>
	public class FastVector<T>
	{
		private T[] items_ = new T[8];

		private int count_;

		public void Add(T item)
		{
			if (count_ == items_.Length)
			{
				Array.Resize(ref items_, items_.Length * 2);
			}
			items_[count_++] = item;
		}

		public int Size()
		{
			return count_;
		}

		public T ElementAt(int index)
		{
			if (index < 0 || index >= count_)
			{
				throw new ArgumentOutOfRangeException("index", index, "FastVector has " + count_ + " elements");
			}
			return items_[index];
		}

		public void RemoveElementAt(int index)
		{
			if (index < 0 || index >= count_)
			{
				throw new ArgumentOutOfRangeException("index", index, "FastVector has " + count_ + " elements");
			}
			count_--;
			Array.Copy(items_, index + 1, items_, index, count_ - index);
			items_[count_] = default(T);
		}

		/// <summary>Removes the first element equal to item; returns whether one was found.</summary>
		public bool RemoveElement(T item)
		{
			int index = IndexOf(item);
			if (index < 0)
			{
				return false;
			}
			RemoveElementAt(index);
			return true;
		}

		public bool Contains(T item)
		{
			return IndexOf(item) >= 0;
		}

		/// <summary>Removes every element and keeps the storage for reuse.</summary>
		public void RemoveAllElementsKeep()
		{
			Array.Clear(items_, 0, count_);
			count_ = 0;
		}

		private int IndexOf(T item)
		{
			return Array.IndexOf(items_, item, 0, count_);
		}
	}
}
