// Stand-in for the NGUI UI library (EventDelegate): a callback kept in the lists that widgets run.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private Callback _callback;

	public EventDelegate(Callback call)
	{
		_callback = call;
	}

	public void Execute()
	{
		if (_callback != null)
		{
			_callback();
		}
	}

	/// <summary>
	/// Two delegates are equal when they call the same method on the same object, so a list finds
	/// and removes a callback however it was wrapped.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj is Callback)
		{
			return (Callback)obj == _callback;
		}
		EventDelegate other = obj as EventDelegate;
		return other != null && other._callback == _callback;
	}

	public override int GetHashCode()
	{
		return _callback == null ? 0 : _callback.GetHashCode();
	}

	/// <summary>
	/// Runs every delegate of the list. A delegate may change the list while it runs; the one that
	/// took its place is run next rather than skipped.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count)
				{
					break;
				}
				if (!ReferenceEquals(list[i], del))
				{
					continue;
				}
			}
			i++;
		}
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list != null)
		{
			list.Clear();
			list.Add(del);
		}
	}

	/// <summary>
	/// Adds the callback unless the list already holds it.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return null;
		}
		foreach (EventDelegate existing in list)
		{
			if (existing != null && existing.Equals(callback))
			{
				return existing;
			}
		}
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}
}
