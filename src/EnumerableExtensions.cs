using System.Collections.Generic;

namespace MW2
{
	/// <summary>
	/// Reversed copies of sequences; the array form keeps the array type.
	/// </summary>
	public static class EnumerableExtensions
	{
		public static IEnumerable<T> Reverse<T>(IEnumerable<T> source)
		{
			var list = new List<T>(source);
			list.Reverse();
			return list;
		}

		public static T[] Reverse<T>(this T[] source)
		{
			var result = (T[])source.Clone();
			System.Array.Reverse(result);
			return result;
		}
	}
}
