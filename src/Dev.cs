using UnityEngine;

/// <summary>
/// Debug logging and assertions. Messages take string.Format arguments ({0}, {1}, ...).
/// </summary>
public static class Dev
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void Log(string format, params object[] args)
	{
		Debug.Log(Format(format, args));
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}

	public static void LogError(string format, params object[] args)
	{
		Debug.LogError(Format(format, args));
	}

	public static void Assert(bool condition)
	{
		if (!condition)
		{
			Debug.LogError("Assert failed");
		}
	}

	public static void Assert(bool condition, string format, params object[] args)
	{
		if (!condition)
		{
			Debug.LogError("Assert failed: " + Format(format, args));
		}
	}

	/// <summary>
	/// An object asserts that it is there: not null and, for an engine object, not destroyed.
	/// </summary>
	public static void Assert(object o)
	{
		Assert(Exists(o));
	}

	public static void Assert(object o, string format, params object[] args)
	{
		Assert(Exists(o), format, args);
	}

	static bool Exists(object o)
	{
		Object unityObject = o as Object;
		return o != null && (!(o is Object) || unityObject != null);
	}

	static string Format(string format, object[] args)
	{
		if (format == null || args == null || args.Length == 0)
		{
			return format;
		}
		try
		{
			return string.Format(format, args);
		}
		catch (System.FormatException)
		{
			return format;
		}
	}
}
