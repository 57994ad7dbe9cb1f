/*
 * Converts a Vector3 to text of the form "[x, y, z]" and back, using the invariant culture both
 * ways so the decimal separator is always a dot.
 */
using UnityEngine;
using System.Globalization;

public class StringConverter
{
	public static string Vector3ToString(Vector3 v)
	{
		return string.Format(CultureInfo.InvariantCulture, "[{0}, {1}, {2}]", v.x, v.y, v.z);
	}
		
	public static Vector3 Vector3FromString(string vectorString)
	{
		// Drops the first and last characters, taken to be the brackets, then splits on commas.
		// For example, "[1.5, 2, -3]" gives "1.5", " 2" and " -3", and float.Parse accepts the
		// leading spaces.
		string[] arr = vectorString.Substring(1, vectorString.Length-2).Split(',');
		float x = float.Parse(arr[0], CultureInfo.InvariantCulture);
		float y = float.Parse(arr[1], CultureInfo.InvariantCulture);
		float z = float.Parse(arr[2], CultureInfo.InvariantCulture);
		var retVal = new Vector3(x, y, z);
		return retVal;
	}
}
