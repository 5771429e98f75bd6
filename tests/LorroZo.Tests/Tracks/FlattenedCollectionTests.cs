using System;
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace LorroZo.Tests.Tracks
{
    public class FlattenedCollectionTests
    {
        sealed class Item : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
        }

        [Fact]
        public void Clearing_a_child_collection_raises_Refreshed_once_it_is_added()
        {
            var child = new NotifyingCollection<Item> { new Item() };
            var flattened = new FlattenedCollection<Item>();
            int refreshed = 0;
            flattened.Refreshed += (s, e) => refreshed++;

            flattened.AddItem(child);
            child.Clear();
            flattened.RemoveItem(child);
            child.Clear();

            Assert.Equal(1, refreshed);
        }

        [Fact]
        public void Every_enumeration_yields_the_items_of_all_children_past_an_empty_one()
        {
            var flattened = new FlattenedCollection<Item>();
            flattened.AddItem(new NotifyingCollection<Item> { new Item() });
            flattened.AddItem(new NotifyingCollection<Item>());
            flattened.AddItem(new NotifyingCollection<Item> { new Item(), new Item() });

            Assert.Equal(3, flattened.Cast<Item>().Count());
            Assert.Equal(3, flattened.Cast<Item>().Count());
        }
    }
}
