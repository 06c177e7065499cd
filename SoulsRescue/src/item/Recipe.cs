/*
 * Keeps a static registry of crafting recipes built from item descriptions. Callers can find a
 * recipe by its output's recipe key, by a ';'-separated ingredient list checked against the
 * player's bag, or list recipes by type and learned state. Each recipe keeps its ingredient keys,
 * required quantities and three rune slots in elements, which check_elements compares with the bag
 * contents. The tools, items and runes arrays feed only get_key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.item
{
    class Recipe
    {
        /// <summary>
        /// Keyed by recipe name; Add throws on a duplicate name.
        /// </summary>
        private static Dictionary<string, Recipe> recipes = new Dictionary<string, Recipe>();
        /// <summary>
        /// Keyed by the output type's RecipeKey; a later recipe for the same output replaces the
        /// earlier one here.
        /// </summary>
        private static Dictionary<string, Recipe> recipes_by_key = new Dictionary<string, Recipe>();
        
        /// <summary>
        /// Index 0 is empty so a rune value of 0 yields no rune. add_elements offsets the second
        /// and third rune values into later parts of this table.
        /// </summary>
        private static string[] runes_key = new string[]{ "", "rEarth", "rAir", "rWater", "rFire", "rDeath", "rVoid", "rEvil", "rNeutral", "rGood", "rSelf", "rOther", "rFree", "rObj", "rEnv" };

        /// <summary>
        /// Builds one recipe for each item description with a positive recipe_final_qty. The
        /// constructor taking the output key registers each one by name and by that key.
        /// </summary>
        public static void create_recipes()
        {
            // Both tables are rebuilt only from the item types present when this runs.
            recipes.Clear();
            recipes_by_key.Clear();
            Recipe lrec = null;

            foreach (ItemType it in ItemType.types.Values)
            {
                if (it.ItemDesc != null)
                {
                    ItemDesc id = it.ItemDesc;
                    if (id.recipe_final_qty > 0)
                    {
                        // The result quantity is always 1; recipe_final_qty only decides whether a
                        // recipe is built.
                        lrec = new Recipe("recipe for " + id.name, (RecipeType)id.recipe_type, id.id, 1);
                        // add_elements rebuilds elements from the whole arrays on every call, so
                        // repeated calls leave the same result. It runs only if at least one
                        // ingredient name is non-empty.
                        for (int d = 0; d < id.recipe_items.Length; ++d)
                            if (id.recipe_items[d] != null && id.recipe_items[d] != "")
                                lrec.add_elements(id.recipe_items, id.recipe_qty, id.recipe_rune[0], id.recipe_rune[1], id.recipe_rune[2]);
                    }
                }
            }
        }
        static private void add_recipe(Recipe recipe)
        {
            // Dictionary.Add throws on a repeated name, while the indexer silently overwrites the
            // key entry.
            recipes.Add(recipe.name, recipe);
            recipes_by_key[recipe.type.RecipeKey] = recipe;
        }

        public static Recipe get(string key)
        {
            if (recipes_by_key.ContainsKey(key))
                return recipes_by_key[key];
            return null;
        }
        public static Recipe get_by_elements(string key)
        {
            // "herb;water;rFire;;" splits into five parts, the empty ones standing for unused rune
            // slots.
            string[] key_splitted = key.Split(';');

            // Returns the first match in dictionary enumeration order, even when several recipes
            // would pass.
            foreach (Recipe rec in recipes.Values)
                if (rec.check_elements(key_splitted))
                    return rec;

            return null;
        }

        public static List<Recipe> get_all(RecipeType type = RecipeType.none, bool known = false)
        {
            List<Recipe> all = new List<Recipe>();

            foreach (Recipe rec in recipes.Values)
            {
                // known limits the list to learned recipes. none and all both accept every type.
                if (known == false || rec.learned == true)
                    if (rec.rtype == type || type == RecipeType.none || type == RecipeType.all)
                        all.Add(rec);
            }

            return all;
        }

        public enum RecipeType
        {
            none = 0,
            witchery = 1,
            alchemy = 2,
            machinery = 3,
            all = 9999
        }

        private string[] tools = new string[3];
        private string[] items = new string[6];
        private string[] runes = new string[3];
        private string name = "";
        public bool learned = false;
        private ItemType type = null;
        private int qty = 1;
        private RecipeType rtype = RecipeType.none;

        /// <summary>
        /// Ingredient keys first, then exactly three rune keys, which may be empty. elements_qty
        /// runs parallel, with 0 meaning no amount is required.
        /// </summary>
        public string[] elements = null;
        public int[] elements_qty = null;

        public int Qty { get { return qty; } }
        public RecipeType RType { get { return rtype; } }
        public ItemType ItemType { get { return type; } }
        public SpriteModel Model { get { return type.Model; } }

        /// <summary>
        /// Unlike the string overload, does not call add_recipe, so get, get_by_elements and
        /// get_all never see the recipe.
        /// </summary>
        public Recipe(string name, RecipeType type, ItemType output_type, int qty = 1)
        {
            this.name = name;
            this.set_result(output_type, qty);
            rtype = type;
        }

        public Recipe(string name, RecipeType type, string output_type, int qty = 1)
        {
            this.name = name;
            this.set_result(ItemType.get(output_type), qty);
            rtype = type;
            add_recipe(this);
        }

        /// <summary>
        /// Fills elements only and leaves elements_qty as it was.
        /// </summary>
        public void add_elements(params string[] sources)
        {
            int total = 0;
            for (int d = 0; d < sources.Length; ++d)
                if (sources[d] != "")
                    total++;

            this.elements = new string[total];
            int id = 0;
            for (int d = 0; d < sources.Length; ++d)
            {
                if (sources[d].Length > 0)
                {
                    this.elements[id] = sources[d];
                    id++;
                }
            }
        }
        /// <summary>
        /// Copies non-empty sources with their quantities, then appends three rune keys. rune1
        /// indexes runes_key directly, rune2 is offset by 6 and rune3 by 9, so rune2 values 1–3
        /// reach indexes 7–9 and rune3 values 1–5 reach 10–14.
        /// </summary>
        public void add_elements(string[] sources, int[] qties, int rune1, int rune2, int rune3)
        {
            int total = 0;
            for (int d = 0; d < sources.Length; ++d)
                if (sources[d] != "")
                    total++;

            this.elements = new string[total + 3];
            this.elements_qty = new int[total + 3];
            int id = 0;
            for (int d = 0; d < sources.Length; ++d)
            {
                if (sources[d].Length > 0)
                {
                    this.elements[id] = sources[d];
                    this.elements_qty[id] = qties[d];
                    id++;
                }
            }

            string r1 = "";
            string r2 = "";
            string r3 = "";

            // rune1 = 4 gives "rFire", rune2 = 1 gives index 7 "rEvil", and rune3 = 1 gives index
            // 10 "rSelf". A rune value of 0 leaves its slot as "".
            r1 = runes_key[rune1];
            if (rune2 > 0)
                r2 = runes_key[rune2 + 6];
            if (rune3 > 0)
                r3 = runes_key[rune3 + 9];

            this.elements[elements.Length - 3] = r1;
            this.elements[elements.Length - 2] = r2;
            this.elements[elements.Length - 1] = r3;
        }

        /// <summary>
        /// Each source must equal some element whose required quantity is 0 or no more than the bag
        /// holds under that key. Empty rune slots have quantity 0, so an empty source matches them.
        /// </summary>
        public bool check_elements(string[] sources)
        {
            bool ret = true;
            int count = 0;

            Player player = Player.instance;
            ItemsList bag = player.Bag;

            for (int d = 0; d < sources.Length; ++d)
            {
                bool found = false;
                int qty = bag.get_qty(sources[d]);
                for (int i = 0; i < elements.Length; ++i)
                {
                    if (elements[i] == sources[d] && (elements_qty[i] == 0 || elements_qty[i] <= qty))
                    {
                        found = true;
                        count++;
                        break;
                    }
                }
                if (found == false)
                {
                    ret = false;
                    break;
                }
            }

            // Every source counts once, so there must be at least as many sources as elements, the
            // three rune slots included.
            if (count < this.elements.Length)
                ret = false;
            return ret;
        }

        public void set_tools(string t1 = "", string t2 = "", string t3 = "")
        {
            // Names are turned into recipe keys through ItemType.get, and empty arguments stay
            // empty.
            tools[0] = t1 != "" ? ItemType.get(t1).RecipeKey : "";
            tools[1] = t2 != "" ? ItemType.get(t2).RecipeKey : "";
            tools[2] = t3 != "" ? ItemType.get(t3).RecipeKey : "";
        }

        public void set_items(string i1 = "", string i2 = "", string i3 = "", string i4 = "", string i5 = "", string i6 = "")
        {
            items[0] = i1 != "" ? ItemType.get(i1).RecipeKey : "";
            items[1] = i2 != "" ? ItemType.get(i2).RecipeKey : "";
            items[2] = i3 != "" ? ItemType.get(i3).RecipeKey : "";
            items[3] = i4 != "" ? ItemType.get(i4).RecipeKey : "";
            items[4] = i5 != "" ? ItemType.get(i5).RecipeKey : "";
            items[5] = i6 != "" ? ItemType.get(i6).RecipeKey : "";
        }

        public void set_runes(string r1 = "", string r2 = "", string r3 = "")
        {
            runes[0] = r1;
            runes[1] = r2;
            runes[2] = r3;
        }

        public void set_result(ItemType type, int qty = 1)
        {
            this.type = type;
            this.qty = qty;
        }

        public Item get_item()
        {
            return new Item(type, qty);
        }

        /// <summary>
        /// Joins the twelve slots with no separator. Slots never set are null, which
        /// StringBuilder.Append skips.
        /// </summary>
        public string get_key()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(tools[0]);
            sb.Append(tools[1]);
            sb.Append(tools[2]);

            sb.Append(items[0]);
            sb.Append(items[1]);
            sb.Append(items[2]);
            sb.Append(items[3]);
            sb.Append(items[4]);
            sb.Append(items[5]);

            sb.Append(runes[0]);
            sb.Append(runes[1]);
            sb.Append(runes[2]);

            return sb.ToString();
        }
    }
}
