/*
 * Tests of NotifyDataChangedEventQueue. While QueueEvents is set, events are held, and those of
 * the same action merge into one event when flushed. Flushing with no listener drops what is held.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using Xunit;

namespace DravoVanSoftware.Tests.CommonData
{
    public class NotifyDataChangedEventQueueTests
    {
        [Fact]
        public void HeldEventsMergeAndFlushInOrder()
        {
            NotifyDataChangedEventQueue queue = new NotifyDataChangedEventQueue();
            List<NotifyDataChangedEventArgs> sent = new List<NotifyDataChangedEventArgs>();
            NotifyDataChangedEventHandler handler = delegate(object sender, NotifyDataChangedEventArgs e) { sent.Add(e); };
            object a = new object(), b = new object();

            // While queuing, no handler is called: all six calls must be held.
            queue.QueueEvents = true;
            queue.OnDataPropertySet(a, "X", handler);
            // The repeated "X" shows up only once, so the merged property list is X, Y.
            queue.OnDataPropertySet(a, "Y", handler);
            queue.OnDataPropertySet(a, "X", handler);
            queue.OnDataItemAdded(b, handler);
            queue.OnDataItemAdded(a, handler);
            queue.OnDataItemRemoved(b, handler);
            Assert.Empty(sent);

            queue.QueueEvents = false;
            // The three events come out by action: property sets, then adds with b before a as
            // they arrived, then the removal.
            queue.FlushEventQueue(handler);

            Assert.Equal(3, sent.Count);
            Assert.Equal(NotifyDataChangedAction.PropertySet, sent[0].Action);
            Assert.Equal(new[] { "X", "Y" }, sent[0].PropertiesSet);
            Assert.Equal(NotifyDataChangedAction.Add, sent[1].Action);
            Assert.Equal(new[] { b, a }, sent[1].NewItems);
            Assert.Equal(NotifyDataChangedAction.Remove, sent[2].Action);
        }

        [Fact]
        public void FlushWithoutListenerDiscardsPendingEvents()
        {
            NotifyDataChangedEventQueue queue = new NotifyDataChangedEventQueue();
            List<NotifyDataChangedEventArgs> sent = new List<NotifyDataChangedEventArgs>();
            queue.QueueEvents = true;
            queue.OnDataItemAdded(new object(), null);
            queue.QueueEvents = false;
            // A null handler still empties the queue, so the next flush has nothing to send.
            queue.FlushEventQueue(null);
            queue.FlushEventQueue(delegate(object sender, NotifyDataChangedEventArgs e) { sent.Add(e); });
            Assert.Empty(sent);
        }
    }
}
