/*
 * Small framed tip for one turn entity: its icon, name, level and a dark red life bar 70 pixels
 * wide. set_npc binds or clears the entity and decides whether its name is wide enough to scroll.
 * update redraws the life bar, the selection colour and the level each frame, and for long names
 * shifts the text every half second. Clicking the frame asks the player to select that monster.
 */
using welleren.troll;
using welleren.troll.gui;
using Frame = welleren.troll.gui.Frame;

namespace welleren.soulsrescue.roguelike.gui
{
    class MonsterTip : Frame
    {
        Image image = null;
        Image ilifeback = null;
        Image ilife = null;
        Label lname = null;
        Label llvl = null;
        
        life.TurnEntity entity = null;
        /// <summary>
        /// Tells set_npc whether the entity is the same as last time, so a running scroll is not
        /// restarted.
        /// </summary>
        life.TurnEntity old_entity = null;

        //rend intelligent
        string last_text = "";
        /// <summary>
        /// Scroll state: text_scroll marks a name too wide to fit, the countdown times each step,
        /// and the index is the start position in the doubled name.
        /// </summary>
        bool text_scroll = false;
        float text_scroll_countdown = 0;
        int text_scroll_idx = 0;

        public MonsterTip()
        {
            this.FrameType = 1; 
            this.Size = new SizeF(96,32);
            this.BorderColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(50, 50, 50, 192);
            this.BackColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0, 0, 192);
            this.Visible = false;
            this.LayerID = 0;

            lname = new Label("", 18,4,100, 8,10);
            lname.LayerID = 1; 
            add_child(lname);

            image = new Image();
            image.Location = new PointF(1, 4);
            image.Size = new SizeF(16, 16);
            image.LayerID = 1;
            add_child(image);

            llvl = new Label("", 1, 16, 16, 8, 21);
            llvl.LayerID = 1;
            llvl.ForeColor = Microsoft.Xna.Framework.Color.White;
            llvl.shadow = true;
            add_child(llvl);


            ilifeback = new Image("gui.white");
            ilifeback.Location = new PointF(18, 16);
            ilifeback.Size = new SizeF(70, 2);
            ilifeback.LayerID = 1;
            ilifeback.set_color(Microsoft.Xna.Framework.Color.FromNonPremultiplied(50, 50, 50, 255));
            add_child(ilifeback);

            ilife = new Image("gui.white");
            ilife.Location = new PointF(18, 16);
            ilife.Size = new SizeF(70, 2);
            ilife.LayerID = 1;
            ilife.set_color(Microsoft.Xna.Framework.Color.DarkRed);
            add_child(ilife);

            image.set_image("");

            // Each child has BypassAll set; the frame itself holds the mousedown handler below.
            this.image.BypassAll = true;
            this.ilife.BypassAll = true;
            this.ilifeback.BypassAll = true;
            this.llvl.BypassAll = true;
            this.lname.BypassAll = true;


            this.mousedown += new d_event_mousebasic(MonsterTip_mousedown);
        }

        void MonsterTip_mousedown(Control control, int x, int y, int button)
        {
            life.Player.instance.select_one_monster(entity);
        }

        public void set_npc(life.TurnEntity entity)
        {
            this.entity = entity;

            if (entity != null)
            {

                // The same entity keeps its scrolled text; a new one shows its full name.
                if (old_entity == entity) lname.Text = last_text;
                else
                {
                    lname.Text = entity.Name;
                    last_text = entity.Name;
                }

                this.image.set_image(entity. Sprite.Model);

                //rend intelligent
                float name_w = base.Font.measure(entity.Name, true);

                // The measured width is divided by the UI scale before being compared with 68, so
                // the limit is in unscaled UI units.
                name_w /= Troll.uiscale;

                if (name_w > 68)
                    text_scroll = true;
                else text_scroll = false;

                base.Visible = true;
                // Only a new entity restarts the scroll from the first character.
                if (old_entity != entity) text_scroll_idx = 0;
                old_entity = entity;
            }
            else
            {
                lname.Text = "";
                this.image.set_image((SpriteModel)null);

                base.Visible = false;
            }
        }

        public override void update()
        {
            if (entity != null) 
            {
                // A dead entity hides the tip but stays bound.
                if (entity["life"].fValue <= 0)
                {
                    Visible = false;
                }
                else
                {
                    // Example: fRatio 0.4 with the 70-pixel back gives a bar 28 wide.
                    ilife.W = entity["life"].fRatio * ilifeback.W;

                    if (entity.selected)
                        BackColor = Microsoft.Xna.Framework.Color.Red;
                    else BackColor = Microsoft.Xna.Framework.Color.Black;
                }
                // The cast requires the entity to be a life.Monster; any other TurnEntity throws
                // here.
                llvl.Text = ((life.Monster)entity).Level.ToString();
            }
            
            
            //rend intelligent
            if(entity != null && text_scroll)
            {
                text_scroll_countdown -= Time.elapsedf;

                if (text_scroll_countdown <= 0f)
                {
                    string npc_name = entity.Name;

                    text_scroll_countdown = 0.5f;

                    text_scroll_idx++;

                    // Example: the name Goblin (6 letters) gives "Goblin   Goblin". The index runs
                    // from 1 to 9, and on reaching 10 it returns to 0, which shows the full
                    // doubled text.
                    if (text_scroll_idx == npc_name.Length + 4)
                        text_scroll_idx = 0;
                    
                    // Three spaces separate the copies, so the end of one name runs into the start
                    // of the next.
                    string doubled = npc_name + "   " + npc_name;
                    last_text = doubled.Substring(text_scroll_idx);
                    lname.Text = last_text;
                }
            }

            base.update();
        }
    }
}
