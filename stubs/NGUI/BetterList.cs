// Stand-in for the NGUI plug-in's BetterList<T>: a growable array whose size field counts the items in use.
using System;
using System.Collections.Generic;

public class BetterList<T>
{
	T[] _buffer = new T[8];
	public int size;

	public T this[int i]
	{
		get { return _buffer[i]; }
		set { _buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == _buffer.Length)
			Array.Resize(ref _buffer, size * 2);
		_buffer[size++] = item;
	}

	public bool Remove(T item)
	{
		int i = Array.IndexOf(_buffer, item, 0, size);
		if (i < 0)
			return false;
		size--;
		Array.Copy(_buffer, i + 1, _buffer, i, size - i);
		_buffer[size] = default(T);
		return true;
	}

	public void Clear()
	{
		Array.Clear(_buffer, 0, size);
		size = 0;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; i++)
			yield return _buffer[i];
	}
}
