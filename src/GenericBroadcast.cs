/// <summary>
/// The base of every broadcast. Its name is the class name, which listeners compare against.
/// </summary>
public class GenericBroadcast<T> : IBroadcast
{
	protected T m_Content;

	public GenericBroadcast()
	{
	}

	public GenericBroadcast(T content)
	{
		m_Content = content;
	}

	/// <summary>
	/// The name of the broadcast class that declares the content type (every Content is nested in
	/// its broadcast).
	/// </summary>
	public static string Name
	{
		get { return typeof(T).DeclaringType != null ? typeof(T).DeclaringType.Name : typeof(T).Name; }
	}

	public string name
	{
		get { return GetType().Name; }
	}

	public object content
	{
		get { return m_Content; }
	}
}
