// Stand-in for NGUI's BetterList<T>, written for Full Blast from its callers; not NGUI's code.
using System;

/// <summary>A growable array: `buffer` holds the items, `size` how many are in use. Clear only resets size.</summary>
public class BetterList<T>
{
	public T[] buffer = new T[0];
	public int size = 0;

	/// <summary>Reads the buffer directly, as NGUI does: a slot past `size` still holds what it held before Clear.</summary>
	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, buffer.Length * 2));
		buffer[size++] = item;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size) throw new ArgumentOutOfRangeException("index");
		--size;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	/// <summary>Forgets the items without releasing the buffer (the old references stay in it).</summary>
	public void Clear() { size = 0; }
}
