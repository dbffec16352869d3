// Stand-in for the Java class library: java.util.Vector, written from the callers in src/.
// Every method locks the vector itself, as Java's synchronized methods do. The non-generic Vector
// is a Vector<object>; InstallManager and BonusItem use the generic one.
using System;
using System.Collections;
using System.Collections.Generic;

namespace java.util
{
	public class Vector<T> : IEnumerable<T>
	{
		private readonly List<T> items_ = new List<T>();
		// Structural changes, so that an enumeration fails fast like Java's iterator.
		private int modCount_;

		/// <summary>Java <c>add(e)</c>: appends.</summary>
		public void Add(T obj)
		{
			lock (this)
			{
				items_.Add(obj);
				modCount_++;
			}
		}

		/// <summary>Java <c>addElement(obj)</c>: appends.</summary>
		public void AddElement(T obj)
		{
			lock (this)
			{
				items_.Add(obj);
				modCount_++;
			}
		}

		public int Size()
		{
			lock (this)
			{
				return items_.Count;
			}
		}

		public bool IsEmpty()
		{
			lock (this)
			{
				return items_.Count == 0;
			}
		}

		/// <summary>Java <c>elementAt(index)</c>; an index outside 0..Size()-1 throws.</summary>
		public T ElementAt(int index)
		{
			lock (this)
			{
				CheckIndex(index);
				return items_[index];
			}
		}

		/// <summary>Java <c>firstElement()</c>; throws when the vector is empty.</summary>
		public T FirstElement()
		{
			lock (this)
			{
				if (items_.Count == 0)
				{
					throw new InvalidOperationException("Vector is empty");
				}
				return items_[0];
			}
		}

		/// <summary>Java <c>lastElement()</c>; throws when the vector is empty.</summary>
		public T LastElement()
		{
			lock (this)
			{
				if (items_.Count == 0)
				{
					throw new InvalidOperationException("Vector is empty");
				}
				return items_[items_.Count - 1];
			}
		}

		/// <summary>Java <c>removeElementAt(index)</c>: later elements move down by one.</summary>
		public void RemoveElementAt(int index)
		{
			lock (this)
			{
				CheckIndex(index);
				items_.RemoveAt(index);
				modCount_++;
			}
		}

		public void RemoveAllElements()
		{
			lock (this)
			{
				items_.Clear();
				modCount_++;
			}
		}

		/// <summary>Java <c>clear()</c>, the same as RemoveAllElements.</summary>
		public void Clear()
		{
			RemoveAllElements();
		}

		/// <summary>
		/// Java <c>indexOf(o)</c>: the first index whose element <c>o.Equals</c> (null matches null),
		/// or -1.
		/// </summary>
		public int IndexOf(object o)
		{
			lock (this)
			{
				for (int i = 0; i < items_.Count; i++)
				{
					object e = items_[i];
					if (o == null ? e == null : o.Equals(e))
					{
						return i;
					}
				}
				return -1;
			}
		}

		public bool Contains(object o)
		{
			return IndexOf(o) >= 0;
		}

		/// <summary>Java <c>removeElement(obj)</c>: removes the first match; false if there was none.</summary>
		public bool RemoveElement(object obj)
		{
			lock (this)
			{
				int i = IndexOf(obj);
				if (i < 0)
				{
					return false;
				}
				items_.RemoveAt(i);
				modCount_++;
				return true;
			}
		}

		/// <summary>
		/// Java <c>insertElementAt(obj, index)</c> (note the argument order). <paramref name="index"/>
		/// may equal Size(), which appends.
		/// </summary>
		public void InsertElementAt(T obj, int index)
		{
			lock (this)
			{
				if (index < 0 || index > items_.Count)
				{
					throw new ArgumentOutOfRangeException("index", index, index + " > " + items_.Count);
				}
				items_.Insert(index, obj);
				modCount_++;
			}
		}

		/// <summary>Java <c>setElementAt(obj, index)</c> (note the argument order).</summary>
		public void SetElementAt(T obj, int index)
		{
			lock (this)
			{
				CheckIndex(index);
				items_[index] = obj;
			}
		}

		/// <summary>
		/// Enumerates like Java's iterator: each step locks the vector, and a structural change made
		/// after the enumeration began throws InvalidOperationException (ConcurrentModificationException).
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			int expected;
			lock (this)
			{
				expected = modCount_;
			}
			return Iterate(expected);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private IEnumerator<T> Iterate(int expected)
		{
			int cursor = 0;
			while (true)
			{
				bool has;
				T item = default(T);
				lock (this)
				{
					has = cursor != items_.Count;
					if (has)
					{
						if (modCount_ != expected)
						{
							throw new InvalidOperationException("Vector was modified during enumeration");
						}
						item = items_[cursor];
						cursor++;
					}
				}
				if (!has)
				{
					yield break;
				}
				yield return item;
			}
		}

		private void CheckIndex(int index)
		{
			if (index < 0 || index >= items_.Count)
			{
				throw new ArgumentOutOfRangeException("index", index, "Array index out of range: " + index + " (size " + items_.Count + ")");
			}
		}
	}

	/// <summary>The raw Java Vector: a Vector of objects.</summary>
	public class Vector : Vector<object>
	{
	}
}
