// Stand-in for the NGUI UI library (BetterList): a real growable list with a public size.
using System.Collections.Generic;

public class BetterList<T>
{
	public delegate int CompareFunc(T left, T right);

	private T[] _buffer;
	public int size = 0;

	public int Count
	{
		get { return size; }
	}

	public T this[int i]
	{
		get { return _buffer[i]; }
		set { _buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; i++)
		{
			yield return _buffer[i];
		}
	}

	private void AllocateMore()
	{
		T[] larger = new T[_buffer == null ? 32 : _buffer.Length * 2];
		if (_buffer != null && size > 0)
		{
			System.Array.Copy(_buffer, larger, size);
		}
		_buffer = larger;
	}

	public void Clear()
	{
		size = 0;
	}

	public void Release()
	{
		size = 0;
		_buffer = null;
	}

	public void Add(T item)
	{
		if (_buffer == null || size == _buffer.Length)
		{
			AllocateMore();
		}
		_buffer[size++] = item;
	}

	/// <summary>
	/// IndexOf is private in this stub, while NGUI's BetterList offers it publicly.
	/// </summary>
	private int IndexOf(T item)
	{
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		for (int i = 0; i < size; i++)
		{
			if (comparer.Equals(_buffer[i], item))
			{
				return i;
			}
		}
		return -1;
	}

	public bool Remove(T item)
	{
		int index = IndexOf(item);
		if (index < 0)
		{
			return false;
		}
		RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size)
		{
			return;
		}
		size--;
		System.Array.Copy(_buffer, index + 1, _buffer, index, size - index);
		_buffer[size] = default(T);
	}

	public T Pop()
	{
		if (size == 0)
		{
			return default(T);
		}
		size--;
		T item = _buffer[size];
		_buffer[size] = default(T);
		return item;
	}

	/// <summary>
	/// Stable insertion sort, so items that compare equal keep their order.
	/// </summary>
	public void Sort(CompareFunc comparer)
	{
		for (int i = 1; i < size; i++)
		{
			T item = _buffer[i];
			int j = i - 1;
			while (j >= 0 && comparer(_buffer[j], item) > 0)
			{
				_buffer[j + 1] = _buffer[j];
				j--;
			}
			_buffer[j + 1] = item;
		}
	}
}
