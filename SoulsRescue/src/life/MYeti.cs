/*
 * Defines the yeti monster. Its constructor only sets inherited Monster state: its sprite set and
 * idle animation, an AI bound to itself, lower life and attack than the Monster defaults, its
 * naming, two loot families and category 6.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using welleren.troll;
using welleren.troll.gui;

using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.spell;

namespace welleren.soulsrescue.roguelike.life
{
    class MYeti : Monster
    {
        public MYeti()
            : base()
        {
            sprite.init(troll.Sprite.get_m("monsters_ice.yeti"));
            sprite.set_default_animation("idle", false);
            
            set_ai(new AI(this));

            // These replace the base constructor's 100 life and 25 attack. Monster.set_monster
            // later recomputes both from category tables.
            this["life"] = new Attribut("life", 50, 0, 50);
            this["atk"] = new Attribut("attack", 10, 0, 0);
            
            name = "Yeti";
            breed = "yeti";
            article = "a";
            
            loot_families.Add("basic00");
            loot_families.Add("basic01");
            category = 6;  
        }
    }

}
