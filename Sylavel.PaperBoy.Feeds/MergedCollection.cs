/*
 * Presents several lists as one read-only IList, with indices running through the lists in array
 * order. Any change to any source is forwarded as a single Reset, so a bound view rebuilds itself.
 * Count, indexing and lookup walk the lists on every call, and nothing is cached. Each source must
 * implement both INotifyCollectionChanged and IList, because the foreach loops cast every element
 * to IList.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Sylavel.PaperBoy.Feeds {
  /// <summary>
  /// Read-only list of the items of several lists, in order
  /// </summary>
  public class MergedCollection : IList, INotifyCollectionChanged, IRefresh {
    private readonly INotifyCollectionChanged[] _lists;

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public MergedCollection(INotifyCollectionChanged[] lists) {
      _lists = lists;
      foreach (INotifyCollectionChanged list in lists)
        list.CollectionChanged += new NotifyCollectionChangedEventHandler(list_CollectionChanged);
    }

    /// <summary>
    /// The source's own event carries indices relative to that source, so a Reset is raised instead
    /// of passing those indices on.
    /// </summary>
    private void list_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      // Copying to a local keeps the handler from becoming null between the test and the call.
      NotifyCollectionChangedEventHandler handler = CollectionChanged;
      if (handler != null)
        handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// Refreshes the lists that can be (a folder's feeds' items), as the list control that binds it does
    /// </summary>
    public void Refresh() {
      foreach (INotifyCollectionChanged list in _lists) {
        IRefresh refresh = list as IRefresh;
        if (refresh != null)
          refresh.Refresh();
      }
    }

    public int Count {
      get {
        int count = 0;
        foreach (IList list in _lists)
          count += list.Count;
        return count;
      }
    }

    public object this[int index] {
      get {
        // With lists of 3 and 5 items, index 4 is not below 3, so it becomes 1 and the second
        // list's item 1 is returned; an index of 8 or more runs past all lists and reaches the
        // throw.
        foreach (IList list in _lists) {
          if (index < list.Count)
            return list[index];
          index -= list.Count;
        }
        throw new ArgumentOutOfRangeException("index");
      }
      set { throw new NotSupportedException(); }
    }

    public int IndexOf(object value) {
      int offset = 0;
      foreach (IList list in _lists) {
        // The first match wins, so an object in two lists gets its position in the earlier one;
        // found at 2 in the second list after a 3-item list, it gives 5.
        int index = list.IndexOf(value);
        if (index >= 0)
          return offset + index;
        offset += list.Count;
      }
      return -1;
    }

    public bool Contains(object value) {
      return IndexOf(value) >= 0;
    }

    public IEnumerator GetEnumerator() {
      foreach (IList list in _lists)
        foreach (object item in list)
          yield return item;
    }

    public void CopyTo(Array array, int index) {
      // Items are written from index onward, with no check beyond what SetValue does.
      foreach (object item in this)
        array.SetValue(item, index++);
    }

    public bool IsReadOnly {
      get { return true; }
    }

    public bool IsFixedSize {
      // Not fixed, since the source lists can still change size.
      get { return false; }
    }

    public bool IsSynchronized {
      get { return false; }
    }

    public object SyncRoot {
      get { return this; }
    }

    public int Add(object value) {
      throw new NotSupportedException();
    }

    public void Clear() {
      throw new NotSupportedException();
    }

    public void Insert(int index, object value) {
      throw new NotSupportedException();
    }

    public void Remove(object value) {
      throw new NotSupportedException();
    }

    public void RemoveAt(int index) {
      throw new NotSupportedException();
    }
  }
}
