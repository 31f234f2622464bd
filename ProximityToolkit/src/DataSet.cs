using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ProximityToolkit {
  /// <summary>Stores a collection of Vicon data.</summary>
  [Description("Storage structure for Vicon data.")]
  public class DataSet<T> : System.Collections.Generic.IEnumerable<T> {
    /// <summary>
    /// The dictionary gives lookup by key and the list keeps insertion order for index access and
    /// enumeration; add and remove keep both in step.
    /// </summary>
    internal Dictionary<string, T> dItems = new Dictionary<string, T>();
    internal List<T> lItems = new List<T>();

    /// <summary>Adds an item to the collection.</summary>
    [Description("Adds an item to the collection.")]
    public void AddItem(string key, T newitem) {
      // A duplicate key throws here before the list is touched, so the two stores stay matched.
      dItems.Add(key, newitem);
      lItems.Add(newitem);
    }

    /// <summary>Removes an item from the collection.</summary>
    [Description("Removes an item from the collection.")]
    public void RemoveItem(string key, T olditem) {
      dItems.Remove(key);
      lItems.Remove(olditem);
    }

    /// <summary>Gets the specified item.</summary>
    [Description("Gets the item at the given key.")]
    public T this[string key] {
      get { 
        if (!dItems.ContainsKey(key)) throw new Exception("Item \"" + key + "\" was not found in this collection.");
        return dItems[key];
      }
    }

    /// <summary>Gets the specified item.</summary>
    [Description("Gets the item at the given index.")]
    public T this[int index] {
      get { 
        // Only the upper bound is checked; a negative index falls through to the list, which
        // throws its own exception.
        if (lItems.Count <= index) throw new Exception("No item was found at index " + index + ".");
        return lItems[index];
      }
    }

    /// <summary>Gets the count.</summary>
    [Description("Gets the number of items contained in this collection.")]
    public int Count {
      get { return lItems.Count; }
    }

    /// <summary>Gets the index of the specified item.</summary>
    [Description("Gets the index of the given item.")]
    public int IndexOf(T item) {
      return lItems.IndexOf(item);
    }

    /// <summary>Gets the items in insertion order, as a copy.</summary>
    public List<T> GetList() {
      return new List<T>(lItems);
    }

    /// <summary>Removes every item.</summary>
    public void Clear() {
      dItems.Clear();
      lItems.Clear();
    }

    /// <summary>Gets whether the specified key exists.</summary>
    [Description("Gets whether the specified key exists in the collection.")]
    public bool ContainsKey(string key) {
      return this.dItems.ContainsKey(key);
    }

    /// <summary>Gets an enumerator.</summary>
    public IEnumerator<T> GetEnumerator() {
      return this.lItems.GetEnumerator();
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return this.lItems.GetEnumerator();
    }
  }
}
