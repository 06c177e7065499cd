/*
 * Keeps up to five turn entities in arrival order and mirrors them into five MonsterTip slots
 * stacked 25 pixels apart, with the oldest on top. add_npc and clear only change the list, and
 * each then calls set_npc, which rewrites every slot, so slot t always shows entity t or nothing.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using welleren.soulsrescue.roguelike.item;
using welleren.troll;
using welleren.troll.gui;

using GameControl = welleren.troll.gui.Control;
using Frame = welleren.troll.gui.Frame;

#endregion

namespace welleren.soulsrescue.roguelike.gui
{
    class WinNpcAttack : Frame
    {
        MonsterTip[] monsters = new MonsterTip[5];
        List<welleren.soulsrescue.roguelike.life.TurnEntity> entities = new List<welleren.soulsrescue.roguelike.life.TurnEntity>();

        public WinNpcAttack()
            : base()
        {
            Name = "winnpcattack";
            pass_through = true;
            border = false;
            background = false;
            this.Location = new PointF(Troll.UIWidth - 96, Troll.UIHeight - 40 - 32 - 124 - 4);
            this.Size = new SizeF(64, 124);

            for (int t = 0; t < monsters.Length; t++)
            {
                monsters[t] = new MonsterTip();
                monsters[t].Location = new PointF(0, t * 25);
                monsters[t].Visible = true;
                monsters[t].Size = new SizeF(100, 24);
                add_child(monsters[t]);
            }
        }

        public void clear()
        {
            entities.Clear();
            set_npc();
        }

        public void add_npc(welleren.soulsrescue.roguelike.life.TurnEntity entity)
        {
            if (entities.Contains(entity))
                return;

            // At five entries the oldest (index 0) is evicted before appending, which keeps the
            // count within the five tips that set_npc indexes.
            if (entities.Count >= 5)
                entities.RemoveAt(0);

            entities.Add(entity);
            set_npc();
        }

        void set_npc()
        {
            for (int t = 0; t < entities.Count; t++)
                monsters[t].set_npc(entities[t]);

            // Slots past the end of the list get null, so tips left over from evicted or cleared
            // entities are blanked.
            for (int t = entities.Count; t < 5; t++)
                monsters[t].set_npc(null);
        }
    }
}
