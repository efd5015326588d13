// Replacement for NGUI's BetterList: a growing list whose count is `size`.
using System.Collections.Generic;

public class BetterList<T>
{
    readonly List<T> mList;

    public BetterList() { mList = new List<T>(); }

    public BetterList(int capacity) { mList = new List<T>(capacity); }

    /// <summary>
    /// Read-only here, while NGUI's BetterList exposes size as a writable public field.
    /// </summary>
    public int size { get { return mList.Count; } }

    public T this[int i] { get { return mList[i]; } set { mList[i] = value; } }

    public void Add(T item) { mList.Add(item); }

    public void RemoveAt(int index) { mList.RemoveAt(index); }

    public bool Contains(T item) { return mList.Contains(item); }

    public void Clear() { mList.Clear(); }
}
