// Stand-in for the Java class library: Java's multi-dimensional array creation
// (`new X[a][b]...`) for the jagged arrays of the port, written from the callers in src/.
using System;

namespace java.util
{
	public static class JTool
	{
		/// <summary>
		/// Java <c>new X[d0][d1]...</c> for the jagged array type <typeparamref name="T"/>. Each given
		/// dimension is allocated; levels beyond the dimensions given stay null (as
		/// <c>new X[h][w][][]</c>); a 0 dimension gives empty, non-null arrays. A negative dimension,
		/// no dimension, or more dimensions than <typeparamref name="T"/> has levels throws.
		/// </summary>
		public static T MakeArray<T>(params int[] dims)
		{
			if (dims == null || dims.Length == 0)
			{
				throw new ArgumentException("at least one dimension is needed", "dims");
			}
			Type type = typeof(T);
			for (int level = 0; level < dims.Length; level++)
			{
				if (!type.IsArray || type.GetArrayRank() != 1)
				{
					throw new ArgumentException(typeof(T) + " has fewer than " + dims.Length + " levels", "dims");
				}
				if (dims[level] < 0)
				{
					throw new ArgumentOutOfRangeException("dims", dims[level], "negative array size");
				}
				type = type.GetElementType();
			}
			return (T)(object)Build(typeof(T), dims, 0);
		}

		private static Array Build(Type arrayType, int[] dims, int level)
		{
			Type element = arrayType.GetElementType();
			Array array = Array.CreateInstance(element, dims[level]);
			if (level + 1 < dims.Length)
			{
				for (int i = 0; i < dims[level]; i++)
				{
					array.SetValue(Build(element, dims, level + 1), i);
				}
			}
			return array;
		}
	}
}
