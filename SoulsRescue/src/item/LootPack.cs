/*
 * Holds a named, keyed loot pack as a list of entries, each giving an item key, a quantity range,
 * a luck value, and mandatory and family flags. ToString prints the name and entry count, for
 * example "name {3}".
 */
using System.Collections.Generic;

namespace welleren.soulsrescue.roguelike.item
{
    public class LootPack
    {
        public class Loot
        {
            public string item_key = "";
            public int qty_min = 0;
            public int qty_max = 0;
            public float luck = 0f;
            public bool mandatory = false;
            public bool family = false;

            public Loot(string item_id)
            {
                this.item_key = item_id;
            }
        }

        public override string ToString()
        {
            return name + " {" + loots.Count + "}";
        }

        public string name = "";
        public string key = "";

        public List<Loot> loots = new List<Loot>();
    }
}
