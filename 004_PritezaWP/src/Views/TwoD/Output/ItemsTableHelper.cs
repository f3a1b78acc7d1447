/*
 * Gives room objects ids for an item table and counts how often each one is added. An object's id
 * is its position in the dictionary's key sequence; AddItem and GetId return it, and GetItem maps
 * it back to the object.
 */
using Alpha;
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Output
{
    public class ItemsTableHelper
    {
        private readonly Dictionary<RoomObject, int> Items = new Dictionary<RoomObject, int>();
        
        public ItemsTableHelper()
        {
        }

        public int AddItem(RoomObject item)
        {
            if (!Items.ContainsKey(item))
            {
                Items.Add(item, 1);
                // A new object takes the last position, Count - 1.
                return Items.Count - 1;
                // -1 used as 0 for the table.
            }
            else
            {
                Items[item]++;
                return Items.Keys.ToList().IndexOf(item);
            }
        }

        public int GetId(RoomObject item)
        {
            // An unknown object gets 0, the same id as the object in the first position.
            if (Items.ContainsKey(item))
                return Items.Keys.ToList().IndexOf(item);
            else
                return 0;
        }

        public int GetCount(RoomObject item)
        {
            if (Items.ContainsKey(item))
                return Items[item];
            else
                return 0;
        }

        public int GetOriginalCount()
        {
            return Items.Count;
        }

        public RoomObject GetItem(int n)
        {
            var array = Items.Keys.ToArray();
            return array[n];
        }
    }
}
