using System;

public static class ArrayExtensions
{
	/// <summary>
	/// Fills every slot with a new value from provider and returns the same array.
	/// </summary>
	public static T[] Populate<T>(this T[] array, Func<T> provider)
	{
		for (int i = 0; i < array.Length; i++)
			array[i] = provider();
		return array;
	}
	
	/// <summary>
	/// Joins the strings with the separator.
	/// </summary>
	public static string toString(this string[] array, string separator)
	{
		return string.Join(separator, array);
	}
}
