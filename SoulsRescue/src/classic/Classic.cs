/*
 * Draws the classic tile view of the current dungeon floor each frame. It gathers the discovered
 * cells, or every cell when the whole map is shown, and picks for each one either its own tile or
 * the tile of the entity standing on it. It tints those tiles for monsters, doors and loot, then
 * lights the ones in line of sight around the player through calcul_light before drawing them. The
 * player is drawn last, from a tile this class keeps, so it sits above everything else.
 */
using System;
using System.Collections.Generic;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.zone;

namespace welleren.soulsrescue.roguelike.classic
{
    class Classic
    {
        /// <summary>
        /// Player tile, built once and drawn after the map, so the floor tile of the player's own
        /// cell is still drawn beneath it.
        /// </summary>
        ClassicTile cplayer = null;

        public Classic()
        {
            cplayer = new ClassicTile(Sprite.get_m("classic.hero00"), null);
            cplayer.change_color_front(Microsoft.Xna.Framework.Color.FromNonPremultiplied(100,100,255,255));
            // Full intensity keeps the player bright, while floor tiles drop to 0.4 in draw unless
            // calcul_light relights them.
            cplayer.LightIntensity = 1.0f;
        }

        public void draw(SpriteBuffer sb)
        {
            Player cpl = Player.instance;
            MapBase map = Dungeon.instance.CurrentFloor;
            int w = Dungeon.instance.w;
            int h = Dungeon.instance.h;

            // Without a current floor nothing is drawn this frame, not even the player.
            if (map == null)
                return;

            List<Cell> cells = new List<Cell>();

            List<ClassicTile> ctiles = new List<ClassicTile>(); 

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Cell c = map[x, y];

                    // A null cell ends the whole draw at once, so nothing collected so far gets
                    // drawn.
                    if (c == null)
                        return;

                    if (c.classic_tile != null)
                    {
                        if(c.discovered || Dungeon.show_all_map)
                            cells.Add(c);
                    }
                }
            }

            foreach (Cell c in cells)
            {
                ClassicTile cltile = c.classic_tile;

                // The player's own entity is passed over here so its cell keeps its floor tile.
                // Other entities bring their own tile, which is moved to the cell's coordinates
                // each frame.
                if (c.Entity != null && c.Entity != cpl)
                {
                    cltile = c.Entity.classic_tile;
                    cltile.change_xy(c.X, c.Y);

                    // Monsters are recoloured every frame, red when Evil and dark green otherwise.
                    if (c.Entity is Monster)
                    {
                        Monster m = c.Entity as Monster;
                        if (m.Evil)
                            cltile.change_color(Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Color.Red);
                        else
                            cltile.change_color(Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Color.DarkGreen);
                    }
                }
                else
                {

                    // Open and closed doors swap the same two colours. A cell holding items also
                    // gets a temporary yellow front colour.
                    if (c.door != null)
                    {
                        if (c.door.Opened)
                            cltile.change_color(Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Color.White);
                        else
                            cltile.change_color(Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Black);
                    } 

                    if (c.get_items_count() > 0)
                        cltile.change_tempo_color_front(Microsoft.Xna.Framework.Color.Yellow);

                    // Each floor tile is reset to a dim 0.4 here, and calcul_light then raises
                    // only the tiles in sight to 1.0, so this reset must come first. Entity tiles
                    // are never reset, and calcul_light only touches the cells' own tiles.
                    cltile.LightIntensity = 0.4f;

                }

                ctiles.Add(cltile);
            }

            calcul_light(map, cells, cpl.CX, cpl.CY);

            foreach (ClassicTile cltile in ctiles)
                cltile.update_and_draw(sb);

            cplayer.change_xy(cpl.CX, cpl.CY);
            cplayer.update_and_draw(sb);
        }

        /// <summary>
        /// Walks a straight line from the light at (lx, ly) to each listed cell and lights the
        /// target and every tile passed on the way, unless a blocking cell comes first. For
        /// example, from (5,5) to (8,6): dx=3 and dy=1, so k=3 and the steps are 1 and 0.333. The
        /// rounded positions are (5,5), (6,5), (7,6) and then the target (8,6).
        /// </summary>
        static void calcul_light(MapBase map, List<Cell> cells, int lx, int ly)
        {
            foreach (Cell cell in cells)
            {
                if (cell.X == lx && cell.Y == ly)
                    continue;
                if (cell.X == lx && cell.Y == ly+1)
                    Console.WriteLine();
                if (cell.X == lx && cell.Y == ly-1)
                    Console.WriteLine();

                float i = cell.X - lx;
                float j = cell.Y - ly;
                // k is the larger of |dx| and |dy|. Dividing by k makes the longer axis advance
                // exactly one cell per step, and the loop takes k+1 steps.
                float k = Math.Abs(i);
                if (Math.Abs(j) > Math.Abs(i))
                    k = Math.Abs(j);

                //test la distance max
                double d = Math.Sqrt((i * i) + (j * j));
                // Cells farther than 6 in straight-line distance stay dim. For example, an offset
                // of (5,4) gives d ≈ 6.4 and is skipped even though k is only 5.
                if (d > 6)
                {
                    continue;
                }

                // ic never changes, so any tile reached is set to full brightness.
                float ic = 1.0f;

                //on calcul à partir du point de reference
                i /= k;
                j /= k;

                float tx = lx;
                float ty = ly;

                //parcourir le chemin pour etres sur qu'il n'y a pas d'obstacles
                for (int a = 0; a <= k; a++)
                {
                    // Convert.ToInt32 rounds a float to the nearest integer, with halves going to
                    // the even number. So 5.333 becomes 5 and 5.667 becomes 6.
                    int ntx = Convert.ToInt32(tx);
                    int nty = Convert.ToInt32(ty);

                    // Positions outside 0..127 are skipped, but the walk carries on with the next
                    // step.
                    if (ntx < 0 || ntx > 127 || nty < 0 || nty > 127)
                        continue;

                    if (ntx == cell.X && nty == cell.Y)
                    {
                        if (map[ntx, nty].classic_tile != null)
                        {
                            if (ic > map[ntx, nty].classic_tile.LightIntensity)
                                map[ntx, nty].classic_tile.LightIntensity = ic;
                        }
                    }
                    else
                    {
                        // The first step is the light's own cell, so it too is tested as an
                        // obstacle. The first cell with DontPass above 0 ends the walk, and the
                        // target stays dim while the cells already passed stay lit.
                        if (map[ntx, nty].DontPass > 0)
                        {
                            break;
                        }

                        if (map[ntx, nty].classic_tile != null)
                        {
                            if(ic > map[ntx, nty].classic_tile.LightIntensity)
                                map[ntx, nty].classic_tile.LightIntensity = ic;
                        }
                    }


                    tx += i;
                    ty += j;

                }
            }

        }
    }
}
