/*
 * Implements a turn-based enemy whose behaviour advances frame by frame through a shared
 * current_action. get_action asks the attached AI for the next action. The action_* overrides then
 * progress that action by draining its countdown, moving or offsetting the sprite, and clearing
 * current_action when it is finished. Damage arrives through been_attacked, which lowers the life
 * attribute and calls check_life; on death the sprite is handed to the dungeon cell for its death
 * animation and loot is dropped. The static set_monster rescales experience, life and attack from
 * floor, level and category after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using welleren.soulsrescue.roguelike.light;

namespace welleren.soulsrescue.roguelike.life
{
    class Monster : TurnEntity
    {
        private AI ai = null;

        public bool Evil { get { return evil; } set { evil = value; } }
        protected bool evil = false;
        /// <summary>
        /// A monster targets the player when it is marked evil, or once it has been hit, because
        /// been_attacked sets attacked.
        /// </summary>
        public bool AggroPlayer { get { return evil || attacked; } }

        /// <summary>
        /// This is the per-second rate at which move and attack countdowns drain and sprites
        /// travel. It is multiplied by speed_mul for movement only, not for attacks.
        /// </summary>
        protected float speed = 60f;

        public int ViewRange { get { return view_range; } }
        protected int view_range = 5;

        public int AttackRangeMin { get { return attack_range_min; } }
        public int AttackRangeMax { get { return attack_range_max; } }
        protected int attack_range_min = 0;
        protected int attack_range_max = 0;

        protected string soundkey_hit = "";

        /// <summary>
        /// Each family here produces one ItemType.make_loot call when the monster dies.
        /// </summary>
        protected List<string> loot_families = new List<string>();
        protected string lootpack_key = "";

        public Light light = null;

        protected bool attack_diag = false;
        public bool AttackDiag { get { return attack_diag; } }

        public int Category { get { return category; } }
        protected int category = 0;
        public int Level { get { return level; } }
        protected int level = 1;

        public int ranged_attack_type = 0;

        public bool try_keep_distance = false;

        public float life_mul = 1.0f;
        public float atk_mul = 1.0f;
        public float atk_ranged_mul = 1.0f;

        public bool cursed = false;

        public Monster()
            : base()
        {
            sprite = new SpriteScaled();
            sprite.LayerID = 5;
            sprite.block = true;
            sprite.local_offset.Y = -8;

            // These are default stats. Subclass constructors override some of them, and
            // set_monster recomputes xp, life, attack, level, int and dex.
            this["life"] = new Attribut("life", 100, 0, 100);
            this["atk"] = new Attribut("attack", 25, 0, 0);
            this["atk_ranged"] = new Attribut("ranged attack", 0, 0, 0);
            this["xp_to_give"] = new Attribut("xp_to_give");
            this["level"] = new Attribut("level", 1, 0, 0);
            this["int"] = new Attribut("int", 1, 0, 0);
            this["dex"] = new Attribut("dex", 1, 0, 0);

            // Every monster starts hostile unless a subclass or caller clears Evil.
            evil = true;
        }
        

        public override void update()
        {
            base.update();

            if (light != null)
            {
                // Keeps an attached light following the sprite's drawn position, including its
                // vertical offset.
                light.set_pos(WX + 8 + sprite.local_offset.X, WY + 8 + sprite.local_offset.Y);
            }
        }
        public virtual void set_ai(AI ai)
        {
            this.ai = ai;
        }

        public override void been_attacked(TurnEntity from, float dmg=-1, bool ranged = false, bool noarmor = false)
        {
            attacked = true;
            // A negative dmg, which is the default, means melee damage equal to the attacker's atk
            // value. In that case from must not be null.
            if ( dmg < 0)
                this["life"].add(-from["atk"].fValue);
            else
                this["life"].add(-dmg);
            
            if (this["life"].Value > 0)
            {
                if (soundkey_hit != "")
                SoundLibrary.play(soundkey_hit,1f,0f,0f);
                sprite.set_animation("hit", true,false, false, 0);
                if (!ranged) slash();
            }
            else 
            {
                // Kill credit falls back to the player when no attacker is given.
                if (from == null)
                    from = Player.instance;
                
                from.i_killed(this);
                foreach (Buff b in buffs) b.stop();
            }
            // check_life performs the actual removal once life has dropped to zero or below.
            check_life();
        }

        /// <summary>
        /// On death this frees the grid cell and moves the sprite to the cell, which plays the
        /// death animation with a removal countdown of 5, and drops loot. Because sprite is set to
        /// null afterwards, a repeated call skips the sprite and loot steps.
        /// </summary>
        public override void check_life()
        {
            if (this["life"].fValue <= 0)
            {
                if (current_action != null) current_action.done = true;
                if (sprite != null)
                {
                    if (Dungeon.instance[CX, CY].Entity == this)
                        Dungeon.instance[CX, CY].Entity = null;
                    Dungeon.instance[CX,CY].add_sprite(sprite, 4, 0, true, 0, false);
                    sprite.set_animation("death", true, false, true, 0);
                    sprite.block = false;
                    sprite.countdown_tobe_removed = 5f;

                    make_loot();
                }
                if (light != null)
                    light = null;
                sprite = null;
            }
        }

        public override Action get_action()
        {
            // Without an AI the monster produces no action.
            if (ai != null)
                return ai.get();

            return null;
            
        }
        protected override void action_dontpass()
        {
        }
        protected override void action_move()
        {
            if (this["life"].fValue <= 0) return;
            // The first frame moves state from 0 to 1. The countdown and the sprite position then
            // advance at the same per-frame rate until the countdown runs out. At that point the
            // sprite is snapped to the destination, which removes any accumulated drift.
            if (current_action.countdown > 0)
            {
                if (current_action.state == 0)
                {
                    current_action.state = 1;
                }
                current_action.countdown -= Time.elapsedf * speed * speed_mul;
                if (current_action.countdown <= 0 || Dungeon.directmove)
                {
                    sprite.WX = current_action.destination_x;
                    sprite.WY = current_action.destination_y;
                    current_action.done = true;
                    current_action = null;
                    // Refreshes the cell items window after each completed move.
                    WinCellItems g = (WinCellItems)Gui.instance["cellitems"];
                    g.get_from_cell();
                }
                else
                {
                    sprite.WX += current_action.direction_x * Time.elapsedf * speed * speed_mul;
                    sprite.WY += current_action.direction_y * Time.elapsedf * speed * speed_mul;
                }

            }
        }
        protected override void action_opendoor()
        {

        }
        /// <summary>
        /// Plays a lunge. While the countdown exceeds 12, the sprite offset moves forward at twice
        /// speed; after that it moves back at speed until the countdown reaches zero, when the
        /// offset is reset and the hit applied. For a starting countdown of 18, the forward phase
        /// spans 6 units and moves 12 per unit of direction, and the return spans 12 units and
        /// moves 12 back, so the net offset is zero. Dungeon.directmove skips the animation and
        /// applies the hit at once.
        /// </summary>
        protected override void action_attack()
        {
            if (this["life"].fValue <= 0) return;
            if (!Dungeon.directmove)
            {
                if (current_action != null) current_action.countdown -= Time.elapsedf * speed;
                if (current_action.state == 0)
                {
                    current_action.target.slash();
                    current_action.state = 1;
                    SoundLibrary.play("attack_npc", 1f, 0f, 1f);
                    sprite.set_animation("attack", true, false, false, 0);
                }
                if (current_action.countdown > 12)
                {
                    sprite.OX += current_action.direction_x * Time.elapsedf * speed * 2;
                    sprite.OY += current_action.direction_y * Time.elapsedf * speed * 2;
                }
                else if (current_action.countdown > 0)
                {
                    sprite.OX -= current_action.direction_x * Time.elapsedf * speed ;
                    sprite.OY -= current_action.direction_y * Time.elapsedf * speed ;
                }
                else
                {
                    sprite.OX = 0;
                    sprite.OY = 0;
                    // With the default dmg, a Monster target subtracts this monster's atk value.
                    current_action.target.been_attacked(this);

                    current_action.done = true;
                    current_action = null;
                }
            }
            else
            {
                sprite.OX = 0;
                sprite.OY = 0;
                current_action.target.been_attacked(this);

                current_action.done = true;
                current_action = null;
            }

            
        }


        protected override void action_ranged_attack()
        {
            if (this["life"].fValue <= 0) return;

            // The projectile is launched only while state is 0. The action then stays pending
            // until the spell's finish callback clears it.
            if (current_action.state == 0)
            {
                Spell spell = null;

                SoundLibrary.play("attack_npc", 1f, 0f, 1f);
                sprite.set_animation("attack", true, false, false, 0);

                // Type 1 casts a fireball and type 2 an arrow, both aimed at the player.
                if (ranged_attack_type == 1)
                    spell = new SpellFireball(999);
                else if (ranged_attack_type == 2)
                    spell = new Arrow(999);

                spell.cast(this, Player.instance);
                spell.on_finished += new Spell.d_cast_finished(Spell_on_finished);
                current_action.state = 1;
            }
            
        }
        void Spell_on_finished()
        {
            if (current_action != null)
            {
                // This null check covers a sprite that check_life has already removed before the
                // spell finishes.
                if (sprite != null)
                {
                    sprite.OX = 0;
                    sprite.OY = 0;
                }
                current_action.done = true;
                current_action = null;
            }
        }
        public virtual void make_loot()
        {
            foreach (string family in loot_families)
            {
                // The minimum and maximum item level both equal the monster's level. A null result
                // skips that family.
                List<Item> items = ItemType.make_loot(family, level, level);
                if (items == null) continue;
                Cell c = Dungeon.instance.CurrentFloor[CX,CY];
                foreach (Item item in items)
                    c.push_loot(item);
            }
        }
        /// <summary>
        /// Expects category between 1 and 7, because cat_xp is indexed with category minus one.
        /// Category 7 receives the sum of the other six entries.
        /// </summary>
        public static void set_monster(Monster monster, int floor = 1, int level = 1)
        {
            int mcat = monster.category;
            monster.level = level;

            Attribut att;
            att = monster["life"];
            int level_offset = 0;
            level_offset = level-1;

            float floor_mul = 1;
            // The floor multiplier grows by 0.4 per floor above the first and is then scaled by
            // 1000. For example, floor 3 gives 1.8 times 1000, which is 1800.
            floor_mul += (floor - 1) * 0.4f;

            floor_mul *= 1000;

            //set xp
            int[] cat_xp = new int[]{
            1 + level_offset,
            2 + level_offset,
            3 + level_offset,
            4 + level_offset,
            4 + level_offset,
            5 + level_offset,
            0};
            cat_xp[6] = cat_xp[0] + cat_xp[1] + cat_xp[2] + cat_xp[3] + cat_xp[4] + cat_xp[5];

            // Example: category 6 at level 2 on floor 3 gives 5 + 1 = 6, times 1800, for 10800 xp.
            int xpt = cat_xp[monster.category - 1];
            xpt = (int)(xpt*floor_mul);
            monster["xp_to_give"].set(xpt);

            //set life
            float life = 0;
            life = Dungeon.monster_base_life[mcat-1];
            // Life compounds by 20 percent per level above 1. At level 3 the category base is
            // multiplied by 1.44.
            life *= (float)Math.Pow(1.2f, (level-1));
            att.set(life,0,life);

            //set ATK
            float atk = Calcul.compose(Dungeon.monster_base_dmg[mcat-1], 0.2f, monster.level);
            // Melee and ranged attack share the same composed base and differ only by their
            // per-monster multipliers.
            atk *= monster.atk_mul;
            monster["atk"].set(atk, atk, atk);

            //ATK RANGED
            atk = Calcul.compose(Dungeon.monster_base_dmg[mcat-1], 0.2f, monster.level);
            atk *= monster.atk_ranged_mul;
            monster["atk_ranged"].set(atk, atk, atk);

            monster["level"].set(monster.level);
            // Int and dex are level minus one, so both are 0 at level 1.
            monster["int"].set(monster.level-1);
            monster["dex"].set(monster.level-1);
        }

    }

}
