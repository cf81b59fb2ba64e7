/*
 * Pairs a value with its display text, which ToString returns. ItemListLabel returns the label of
 * the first entry whose item equals the given one, or an empty string.
 */
using System;
using System.Collections.Generic;

namespace DravoVanSoftware.SportTracks.UI
{
  internal class LabeledItem<T>
  {
    public T Item;
    public string Label;
    public LabeledItem(T item, string label) { Item = item; Label = label; }
    public override string ToString() { return Label; }
    public static string ItemListLabel(T item, IList<LabeledItem<T>> items)
    {
      foreach (LabeledItem<T> i in items) if (item.Equals(i.Item)) return i.Label;
      return "";
    }
  }
}
