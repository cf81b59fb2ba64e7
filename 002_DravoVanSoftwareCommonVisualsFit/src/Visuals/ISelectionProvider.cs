using System;
using System.Collections;
using System.Collections.Generic;

namespace DravoVanSoftware.Common.Visuals
{
    /// <summary>
    /// A control or view whose selected items others read and set.
    /// </summary>
    public interface ISelectionProvider
    {
        IList SelectedItems { get; set; }
        event EventHandler SelectedItemsChanged;
    }

    /// <summary>
    /// Typed form of <see cref="ISelectionProvider"/>.
    /// </summary>
    public interface ISelectionProvider<ItemType>
    {
        IList<ItemType> SelectedItems { get; set; }
        event EventHandler SelectedItemsChanged;
    }
}
