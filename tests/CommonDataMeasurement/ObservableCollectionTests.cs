/*
 * Checks the CollectionChanged events of the library's ObservableCollection<T>. Each test starts
 * with "a", "b" and "c" and records every later event in order, so it can check each event's
 * action and the items it carries.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using Xunit;

namespace DravoVanSoftware.Tests.CommonDataMeasurement
{
    public class ObservableCollectionTests
    {
        private readonly ObservableCollection<string> list = new ObservableCollection<string>();
        private readonly List<NotifyCollectionChangedEventArgs<string>> events = new List<NotifyCollectionChangedEventArgs<string>>();

        public ObservableCollectionTests()
        {
            list.Add("a");
            list.Add("b");
            list.Add("c");
            // The handler is attached after the three adds, so setup raises no recorded events.
            list.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs<string> e) { events.Add(e); };
        }

        [Fact]
        public void EveryChangeReportsItsItems()
        {
            list.Insert(0, "z");
            list.Remove("b");
            // By now "z" sits at index 0, so setting index 0 replaces "z".
            list[0] = "y";

            Assert.Equal(new[] { "y", "a", "c" }, list);
            Assert.Equal(3, events.Count);
            Assert.Equal(NotifyCollectionChangedAction.Add, events[0].Action);
            Assert.Equal(new[] { "z" }, events[0].NewItems);
            Assert.Equal(NotifyCollectionChangedAction.Remove, events[1].Action);
            Assert.Equal(new[] { "b" }, events[1].OldItems);
            // Replacing through the indexer raises Change carrying both the old and the new item.
            Assert.Equal(NotifyCollectionChangedAction.Change, events[2].Action);
            Assert.Equal(new[] { "z" }, events[2].OldItems);
            Assert.Equal(new[] { "y" }, events[2].NewItems);
        }

        [Fact]
        public void ClearReportsOneRemoveWithAllItems()
        {
            list.Clear();
            // Clearing an already empty list raises no event.
            list.Clear();

            Assert.Single(events);
            Assert.Equal(NotifyCollectionChangedAction.Remove, events[0].Action);
            // One Remove event carries all the cleared items, in order.
            Assert.Equal(new[] { "a", "b", "c" }, events[0].OldItems);
        }

        [Fact]
        public void MoveUpAndDownSwapNeighboursButNotPastTheEnds()
        {
            Assert.True(list.MoveUp("b"));
            Assert.Equal(new[] { "b", "a", "c" }, list);
            // An item already at the top cannot move up and returns false.
            Assert.False(list.MoveUp("b"));
            Assert.True(list.MoveDown("a"));
            Assert.Equal(new[] { "b", "c", "a" }, list);
            Assert.False(list.MoveDown("a"));
            // An item not in the list returns false.
            Assert.False(list.MoveDown("x"));

            // Only the two moves that succeeded raised events, both with the Move action.
            Assert.Equal(2, events.Count);
            Assert.Equal(NotifyCollectionChangedAction.Move, events[0].Action);
        }
    }
}
