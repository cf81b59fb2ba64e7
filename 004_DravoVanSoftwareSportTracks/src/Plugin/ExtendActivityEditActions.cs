/*
 * Supplies the edit actions offered for activities. Nothing is returned when a list of activities
 * is passed. When one activity is passed, the result is copy, edit data tracks and split, in that
 * order. Each action gets its own SingleActivitySelection wrapping that activity as a one-element
 * list.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.Plugin
{
    internal class ExtendActivityEditActions : IExtendActivityEditActions
    {
        /// <summary>
        /// Returns an empty array; being an array, the result is fixed-size and its Add throws
        /// NotSupportedException.
        /// </summary>
        public IList<IAction> GetActions(IList<IActivity> activities)
        {
            return new IAction[] {
                    
            };
        }

        public IList<IAction> GetActions(IActivity activity)
        {
            return new IAction[] {
                    new Actions.Activity.CopyActivity(new SingleActivitySelection(activity)),
                    new Actions.Activity.EditDataTracks(new SingleActivitySelection(activity)),
                    new Actions.Activity.SplitActivity(new SingleActivitySelection(activity)),
            };
        }

        /// <summary>
        /// A selection that holds the one activity the actions were asked for.
        /// </summary>
        private class SingleActivitySelection : ISelectionProvider
        {
            private System.Collections.IList selected;

            public SingleActivitySelection(IActivity activity)
            {
                selected = new IActivity[] { activity };
            }

            public System.Collections.IList SelectedItems
            {
                get { return selected; }
                // Replacing the list raises SelectedItemsChanged; the constructor sets the field
                // directly, so creation raises no event.
                set
                {
                    selected = value;
                    if (SelectedItemsChanged != null)
                        SelectedItemsChanged(this, EventArgs.Empty);
                }
            }

            public event EventHandler SelectedItemsChanged;
        }
    }
}
