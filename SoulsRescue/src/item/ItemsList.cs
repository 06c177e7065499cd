/*
 * Holds a fixed number of item slots, such as the player's bag that Recipe reads, and moves
 * quantities in and out of them. Pushing first tops up existing stacks of the same type to their
 * stack limit, and only then puts the remainder in the first empty slot. Counting and removal by
 * recipe key sum or drain matching stacks across all slots. push and set record this list and the
 * slot index on each placed item, and sort_by_type rewrites that index after compacting the slots.
 */
using welleren.soulsrescue.roguelike.life;
using System.Collections.Generic;

namespace welleren.soulsrescue.roguelike.item
{
    class ItemsList
    {
        /// <summary>
        /// Slot capacity fixed by the constructor, not the number of occupied slots.
        /// </summary>
        public int Count { get { return count; } }

        private Item[] list = null;
        private int count = 0;
        // The slot of the stack that took the last of a push merged whole.
        private int merged_idx = -1;

        /// <summary>
        /// Every slot starts empty, so count and list.Length stay equal, and methods use them
        /// interchangeably as the loop bound.
        /// </summary>
        public ItemsList(int count)
        {
            this.count = count;
            this.list = new Item[count];
        }

        public bool push(string item_name, int qty, bool toequip = false)
        {
            Item litem = new Item(ItemType.get(item_name), qty);
            bool ret = this.push(litem);
            // A push that merges wholly into existing stacks leaves the new Item at zero and never
            // stores it, so the caller gets the stack at merged_idx instead; a zero-quantity push
            // keeps the empty new Item.
            if (litem.Qty == 0 && qty > 0) litem = list[merged_idx];
            if (ret && toequip)
                Player.instance.equip(litem, -1);
            return ret;
        }

        public bool push(string item_name, int qty, ref Item ret_item)
        {
            Item litem = new Item(ItemType.get(item_name), qty);
            bool ret = this.push(litem);
            // Same replacement as the other string overload, so ret_item points at an object the
            // list actually holds.
            if (litem.Qty == 0 && qty > 0) litem = list[merged_idx];
            if (ret)
                ret_item = litem;
            else
                ret_item = null;
            return ret;
        }

        /// <summary>
        /// Returns true when the whole quantity fits. On false, whatever was merged into stacks
        /// stays merged, and item keeps only the part that found no slot.
        /// </summary>
        public bool push(Item item)
        {
            for (int d = 0; d < this.count; ++d)
            {
                if (list[d] == null)
                    continue;

                if (list[d].ItemType == item.ItemType)
                {
                    int qty = item.Qty;

                    // With StackMax 10, a stack of 7 and a push of 5, 12 >= 10 gives qty 3: the
                    // stack becomes 10, item keeps 2, and the loop moves on to later stacks of the
                    // same type.
                    if (list[d].Qty + item.Qty >= item.ItemType.StackMax)
                    {
                        qty = item.ItemType.StackMax - list[d].Qty;
                    }
                    // A stack already above StackMax would give a negative share, so it takes
                    // nothing instead of giving quantity back.
                    if (qty < 0)
                        qty = 0;

                    list[d].Qty += qty;
                    item.Qty -= qty;

                    // Stops at the first stack that finishes the push, so merged_idx names that
                    // stack for the string overloads.
                    if (item.Qty == 0)
                    {
                        merged_idx = d;
                        break;
                    }
                }
            }

            // Only the remainder takes a new slot, and it occupies the lowest empty index.
            if (item.Qty > 0)
            {
                for (int d = 0; d < this.count; ++d)
                {
                    if (list[d] == null)
                    {
                        list[d] = item;
                        item.source_list = this;
                        item.source_idx = d;
                        return true;
                    }
                }
            }
            // Also true for a zero-quantity item with no matching stack, which is never stored.
            if (item.Qty == 0)
                return true;
            return false;
        }

        public Item get(int id)
        {
            return list[id];
        }

