/*
 * Builds and holds the game's item catalogue and rolls loot from it. create_types must run first:
 * it reads item descriptors and loot packs from a JSON data file, adds fourteen rune types, then
 * generates leveled weapons, ranged weapons, armor and rings into the shared static `types` map.
 * Lookups and the loot methods read those static maps. make_loot walks a loot pack in two passes:
 * mandatory entries first, then weighted random draws for the optional ones. Coin results are
 * split into gold, silver and copper stacks.
 */
using System;
using System.Collections.Generic;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.item
{
    /// <summary>
    /// One instance per item kind, shared by every item of that kind; per-item data such as stack
    /// counts live in Item, which is built from an ItemType and a quantity.
    /// </summary>
    class ItemType
    {
        /// <summary>
        /// Main registry keyed by item key; filled by create_types and cleared at its start.
        /// </summary>
        public static Dictionary<string,ItemType> types = new Dictionary<string,ItemType>();
        /// <summary>
        /// Cleared together with `types` in create_types; get_by_recipekey reads it and throws when
        /// the key is absent.
        /// </summary>
        public static Dictionary<string, ItemType> types_by_recipekey = new Dictionary<string, ItemType>();

        /// <summary>
        /// Loot packs by key; create_types does not clear this map and keeps the first pack seen
        /// for a key.
        /// </summary>
        public static Dictionary<string, LootPack> loot_packs = new Dictionary<string, LootPack>();

        private SpriteModel model;
        public SpriteModel Model { get { return model; } }

        private SpriteModel cell_model;
        public SpriteModel CellModel { get { return cell_model; } }

        private EItemType etype = EItemType.undefined;
        public EItemType Type { get { return etype; } }

        /// <summary>
        /// Stackable default; every generated weapon, armor and ring overwrites this with 1 right
        /// after construction.
        /// </summary>
        private int stack_max = 99;
        public int StackMax { get { return stack_max; } }

        /// <summary>
        /// Set to 1 by the descriptor constructor for tool and tool_consumable items, otherwise
        /// left at 0.
        /// </summary>
        private int craft_type = 0;
        public int CraftType { get { return craft_type; } }

        /// <summary>
        /// Starts equal to the item key in both constructors; make_loot compares it against the
        /// three coin keys to route money through loot_money.
        /// </summary>
        private string recipe_key = "";

        public string RecipeKey { get { return recipe_key; } set { recipe_key = value; } }


        /// <summary>
        /// Dictionary indexer, so an unknown key throws KeyNotFoundException rather than returning
        /// null.
        /// </summary>
        public static ItemType get(string key)
        {            
            return types[key];
        }

        public static ItemType get_by_recipekey(string key)
        {
            return types_by_recipekey[key];
        }

        /// <summary>
        /// Collects every descriptor-backed type that lists `key` in any of its three loot_key
        /// slots. Rune types have no descriptor and are skipped. Only weapon, armor and bow types
        /// are filtered by level. An item matching in two slots is added twice, which doubles its
        /// weight in the random picks made by make_loot.
        /// </summary>
        public static List<ItemType> get_by_loot_family(string key, int min_level, int max_level)
        {
            List<ItemType> all = new List<ItemType>();
            foreach (ItemType item_type in types.Values)
            {
                // Types made by the plain constructor, such as the runes, have no descriptor and
                // cannot belong to a loot family.
                if (item_type.item_desc == null)
                    continue;

                if (item_type.item_desc.image_icon == "")
                    continue;

                // Only three loot_key slots are read; the generators fill slot 0 and sometimes
                // slot 1.
                for (int i = 0; i < 3; i++ )
                    if (item_type.item_desc.loot_key[i] == key)
                    {
                        // Bow is type 14 and is not an EItemType member, so it is compared through
                        // the `type` enum instead.
                        if (item_type.item_desc.item_type == (int)EItemType.weapon ||
                            item_type.item_desc.item_type == (int)EItemType.armor ||
                            item_type.item_desc.item_type == (int)type.bow)
                        {
                            // Inclusive on both ends: with min 3 and max 5, levels 3, 4 and 5
                            // pass. Rings and other types skip this check and are added whatever
                            // their level.
                            if (item_type.item_desc.level >= min_level && item_type.item_desc.level <= max_level)
                                all.Add(item_type);
                        }
                        else
                            if (item_type.item_desc.item_type == (int)type.ring)
                            {
                                all.Add(item_type);
                            }
                            else
                                all.Add(item_type);
                    }
            }

            return all;
        }

        /// <summary>
        /// Mandatory entries are always included. Each optional entry gets one independent luck
        /// roll; family entries are not expanded here, so item_key must be a concrete type key.
        /// </summary>
        public static List<ItemType> get_by_lootpack(string key)
        {
            LootPack lootpack = loot_packs[key];

            List<ItemType> list = new List<ItemType>();
            foreach (LootPack.Loot loot in lootpack.loots)
            {
                ItemType item_type = types[loot.item_key];

                if (loot.mandatory)
                    list.Add(item_type);
                else
                {
                    float luck = loot.luck;
                    // Pull takes values 0.000..0.999 in steps of 0.001. With luck 0.25 the pulls
                    // 0..250 pass, which is 251 of 1000 or about 25.1%. Luck 0 still passes on a
                    // zero pull, and a luck of 0.999 or more always passes.
                    float pull = (float)Time.rnd(1000) / 1000f;
                    if (pull <= luck)
                        list.Add(item_type);
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the actual Item list for a pack, with family entries resolved to a random type
        /// within the level range. An unknown pack key yields an empty list rather than throwing.
        /// </summary>
        public static List<Item> make_loot(string lootpack_key,int min_level,int max_level)
        {
            if (!loot_packs.ContainsKey(lootpack_key))
                return new List<Item>();

            // Only the optional draws in the second pass check this cap; mandatory loot is added
            // regardless.
            int max_loot = 10;

            List<ItemType> list = new List<ItemType>();
            List<Item> loots = new List<Item>();

            LootPack lootpack = loot_packs[lootpack_key];

            // Counts optional entries to decide how many random draws the second pass makes. For
            // example, a pack with two mandatory and three optional entries gets three draws.
            int not_mandatory_count = 0;
            foreach (LootPack.Loot loot in lootpack.loots)
            {
                ItemType item_type = null;

                // Resolved for every entry, including optional ones; for an optional entry the
                // result is not added in this pass.
                if (loot.family)
                {
                    List<ItemType> possible_items = get_by_loot_family(loot.item_key,min_level,max_level);
                    item_type = possible_items[Time.rnd(possible_items.Count)];
                }
                else
                    item_type = types[loot.item_key];

                bool loot_me = false;

                if (loot.mandatory)
                    loot_me = true;
                else
                    not_mandatory_count++;

                int out_num = 0;
                int min = loot.qty_min;
                int max = loot.qty_max;

                // Time.rnd(max - min + 1) + min yields min..max, since rnd(n) returns 0..n-1. With
                // qty_min 1 and qty_max 1 the roll is always 1; with qty_min 0 a zero roll adds
                // nothing.
                out_num = Time.rnd(max - min + 1) + min;

                if (loot_me && out_num > 0)
                {
                    // Whichever coin key matched, the rolled quantity is read as a copper total
                    // and repacked by loot_money.
                    if(item_type.recipe_key=="coingold00" ||
                        item_type.recipe_key == "coinsilver00" ||
                        item_type.recipe_key == "coincopper00")
                        loot_money(out_num,loots);
                    else 
                    {
                        Item loot_me_item = new Item(item_type, out_num);
                        loots.Add(loot_me_item);
                    }
                }
            }

            // Draws are made with replacement, so one optional entry can drop several times while
            // another never comes up.
            while (not_mandatory_count > 0)
            {
                LootPack.Loot loot = lootpack.loots[Time.rnd(lootpack.loots.Count)];

                // Skipping without decrementing redraws until an optional entry is hit. The count
                // is nonzero only if the pack has an optional entry, so the loop ends.
                if (loot.mandatory)
                    continue;

                float luck = loot.luck;
                float pull = (float)Time.rnd(1000) / 1000f;
                

                // The cap is checked before adding. A money drop can add up to three stacks, so
                // the list can end slightly above ten.
                if (pull <= luck && loots.Count < max_loot)
                {
                    ItemType item_type;
                    if (loot.family)
                    {
                        List<ItemType> possible_items = get_by_loot_family(loot.item_key, min_level, max_level);
                        item_type = possible_items[Time.rnd(possible_items.Count)];
                    }
                    else
                        item_type = types[loot.item_key];

                    int out_num = 0;
                    int min = loot.qty_min;
                    int max = loot.qty_max;

                    out_num = Time.rnd(max - min + 1) + min;

                    if (out_num > 0)
                    {
                        if (item_type.recipe_key == "coingold00" ||
                        item_type.recipe_key == "coinsilver00" ||
                        item_type.recipe_key == "coincopper00")
                            loot_money(out_num, loots);
                        else
                        {
                            Item loot_me_item = new Item(item_type, out_num);
                            loots.Add(loot_me_item);
                        }
                    }
                }

                // One draw is consumed whether or not the luck roll or the cap let anything
                // through.
                not_mandatory_count--;
            }

            return loots;
        }

        /// <summary>
        /// Treats qty as copper units, with 100 copper to a silver and 100 silver to a gold. Each
        /// nonzero denomination is appended as its own stack.
        /// </summary>
        static void loot_money(int qty,List<Item> loots)
        {
            // For qty 12345: copper is 45, silver is 12345 % 10000 = 2345, then / 100 = 23, and
            // gold is 1. That gives three stacks: 1 gold, 23 silver and 45 copper.
            int copper = qty % 100;
            int silver = (qty % 10000) / 100;
            int gold = (qty / 10000);

            if (gold > 0)
            {
                ItemType m_item = ItemType.types["coingold00"];
                loots.Add(new Item(m_item, gold));
            }

            if (silver > 0)
            {
                ItemType m_item = ItemType.types["coinsilver00"];
                loots.Add(new Item(m_item, silver));
            }

            if (copper > 0)
            {
                ItemType m_item = ItemType.types["coincopper00"];
                loots.Add(new Item(m_item, copper));
            }
        }

        /// <summary>
        /// Values are implicit (none 0 to equip 7) and are cast straight from the descriptor's
        /// action_code, so reordering members changes what data codes mean.
        /// </summary>
        public enum EItemAction
        {
            none = 0,
            eat,
            drink,
            use,
            plant,
            learn,
            deploy,
            equip,
        }

        private EItemAction action = EItemAction.none;
        public EItemAction Action { get { return action; } }

        public string Name { get { return name; } }

        
        /// <summary>
        /// Numbers match item_type codes in the data file. The constructor casts any code, so 13
        /// (ring) and 14 (bow) are stored as unnamed EItemType values.
        /// </summary>
        public enum EItemType
        {
            undefined = 0,
            potion = 1,
            food = 2,
            drink = 3,
            reagent = 4,
            recipe = 5,
            magic_scroll = 6,
            weapon = 7,
            armor = 8,
            tool = 9,
            plan = 10,
            tool_consumable = 11,
        }

        // Item types of the gear and scrolls, as numbered in the data (13 ring, 14 ranged).
        public enum type { scroll = 5, sword = 7, armor = 8, ring = 13, bow = 14 }

        string key = "";

        string name = "";

        /// <summary>
        /// For types without a descriptor, such as runes. Their ItemDesc stays null, which keeps
        /// them out of loot families.
        /// </summary>
        public ItemType(string key,string name, EItemAction action, string modelname, string modelname_cell="")
        {
            this.name = name;
            this.key = key;
            this.recipe_key = key;
            this.action = action;
            this.model = Sprite.get_m(modelname);
            item_desc = null;

            // An empty cell model name falls back to the icon model, so both properties always
            // point to a model lookup.
            if (modelname_cell == "")
                modelname_cell = modelname;

            this.cell_model = Sprite.get_m(modelname_cell);           
        }

        /// <summary>
        /// Copies display and gameplay fields out of a data descriptor and keeps a reference to it
        /// for later loot-family and level checks.
        /// </summary>
        public ItemType(ItemDesc id) 
        {
            this.name = id.name;
            this.key = id.id;
            this.recipe_key = id.id;
            this.action = (EItemAction)id.action_code;
            this.model = Sprite.get_m(id.image_icon);
            this.quality = id.quality;

            // Writes the fallback back into the descriptor itself, so callers reading
            // id.image_zone afterwards see the icon name.
            if (id.image_zone == "")
                id.image_zone = id.image_icon;

            this.cell_model = Sprite.get_m(id.image_zone);

            if (id.item_type == (int)EItemType.tool 
                || id.item_type == (int)EItemType.tool_consumable)
                craft_type = 1;

            // Set after craft_type is decided. stack_max is not read from the descriptor, so every
            // data item keeps the default of 99.
            this.etype = (EItemType)id.item_type;

            item_desc = id;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when a type with the same key is already
        /// registered.
        /// </summary>
        private static ItemType create(string key, string name, EItemAction action,string modelname,string modelname_cell="")
        {
            ItemType it = new ItemType(key, name, action, modelname, modelname_cell);
            types.Add(key, it);
            return it;
        }

        private int quality = 0;
        public int Quality { get { return quality; } set { quality = value; } }

        private ItemDesc item_desc = null;

        public ItemDesc ItemDesc { get { return item_desc; } }

        /// <summary>
        /// Order matters: the file items go in first, then the runes, then the generated gear. A
        /// generated or rune key that repeats a data-file id makes Add throw and stops the rest of
        /// the load.
        /// </summary>
        public static void create_types()
        {
            ItemType new_type = null;

            string item_desc_str = System.IO.File.ReadAllText(Troll.path_res+"data/items.items");
            FileItem f = Newtonsoft.Json.JsonConvert.DeserializeObject<FileItem>(item_desc_str);
            // Loot packs are not cleared here, so on a reload a pack whose key already exists
            // keeps its earlier contents.
            types.Clear();
            types_by_recipekey.Clear();

            foreach (ItemDesc id in f.items)
            {
                new_type = new ItemType(id);
                types.Add(new_type.key, new_type);
            }

            // Makes rune01 through rune14; the key doubles as the name, and the sprite is
            // items.runeNN.
            for (int i = 1; i < 15; i++)
            {
                string num = i.ToString().PadLeft(2, '0');
                create("rune" + num, "rune" + num, EItemAction.none, "items.rune" + num, "");
            }

            foreach (LootPack loot_pack in f.lootpack)
            {
                if (loot_packs.ContainsKey(loot_pack.key))
                    continue;

                loot_packs.Add(loot_pack.key, loot_pack);
            }

            // The generated gear picks graphics and adjectives at random. Their ids are fixed by
            // level and quality, but their looks and names differ between runs.
            create_random_weapon(); 
            create_random_rangedweapon();
            create_random_armor();
            create_random_ring();
            
        }

        /// <summary>
        /// For each of 12 levels and 3 qualities, makes one blade (a sword, axe or mace) and one
        /// dagger. That is 72 equippable types, keyed wps0_LL_QN and wps1_LL_QN.
        /// </summary>
        private static void create_random_weapon()
        {
            //blades
            string[] weapon_grapich =new string[3*5];
            string[] weapon_zone_grapich = new string[3 * 5];
            string[] weapon_name = new string[3 * 5];

            //daggers
            string[] dw_grapich = new string[8];
            string[] dw_zone_grapich = new string[8];
            string[] dw_name = new string[8];
            

            List<string>[] adjectives = new List<string>[3] { new List<string>(), new List<string>(), new List<string>() };
            // Indexed by quality - 1, so quality 1..3 scale attack by 0.6, 0.75 and 1.
            float[] quality_mult = new float[3] { 0.6f, 0.75f, 1f };

            adjectives[0].Add("crappy");
            adjectives[0].Add("basic");
            adjectives[0].Add("bad quality");

            // Quality-2 names can use the empty adjective, which gives a name with a leading space
            // such as " Axe lvl 4".
            adjectives[1].Add("");
            adjectives[1].Add("standard");
            adjectives[1].Add("average quality");

            adjectives[2].Add("great");
            adjectives[2].Add("excellent");
            adjectives[2].Add("shining");

            // Layout of the 15 slots: swords 0-4, axes 5-9, maces 10-14, so one rnd(15) picks the
            // weapon kind and its graphic together.
            for (int i = 0; i < 5; i++)
            {
                string num = i.ToString().PadLeft(2, '0');


                weapon_grapich[i] = "items.sword" + num;
                weapon_name[i] = "Sword";

                weapon_grapich[i + 5] = "items.axe" + num;
                weapon_name[i + 5] = "Axe";

                weapon_grapich[i + 10] = "items.mace" + num;
                weapon_name[i + 10] = "Mace";


                weapon_zone_grapich[i] = "items.sword_zone" + num;
                weapon_zone_grapich[i + 5] = "items.axe_zone" + num;
                weapon_zone_grapich[i + 10] = "items.mace_zone" + num;                
            }

            for (int i = 0; i < 8; i++)
            {
                string num = i.ToString().PadLeft(2, '0');

                dw_grapich[i] = "items.dagger" + num;
                dw_name[i] = "Dagger";

                dw_zone_grapich[i] = "items.dagger_zone" + num;
            }

            int base_dmg = 23;

            for (int i = 1; i < 13; i++)
            {
                for (int j = 1; j < 4; j++)
                {
                    // A fresh random graphic per level and quality, independent of the dagger
                    // chosen below.
                    int index = Time.rnd(15);

                    string image_icon = weapon_grapich[index];
                    string image_zone = weapon_zone_grapich[index];

                    ItemDesc id = new ItemDesc();

                    id.item_type = (int)EItemType.weapon;

                    id.image_zone = image_zone;
                    id.image_icon = image_icon;

                    id.family_id = "weapon";
                    id.quality = j;
                    id.level = i;

                    // Level is zero-padded, so level 5 quality 2 gives "wps0_05_Q2".
                    id.id = "wps0_" + i.ToString().PadLeft(2, '0') + "_Q" + id.quality;
                    id.name = adjectives[id.quality-1][Time.rnd(adjectives[id.quality - 1].Count)] + " " + weapon_name[index] + " lvl " + i;
                    id.action_code = (int)EItemAction.equip;
            
                    id.fx_type[0] = (int)ItemDesc.EItemFXType.stat;
                    id.fx_fieldkey[0] = "player.attack";
                    // Attack is 23 * level * multiplier; level 5 quality 2 gives 23 * 5 * 0.75 =
                    // 86.25, and level 12 quality 3 gives 276.
                    id.fx_qty[0] =base_dmg * id.level * quality_mult[id.quality-1];

                    // Melee and ranged gear share the wps_qN family through slot 1, so a wps_q2
                    // loot entry can yield either.
                    id.loot_key[0] = "weapon_q" + id.quality;
                    id.loot_key[1] = "wps_q" + id.quality;

                    ItemType it = new ItemType(id);
                    it.stack_max = 1;
                    types.Add(it.key, it);


                    index = Time.rnd(8);

                    image_icon = dw_grapich[index];
                    image_zone = dw_zone_grapich[index];

                    id = new ItemDesc();

                    id.item_type = (int)EItemType.weapon;
                    // Subtype 1 marks the dagger; the blade descriptor leaves item_utype unset.
                    id.item_utype = 1;

                    id.image_zone = image_zone;
                    id.image_icon = image_icon;

                    id.family_id = "weapon";
                    id.quality = j;
                    id.level = i;

                    id.id = "wps1_" + i.ToString().PadLeft(2, '0') + "_Q" + id.quality;
                    id.name = adjectives[id.quality - 1][Time.rnd(adjectives[id.quality - 1].Count)] + " " + dw_name[index] + " lvl " + i;
                    id.action_code = (int)EItemAction.equip;

                    id.fx_type[0] = (int)ItemDesc.EItemFXType.stat;
                    id.fx_fieldkey[0] = "player.attack";
                    id.fx_qty[0] = base_dmg * id.level * quality_mult[id.quality-1];

                    id.loot_key[0] = "weapon_q" + id.quality;
                    id.loot_key[1] = "wps_q" + id.quality;

                    it = new ItemType(id);
                    it.stack_max = 1;
                    types.Add(it.key, it);
                }
            }
        }

        /// <summary>
        /// Same 12-by-3 grid as melee weapons, with a bow (variant 0) and a crossbow (variant 1)
        /// per cell, giving 72 types keyed rwpsV_LL_QN.
        /// </summary>
        private static void create_random_rangedweapon()
        {
            string[] weapon_grapich = new string[2 * 8];
            string[] weapon_zone_grapich = new string[2 * 8];
            string[] weapon_name = new string[2 * 8];

            string[] weapon_ammo_type =new string[2] { "dex", "str" };

            List<string>[] adjectives = new List<string>[3] { new List<string>(), new List<string>(), new List<string>() };
            float[] quality_mult = new float[3] { 0.6f, 0.75f, 1f };

            adjectives[0].Add("crappy");
            adjectives[0].Add("basic");
            adjectives[0].Add("bad quality");

            adjectives[1].Add("");
            adjectives[1].Add("standard");
            adjectives[1].Add("average quality");

            adjectives[2].Add("great");
            adjectives[2].Add("excellent");
            adjectives[2].Add("shining");

            for (int i = 0; i < 8; i++)
            {
                string num = i.ToString().PadLeft(2, '0');


                weapon_grapich[i] = "items.bow" + num;
                weapon_name[i] = "Bow";

                weapon_grapich[i + 8] = "items.crossbow" + num;
                weapon_name[i + 8] = "Crossbow";

                weapon_zone_grapich[i] = "items.bow_zone" + num;
                weapon_zone_grapich[i + 8] = "items.crossbow_zone" + num;            
            }

            int base_dmg = 23;

            for (int level = 1; level < 13; level++)
            {
                for (int quality = 1; quality < 4; quality++)
                {
                    int half = weapon_grapich.Length/2;

                    // One index is drawn per cell and reused by both variants, so the bow and
                    // crossbow of a tier share the same graphic number.
                    int index = Time.rnd(half);

                    for (int variant = 0; variant < 2; variant++)
                    {

                        // Bows fill slots 0-7 and crossbows 8-15, so half * variant + index
                        // selects the same number within each half.
                        string image_icon = weapon_grapich[half*variant+index];
                        string image_zone = weapon_zone_grapich[half*variant+index];

                        ItemDesc id = new ItemDesc();

                        // Stored as type 14, which get_by_loot_family treats like weapons and
                        // armor for level filtering.
                        id.item_type = (int)type.bow;
                        id.item_utype = variant;

                        id.image_zone = image_zone;
                        id.image_icon = image_icon;

                        id.family_id = "rangedweapon";
                        id.quality = quality;
                        id.level = level;

                        id.id = "rwps"+variant+"_" + level.ToString().PadLeft(2, '0') + "_Q" + id.quality;
                        id.name = adjectives[id.quality - 1][Time.rnd(adjectives[id.quality - 1].Count)] + " " + weapon_name[half*variant+index] + " lvl " + level;
                        id.action_code = (int)EItemAction.equip;

                        id.fx_type[0] = (int)ItemDesc.EItemFXType.stat;
                        id.fx_fieldkey[0] = "player.ranged_attack";
                        id.fx_qty[0] = base_dmg * id.level * quality_mult[id.quality - 1];

                        // Variant 0 joins rweapon_dex_qN and variant 1 joins rweapon_str_qN,
                        // following weapon_ammo_type.
                        id.loot_key[0] = "rweapon_" + weapon_ammo_type[variant]+"_q" + id.quality;
                        id.loot_key[1] = "wps_q" + id.quality;

                        ItemType it = new ItemType(id);
                        it.stack_max = 1;
                        types.Add(it.key, it);
                    }
                }
            }
        }

        /// <summary>
        /// Makes one armor type per level and quality, 36 in all, keyed armorLL_QN, each with a
        /// random look out of seven.
        /// </summary>
        private static void create_random_armor()
        {
            string[] armor_grapich = new string[7];
            string[] armor_zone_grapich = new string[7];
            string[] armor_name = new string[7];

            string[] armor_types = new string[7] {"basic","fire","green","ice","death","void","gold"};

            List<string>[] adjectives = new List<string>[3] { new List<string>(), new List<string>(), new List<string>() };
            float[] quality_mult = new float[3] { 0.8f, 0.9f, 1f };

            adjectives[0].Add("crappy");
            adjectives[0].Add("basic");
            adjectives[0].Add("bad quality");

            adjectives[1].Add("");
            adjectives[1].Add("standard");
            adjectives[1].Add("average quality");

            adjectives[2].Add("great");
            adjectives[2].Add("excellent");
            adjectives[2].Add("shining");

            for (int i = 0; i < 7; i++)
            {
                armor_grapich[i] = "items.armor_"+armor_types[i]+"00";
                armor_name[i] = "Armor";

                armor_zone_grapich[i] = "items.armor_"+armor_types[i]+"_zone00";
            }

            int base_count = 10;

            for (int level = 1; level < 13; level++)
            {
                for (int quality = 1; quality < 4; quality++)
                {
                    int index = Time.rnd(armor_grapich.Length);

                    string image_icon = armor_grapich[index];
                    string image_zone = armor_zone_grapich[index];

                    ItemDesc id = new ItemDesc();

                    id.item_type = (int)EItemType.armor;
                    id.image_zone = image_zone;
                    id.image_icon = image_icon;

                    id.family_id = "armor";
                    id.quality = quality;
                    id.level = level;

                    id.id = "armor"+level.ToString().PadLeft(2,'0') + "_Q" + id.quality;
                    id.name = adjectives[id.quality - 1][Time.rnd(adjectives[id.quality - 1].Count)] + " " + armor_name[index] + " lvl " + level;
                    id.action_code = (int)EItemAction.equip;

                    id.fx_type[0] = (int)ItemDesc.EItemFXType.stat;
                    id.fx_fieldkey[0] = "player.armor";
                    // Armor is 10 * level * multiplier with a narrower spread: level 7 quality 1
                    // gives 10 * 7 * 0.8 = 56.
                    id.fx_qty[0] = base_count * id.level * quality_mult[id.quality-1];

                    id.loot_key[0] = "armor_q" + id.quality;

                    ItemType it = new ItemType(id);
                    it.stack_max = 1;
                    types.Add(it.key, it);
                }
            }
        }

        /// <summary>
        /// Makes six rings, one per stat, each granting +1 to that stat.
        /// </summary>
        private static void create_random_ring()
        {
            string[] rings_grapich = new string[6];
            string[] rings_zone_grapich = new string[6];
            string[] rings_name = new string[6];

            string[] ring_types = new string[6] { "deathring00", "firering00","goldring00","greenring00","icering00","voidring00" };

            for (int i = 0; i < 6; i++)
            {
                rings_grapich[i] = "items." + ring_types[i];
                rings_name[i] = "Ring";

                rings_zone_grapich[i] = "items." + ring_types[i]+"_zone";
            }

            string[] stat_keys = new string[6] { "a_str", "a_dex", "a_int", "a_def", "a_will", "a_cons" };
            string[] stat_names = new string[6] { "Strength", "Dextirity", "Intelligence", "Defence", "Willpower", "Constitution" };            

            // The loop counter serves as the ring's level, its graphic index and its stat index,
            // pairing ring_types[i] with stat_keys[i].
            for (int level = 0; level < stat_keys.Length; level++)
            {
                    int index = level;

                    string image_icon = rings_grapich[index];
                    string image_zone = rings_zone_grapich[index];

                    ItemDesc id = new ItemDesc();

                    id.item_type = (int)type.ring;

                    id.image_zone = image_zone;
                    id.image_icon = image_icon;

                    id.family_id = "ring";

                    id.quality = 0;
                    // Levels run 0..5, but get_by_loot_family adds rings without a level check, so
                    // this value does not limit ring drops.
                    id.level = level;

                    id.id = "ring"+level.ToString().PadLeft(2,'0');
                    id.name = rings_name[index]+" of "+stat_names[level];
                    id.action_code = (int)EItemAction.equip;

                    id.fx_type[0] = (int)ItemDesc.EItemFXType.stat;
                    id.fx_fieldkey[0] = "player."+stat_keys[level];
                    id.fx_qty[0] = 1f;

                    // Every ring shares the single rings_01 family, so a family entry with that
                    // key picks among all six evenly.
                    id.loot_key[0] = "rings_01";

                    ItemType it = new ItemType(id);
                    it.stack_max = 1;
                    types.Add(it.key, it);
            }
        }
    }
}
