namespace MW2
{
	/// <summary>
	/// Reversed copy of an array that keeps the array type.
	/// </summary>
	public static class EnumerableExtensions
	{
		public static T[] Reverse<T>(this T[] source)
		{
			var result = (T[])source.Clone();
			System.Array.Reverse(result);
			return result;
		}
	}
}