        /// <summary>
        /// Draws from one stack only: the first non-empty slot of that type.
        /// </summary>
        public Item get(ItemType type, int qty)
        {
            for (int d = 0; d < this.list.Length; ++d)
            {
                Item item = list[d];
                if (item != null && item.Qty > 0 && item.ItemType == type)
                {
                    // The returned object is the stack itself, now reduced. Asking for more than
                    // it holds drives Qty negative and empties the slot.
                    item.Qty -= qty;

                    if (item.Qty <= 0)
                        list[d] = null;

                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Points the new item at this list and slot, but leaves a replaced item's back-references
        /// untouched.
        /// </summary>
        public void set(int id, Item item)
        {
            list[id] = item;
            if (item != null)
            {
                item.source_list = this;
                item.source_idx = id;
            }
        }
        /// <summary>
        /// Matches on RecipeKey, so different item types sharing a key add together.
        /// </summary>
        public int get_qty(string key)
        {
            int qty = 0;

            foreach (Item item in list)
                if (item != null && item.ItemType.RecipeKey == key)
                    qty += item.Qty;
            return qty;
        }
        public void remove(string key, int qty)
        {
            // All or nothing: with stacks of 4 and 6, removing 7 empties the first stack and
            // leaves 3 in the second; removing 11 changes nothing.
            if (get_qty(key) >= qty)
            {
                while (qty > 0)
                {
                    for (int d = 0; d < list.Length; ++d)
                    {
                        if (list[d] == null)
                            continue;

                        if (list[d].ItemType.RecipeKey == key)
                        {
                            int removing = qty;

                            // Takes at most what the slot holds; once qty reaches zero, later
                            // matching slots lose nothing.
                            if (list[d].Qty - removing < 0)
                                removing = list[d].Qty;

                            qty -= removing;
                            list[d].Qty -= removing;

                            if (list[d].Qty <= 0)
                                list[d] = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Compares by reference and empties every slot holding that exact object.
        /// </summary>
        public void remove(Item item)
        {
            for (int d = 0; d < list.Length; ++d)
                if (list[d] == item)
                    list[d] = null;
        }
        public void clear()
        {
            for (int d = 0; d < this.count; ++d)
            {
                list[d] = null;
            }
        }
        public void sort_by_type()
        {
            // Sorted by a combined key, so one pass over lst.Values yields items in display order.
            SortedDictionary<int, Item> lst = new SortedDictionary<int, Item>();
            Dictionary<int, int> ordered_types = new Dictionary<int, int>();

            {// sorting types
                // Rank follows insertion order: ingredient 0, food 1, and so on through shield 13.
                int idx = 0;
                ordered_types.Add((int)ItemDesc.ItemType.ingredient, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.food, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.flask, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.consumable_tool,  idx++);
                ordered_types.Add((int)ItemDesc.ItemType.holding_tool,idx++); 
                                  
                ordered_types.Add((int)ItemDesc.ItemType.helmet, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.armor, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.boots, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.casting_rod, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.cape, idx++);
                                  
                ordered_types.Add((int)ItemDesc.ItemType.rune, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.weapon, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.special, idx++);
                ordered_types.Add((int)ItemDesc.ItemType.shield, idx++);
            }

            int idp = 0;
            foreach (Item item in list)
            {
                if (item == null)
                {
                    continue;
                }

                // Key is rank times 1000000 plus the item's position among occupied slots, which
                // keeps the original order within a type. A food at position 0 gets 1000000, and
                // an ingredient at position 1 gets 1, so the ingredient comes first. Unlisted
                // types use their raw type value as rank.
                int key = 0;
                if (ordered_types.ContainsKey(item.ItemType.ItemDesc.item_type))
                    key = ordered_types[item.ItemType.ItemDesc.item_type] * 1000000;
                else
                    key = item.ItemType.ItemDesc.item_type * 1000000;

                key += idp;
                lst.Add(key, item);
                ++idp;
            }

            // Empties every slot before refilling from the front, so gaps close up and the
            // occupied slots end up contiguous from index 0.
            for (int d = 0; d < list.Length; ++d)
                list[d] = null;

            idp = 0;
            foreach (Item item in lst.Values)
            {
                list[idp] = item;
                item.source_idx = idp;
                ++idp;
            }
        }
    }
}
