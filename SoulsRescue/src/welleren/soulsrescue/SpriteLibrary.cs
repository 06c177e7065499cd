/*
 * Builds a static catalogue of sprite models, grouped by zone key and then by category key, with
 * random picks from each group. init makes the five zone entries, then set_elements and set_void
 * fill each zone with the same category lists. Each model name has the zone as its prefix, such as
 * "zone01.wall00", and is looked up through Sprite.get_m. Callers get an entry by index, a random
 * entry, or the whole list. Random picks use two sources: the private Random for get, and Time.rnd
 * for the SpritesList helpers.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using welleren.troll;

namespace welleren.soulsrescue {
class SpriteLibrary {
    /// <summary>
    /// Pairs a loaded model with its full name and small integer tags. The constructor sets
    /// info1–info3, while the add helpers pass only info1 and info2.
    /// </summary>
    public class SpriteLibraryInfo {
        public SpriteModel model;
        public string name = "";
        public int info1   = 0;
        public int info2   = 0;
        public int info3   = 0;
        public int info4   = 0;
        public int info5   = 0;

        public SpriteLibraryInfo(string modelname, int info1 = 0, int info2 = 0, int info3 = 0) {
            model = Sprite.get_m(modelname);
            name  = modelname;
            this.info1 = info1;
            this.info2 = info2;
            this.info3 = info3;
        }
    }

    public class SpritesList : List<SpriteLibraryInfo> {
        public SpritesList() : base() {}

        /// <summary>
        /// get_r and get_rm return null on an empty list; otherwise they draw an index uniformly
        /// with Time.rnd.
        /// </summary>
        public SpriteLibraryInfo get_r() {
            if (Count == 0) return null;
            else return base[Time.rnd(Count)];
        }

        public SpriteModel get_rm() {
            if (Count == 0) return null;
            else return base[Time.rnd(Count)].model;
        }

        /// <summary>
        /// Rejection sampling: an index is drawn uniformly, then kept if a roll from Time.rnd(1000)
        /// falls under lucks[idx] scaled to thousandths. A luck of 0.5 gives a threshold of 500; a
        /// luck of 0 is never kept. With lucks {1, 0.5}, index 0 is kept on every draw and index 1
        /// on about half, so index 0 comes out about two times in three. The loop runs until some
        /// draw is kept, and lucks needs an entry for every index.
        /// </summary>
        public SpriteModel get_rm(float[] lucks) {
            SpriteModel sm = null;
            while (sm == null) {
                int idx = Time.rnd(Count);
                float threshold = lucks[idx] * 1000f;
                int  roll = Time.rnd(1000);
                if (roll < threshold) sm = base[idx].model;
            }
            return sm;
        }
    }

    //key, key2
    private static Dictionary<string, Dictionary<string, SpritesList>> elements = new Dictionary<string, Dictionary<string, SpritesList>>();
    /// <summary>
    /// Used only by the private get(list). It is seeded from Troll.main_seed unless init is given a
    /// Random.
    /// </summary>
    private static Random rnd = null;
    /// <summary>
    /// current_list and current_prefix are shared state for the add(modelname) overload:
    /// set_elements points them at a category before adding to it.
    /// </summary>
    private static List<SpriteLibraryInfo> current_list = null;
    private static string current_prefix = "";

    /// <summary>
    /// Zone keys go in through Dictionary.Add, so calling init a second time throws on the
    /// duplicate key. The category lists must exist before set_void runs.
    /// </summary>
    public static void init(Random random) {
        if (random != null) rnd = random;
        else rnd = new Random(Troll.main_seed);
        elements.Add("zone01", new Dictionary<string, SpritesList>());
        elements.Add("zone02", new Dictionary<string, SpritesList>());
        elements.Add("zone03", new Dictionary<string, SpritesList>());
        elements.Add("zone04", new Dictionary<string, SpritesList>());
        elements.Add("zone05", new Dictionary<string, SpritesList>());
        set_elements();
        set_void();
    }

    /// <summary>
    /// All seventeen category lists are created for every zone before any are filled. trapswall1 is
    /// left empty, so get_count returns 0 for it.
    /// </summary>
    public static void set_elements() {
        string[] all_key0s = new string[] { "wall0", "walllight0", "floor0", "deco0", "deco1", "deco_life0", "light0", "decolarge0", "stairup0", "stairdown0", "trapswall0", "trapswall1", "trapsfloor0", "slab0", "lava0", "acid0", "deadly0" };
        foreach (string key in elements.Keys) {
            for (int i = 0; i < all_key0s.Length; i ++) elements[key].Add(all_key0s[i], new SpritesList());
        }
        foreach (string key in elements.Keys) {
            #region wall0
            current_prefix = key + ".";
            current_list = elements[key]["wall0"];
            add("wall00");
            add("wall01");
            add("wall02");
            #endregion
            #region walllight0
            current_list = elements[key]["walllight0"];
            // add returns the new entry, so info1 can be set here to give each variant its own tag
            // (0, 1, 2).
            add("wall_light00").info1 = 0;
            add("void_deco00").info1 = 1;
            add("void_deco01").info1 = 2;
            #endregion
            #region floor0
            current_list = elements[key]["floor0"];
            add("floor00").info1 = 0;
            add("floor01").info1 = 1;
            add("floor02").info1 = 2;
            add("floor03").info1 = 3;
            #endregion
            #region deco0
            current_list = elements[key]["deco0"];
            add("floor_deco00").info1 = 0;
            add("floor_deco01").info1 = 1;
            add("floor_deco02").info1 = 2;
            #endregion
            #region deco1
            current_list = elements[key]["deco1"];
            // The two numbers become info1 and info2. Here info2 is 1, and for candle00 below
            // info1 is 1.
            add("shelf00", 0, 1);
            add("shelf01", 0, 1);
            add("box00"  , 0, 1);
            #endregion
            #region deco_life0
            current_list = elements[key]["deco_life0"];
            add("deco_life00", 0, 1);
            #endregion
            #region light0
            current_list = elements[key]["light0"];
            add("candle00", 1, 0);
            #endregion
            #region decolarge0
            current_list = elements[key]["decolarge0"];
            add("redcarpet00");
            add("redcarpet01");
            add("redcarpet02");
            add("redcarpet03");
            add("bluecarpet00");
            add("bluecarpet01");
            add("bluecarpet02");
            add("bluecarpet03");
            #endregion
            #region stairup0
            current_list = elements[key]["stairup0"];
            add("stairup00");
            #endregion
            #region stairdown0
            current_list = elements[key]["stairdown0"];
            add("stairdown00");
            #endregion
            #region trapswall0
            current_list = elements[key]["trapswall0"];
            add("trapswall0");
            #endregion
            #region trapsfloor0
            current_list = elements[key]["trapsfloor0"];
            add("trapsfloor0");
            #endregion
            #region slab
            current_list = elements[key]["slab0"];
            add("slab00");
            #endregion
            #region lava
            current_list = elements[key]["lava0"];
            add("lava00");
            #endregion
            #region acid
            current_list = elements[key]["acid0"];
            add("acid00");
            #endregion
            #region deadly
            // deadly0 reuses the lava and acid models; acid00 has info1 set to 1, so its tag
            // differs from lava00's 0.
            current_list = elements[key]["deadly0"];
            add("lava00");
            add("acid00", 1);
            #endregion
        }
    }

    /// <summary>
    /// Adds ten more categories per zone, filled through the three-argument add, which takes the
    /// zone and list directly and leaves current_list and current_prefix untouched.
    /// </summary>
    public static void set_void() {
        foreach (string key0 in elements.Keys) {
            elements[key0].Add("smvoid", new SpritesList());
            elements[key0].Add("smvoid_up", new SpritesList());
            elements[key0].Add("smvoid_left", new SpritesList());
            elements[key0].Add("smvoid_down", new SpritesList());
            elements[key0].Add("smvoid_right", new SpritesList());
            elements[key0].Add("smvoid_leftup", new SpritesList());
            elements[key0].Add("smvoid_leftdown", new SpritesList());
            elements[key0].Add("smvoid_rightup", new SpritesList());
            elements[key0].Add("smvoid_rightdown", new SpritesList());
            elements[key0].Add("sm_black", new SpritesList());
            add(key0, elements[key0]["smvoid"], "void00");
            add(key0, elements[key0]["smvoid"], "void_deco00");
            add(key0, elements[key0]["smvoid"], "void_deco01");
            add(key0, elements[key0]["smvoid_up"], "void_up00");
            add(key0, elements[key0]["smvoid_right"], "void_right00");
            add(key0, elements[key0]["smvoid_down"], "void_down00");
            add(key0, elements[key0]["smvoid_left"], "void_left00");
            add(key0, elements[key0]["smvoid_leftup"], "void_leftup00");
            add(key0, elements[key0]["smvoid_leftdown"], "void_leftdown00");
            add(key0, elements[key0]["smvoid_rightup"], "void_rightup00");
            add(key0, elements[key0]["smvoid_rightdown"], "void_rightdown00");
            add(key0, elements[key0]["sm_black"], "white");
        }
    }

    private static void add(string key, List<SpriteLibraryInfo> list, string modelname) {
        list.Add(new SpriteLibraryInfo(key + "." + modelname));
    }

    /// <summary>
    /// With force_name set, the name is used as given, with no zone prefix added.
    /// </summary>
    private static SpriteLibraryInfo add(string modelname, int info1 = 0, int info2 = 0, bool force_name = false) {
        SpriteLibraryInfo r = null;
        if (!force_name) r = new SpriteLibraryInfo(current_prefix + modelname, info1, info2);
        else r = new SpriteLibraryInfo(modelname, info1, info2);
        current_list.Add(r);
        return r;
    }

    private static SpriteLibraryInfo get(List<SpriteLibraryInfo> models) {
        return models[rnd.Next(models.Count)];
    }

    /// <summary>
    /// An id of 0 or more picks that entry directly, and an out-of-range id throws. An id of -1
    /// picks at random with rnd. An unknown key or key2 throws KeyNotFoundException.
    /// </summary>
    public static SpriteLibraryInfo get(string key, string key2, int id = -1) {
        SpritesList smr = elements[key][key2];
        if (id > -1) return smr[id];
        else return get(smr);
    }

    public static int get_count(string key, string key2) {
        SpritesList smr = elements[key][key2];
        return smr.Count;
    }

    /// <summary>
    /// Returns the list that is stored, so changes to it change the catalogue.
    /// </summary>
    public static SpritesList get_list(string key, string key2) {
        return elements[key][key2];
    }
} }
