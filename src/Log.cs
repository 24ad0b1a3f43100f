/*
 * Thin wrappers sending d to Debug.Log and e to Debug.LogError.
 */
using UnityEngine;

public class Log
{
	public static void d(string msg)
	{
		Debug.Log(msg);
	}

	public static void e(string msg)
	{
		Debug.LogError(msg);
	}
}
