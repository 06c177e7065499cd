/*
 * Represents a textured quad whose four vertices are rebuilt when its position, size, rotation,
 * flip or colour change, plus a static registry of models looked up by name. Position flows from
 * world_position plus world_offset, local_offset and the layer's scroll offset into draw_position.
 * From there it goes into integer screen caches scaled by Troll.scale or Troll.uiscale, and then
 * into the quad. Rotation uses corner offsets precomputed in polar form around a pivot, and colour
 * is the source colour times color_mul. Each tick, update advances the animation and copies its
 * frame UVs, update_screen_position places the quad, and SpriteBuffer reads the quad through
 * fill_buffer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.troll{       
    public class Sprite : Basic{
        /// <summary>
        /// Models are keyed by name; add_m keeps the first model stored under a key and ignores
        /// later ones.
        /// </summary>
        private static SortedDictionary<string, SpriteModel> spritemodels = new SortedDictionary<string, SpriteModel>();
        /// <summary>
        /// Maps a layer id (0 to 99) to an index into Scrolling.scrolls. Unset entries are 0, so
        /// those layers share scroll slot 0.
        /// </summary>
        private static int[] scroll_id = new int[100];

        /// <summary>
        /// Virtual screen limits, used by IsVisible when virtual_bound is set.
        /// </summary>
        static public int Sprite_Right_Bound = 1920;
        static public int Sprite_Bottom_Bound = 1080;
        #region Static Functions
        public static SpriteModel get_m(string key){            
            if (spritemodels.ContainsKey(key))
                return spritemodels[key];
            else
                return null;
        }

        public static void add_m(string key, SpriteModel model){            
            if (!spritemodels.ContainsKey(key))
                spritemodels.Add(key, model);
        }

        public static void set_scroll_id(int id, int sid){
            scroll_id[id] = sid;
        }
        #endregion

        #region Test
        public int type = 0;
        public bool interact = false;
        public bool block = false;
        #endregion


        #region Exotic
        public List<Sprite> children = new List<Sprite>();
        public bool IHaveChildren {
            get{ 
                return (children.Count > 0);
            }
        }
        #endregion
        #region READ-ONLY Properties
        public SpriteModel Model {
            get{ return model;}
        }
        
        public TrollTexture Texture {
            get { return texture; }
        }

        public AnimationController AnimationController {
            get { return animation_controller; }
        }
        #endregion
        #region Properties
        protected SpriteModel model = null;
        protected TrollTexture texture = null;
        protected AnimationController animation_controller = null;
        /// <summary>
        /// Unrotated corner order is 0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left.
        /// SpriteBuffer's indices build the triangles 0-1-2 and 2-3-0 from this order.
        /// </summary>
        protected VertexPositionColorTexture[] quad = new VertexPositionColorTexture[4];
        /// <summary>
        /// Position before scaling. set_xyz and set_xyzwh set it directly, and
        /// update_screen_position overwrites it.
        /// </summary>
        protected Vector3 draw_position;

        protected Vector3 world_position;
        public Vector3 world_offset = new Vector3();
        public Vector3 local_offset = new Vector3();

        protected Vector3 size;
        /// <summary>
        /// Normalized source rectangle: taken from the model at init, then from the current
        /// animation frame on each update.
        /// </summary>
        protected RectangleF uv;
        protected Color src_color = Color.White;
        protected Color final_color = Color.White;
        /// <summary>
        /// Per-channel multiplier applied to the source colour, alpha included.
        /// </summary>
        protected Vector4 color_mul = new Vector4(1, 1, 1, 1);
        protected byte alpha = 255;

        //order and sort
        public int offset_sort = 0; //to be added on SortValue
        protected BlendState blend_state = BlendState.NonPremultiplied;
        private int layer_id = 0;
        public bool scroll_linked = true; //when true, scrolling affects it, when false, scrolling doesn't change this sprite position

        //visibility if..
        private bool is_visible = true;
        public bool linked_scale = false; //SpriteScaled - multiplier
        public bool linked_ui_scale = false; //SpriteScaled - divider

        //screen virtual bound
        public bool virtual_bound = false; //SpriteScaled - closes if.. when x2 or more, doesnt close at virtual dimension limits

        //screen position caches
        protected int screen_x;
        protected int screen_y;
        protected int screen_r;
        protected int screen_b;
        protected int screen_w;
        protected int screen_h;

        //flipped?
        protected int flip_mode = 0;
        /// <summary>
        /// flip_mode above is 1 for horizontal plus 2 for vertical, giving a value from 0 to 3; the
        /// FlipH and FlipV setters recompute it.
        /// </summary>
        protected bool flip_h = false;
        protected bool flip_v = false;

        //angle
        private float angle = 0; // radians(0 to 2*PI)
        private Vector2 pivot; // normalized(0 to 1)
        /// <summary>
        /// Per corner, in unrotated corner order: the angle and distance from the pivot, computed
        /// by _calcul_pivot_angle_distance.
        /// </summary>
        private float[] pivot_angle = new float[4];
        private float[] pivot_distance = new float[4];
        /// <summary>
        /// Pivot in scaled pixels, relative to the sprite's top-left.
        /// </summary>
        private Vector2 pivot_pos = new Vector2();
        /// <summary>
        /// Rotated corner offsets from the pivot at the current angle.
        /// </summary>
        private Vector2[] angle_offset = new Vector2[4];
        #endregion

        //auto-remove
        public bool remove_me = false;
        /// <summary>
        /// While positive, this counts down by Time.elapsedf on each update. Below 1 the sprite
        /// fades, and on reaching 0 remove_me is set.
        /// </summary>
        public float countdown_tobe_removed = 0;

        #region Properties+
        /// <summary>
        /// With virtual_bound set, a sprite whose unscaled draw rectangle lies wholly outside
        /// 0..Sprite_Right_Bound by 0..Sprite_Bottom_Bound is hidden; for example, x -50 with width
        /// 40 ends at -10 and is hidden. Otherwise the is_visible flag is returned.
        /// </summary>
        public bool IsVisible {
            get {            
                if (virtual_bound){
                    if (draw_position.X >= Sprite_Right_Bound)
                        return false;
                    if (draw_position.Y >= Sprite_Bottom_Bound)
                        return false;
                    if (draw_position.X + size.X < 0)
                        return false;
                    if (draw_position.Y + size.Y < 0)
                        return false;
                }

                return is_visible;
            }            
        }

        #region State Flipping
        public bool FlipH {
            get
            {
                return flip_h;
            }
            set{
                // Both flip setters rebuild flip_mode from both flags, so setting FlipH true while
                // FlipV is true gives mode 3; the UVs are then reassigned.
                flip_h = value;
                flip_mode = 0;
                if (flip_h) flip_mode ++;
                if (flip_v) flip_mode += 2;

                _set_vertices_uv();
            }
        }
        public bool FlipV
        {
            get
            {
                return flip_v;
            }
            set
            {
                flip_v = value;
                flip_mode = 0;
                if (flip_h) flip_mode++;
                if (flip_v) flip_mode += 2;

                _set_vertices_uv();
            }
        }
        #endregion

        #region Angle Control
        /// <summary>
        /// The getter returns the pivot in scaled pixels, but the setter takes normalized
        /// coordinates: setting (0.5, 0.5) on an unscaled 100×50 sprite reads back as (50, 25). The
        /// quad moves at the next position call.
        /// </summary>
        public Vector2 Pivot {
            get
            {
                return pivot_pos;
            }
            set{
                pivot = value;
                _calcul_pivot_angle_distance();
                _calcul_angle_offset();
            }
        }

        public float Angle {
            // Degrees outside, radians inside: setting 90 stores about 1.5708, and the quad is
            // rebuilt at once.
            get{
                return angle * 180 / (float)Math.PI;
            }
            set {                
                angle = value * (float)Math.PI / 180f;
                _calcul_angle_offset();
                _set_vertices_pos();
            }
        }

        public float AngleRad {
            get{
                return angle;
            }
            set {
                angle = value;
                _calcul_angle_offset();
                _set_vertices_pos();
            }
        }

        
        #endregion
        #region Screen Cache position
        public int ScreenX
        {
            get
            {
                return screen_x;
            }
        }
        public int ScreenY
        {
            get
            {
                return screen_y;
            }
        }
        public int ScreenR
        {
            get
            {
                return screen_r;
            }
        }
        public int ScreenB
        {
            get
            {
                return screen_b;
            }
        }
        public int ScreenW
        {
            get
            {
                return screen_w;
            }
        }
        public int ScreenH
        {
            get
            {
                return screen_h;
            }
        }
        #endregion
        #region World position controls
        //world x, y
        public float WX{
            // World coordinates reach the quad only at the next update_screen_position.
            get { return world_position.X; }
            set { world_position.X = value; }
        }
        public float WY{
            get { return world_position.Y; }
            set { world_position.Y = value; }
        }        
        public float WW
        {
            // Writes size directly; the screen size cache and the pivot data follow only on set_wh
            // or set_xyzwh.
            get { return size.X; }
            set { size.X = value; }
        }
        public float WH
        {
            get { return size.Y; }
            set { size.Y = value; }
        }
        public float WR{
            get {return world_position.X + size.X;}
        }
        public float WB{
            get { return world_position.Y + size.Y; }
        }
        #endregion
        #region world offset(camera only) controls
        //offset x, y
        public float OX {
            // Offsets added to world_position in update_screen_position.
            get{ return world_offset.X; }
            set{ world_offset.X = value; }
        }
        public float OY
        {
            get { return world_offset.Y; }
            set { world_offset.Y = value; }
        }
        #endregion

        #region Color controls
        public byte Alpha {
            get { return alpha; } 
            set { 
                // Alpha is kept apart from src_color, so that set_color and this setter both feed
                // calcul_final_color.
                alpha = value;
                src_color.A = alpha;
                calcul_final_color();
            } 
        }
        #endregion

        #region v2      
        // for sorting = y + h
        public int iB{
            // Bottom edge of the unscaled draw rectangle.
            get { return (int)(draw_position.Y + size.Y); }
        }
        public int SortValue {
            // SpriteBuffer uses this as depth on layers sorted by bottom. Example: y 100, height
            // 50 and offset_sort 5 give 155, so sprites lower on screen draw later.
            get { return (int)(draw_position.Y + size.Y + offset_sort); }
        }

        public BlendState Blend{
            get { return blend_state; }
            set { blend_state = value; }
        }

        public int LayerID {
            // Selects the scroll slot through scroll_id, and the group that SpriteBuffer sorts
            // into.
            get { return layer_id; }       
            set { layer_id = value; }
        }        
        #endregion
        #endregion

        public Sprite(){ }
        /// <summary>
        /// An unknown name passes null to init, which leaves the sprite without a texture or an
        /// animation controller.
        /// </summary>
        public Sprite(string model_name){
            init(get_m(model_name));
        }

        public Sprite(SpriteModel model){            
            init(model);
        }

        /// <summary>
        /// Size is set before the pivot data because the pivot data uses it; positions are then
        /// reset to zero. A null model leaves texture, UVs and the animation controller unset, so
        /// set_animation and set_next_animation need a model.
        /// </summary>
        public virtual void init(SpriteModel model){
            this.model = model;

            if (model != null){
                texture = model.Texture;
                uv = model.get_src_uv();
                RectangleF src = model.get_src();
                set_wh(src.Width, src.Height);
            }
            
            draw_position = new Vector3(0, 0, 0);
            world_position = new Vector3(0, 0, 0);            

            //angle calculation (needs abover)
            _calcul_pivot_angle_distance();
            _calcul_angle_offset();

            //build static vertices
            _set_vertices_uv(); //all
            _set_vertices_color(); //all

            //animation
            if (model != null){
                animation_controller = new AnimationController(model);
                // Finished-animation codes reach the overridable animation_finished.
                animation_controller.on_animation_finished += new AnimationController.d_on_animatin_finished(animation_finished);
            }            
        }

        public void from_texture(TrollTexture texture) {
            // Wraps the whole texture in a new single-cell model.
            SpriteModel m = new SpriteModel(texture, 0, 0, texture.XNA.Width, texture.XNA.Height);
            init(m);
        }

        public void set_animation(string name, bool force = false, bool repeat = false, bool keep_at_end = true, int finish_code = 0){
            animation_controller.set_animation(name, force, repeat, keep_at_end, finish_code);
        }

        public void set_next_animation(string name, bool repeat = false, int finish_code = 0){
            animation_controller.set_next_animation(name, repeat, finish_code);
        }

        /// <summary>
        /// Registers the default, then starts it at once as a forced, repeating animation kept at
        /// its end, optionally from a random cursor.
        /// </summary>
        public void set_default_animation(string name, bool randomize = false){
            if (animation_controller == null)
                return;

            animation_controller.set_default_animation(name, randomize);            
            set_animation(name, true, true, true);            
            if (randomize)
                animation_cursor_randomize();
        }

        public void animation_cursor_randomize() {
            animation_controller.cursor_randomize();
        }

        protected virtual void animation_finished(int code){
            
        }

        #region Position controls

        #region set xyzwh
        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer, with halves going to the even number, so
        /// 2.5 becomes 2 and 3.5 becomes 4. This path applies no scale multiplier and leaves the
        /// pivot data alone.
        /// </summary>
        public virtual void set_xyz(float x, float y, float z = 0)
        {
            draw_position.X = x;
            draw_position.Y = y;
            draw_position.Z = z;                   

            screen_x = Convert.ToInt32(draw_position.X);
            screen_y = Convert.ToInt32(draw_position.Y);
            screen_w = Convert.ToInt32(size.X);
            screen_h = Convert.ToInt32(size.Y);
            screen_r = screen_x + screen_w;
            screen_b = screen_y + screen_h;

            _set_vertices_pos();
        }

        /// <summary>
        /// The screen right and bottom edges use the cached screen_x and screen_y, which may still
        /// hold the previous position.
        /// </summary>
        public virtual void set_wh(float w, float h)
        {
            size.X = w;
            size.Y = h;
            screen_w = Convert.ToInt32(size.X);
            screen_h = Convert.ToInt32(size.Y);
            screen_r = screen_x + screen_w;
            screen_b = screen_y + screen_h;

            _calcul_pivot_angle_distance();
            _calcul_angle_offset();
            _set_vertices_pos();
        }

        /// <summary>
        /// Example with Troll.scale 2: x 10 becomes 20, and the default w of -1 becomes -2, which
        /// set_xyzwh ignores, so the size is kept.
        /// </summary>
        public virtual void set_xywh_scale(float x, float y, float w = -1, float h = -1){
            set_xyzwh(x*Troll.scale, y*Troll.scale, 0, w*Troll.scale, h*Troll.scale);
        }

        /// <summary>
        /// A negative w or h keeps the current size.
        /// </summary>
        public virtual void set_xyzwh(float x, float y, float z = 0, float w = -1, float h = -1)
        {
            draw_position.X = x;
            draw_position.Y = y;
            draw_position.Z = z;            
            if (w >= 0) size.X = w;
            if (h >= 0) size.Y = h;

            screen_x = Convert.ToInt32(draw_position.X);
            screen_y = Convert.ToInt32(draw_position.Y);
            screen_w = Convert.ToInt32(size.X);
            screen_h = Convert.ToInt32(size.Y);
            screen_r = screen_x + screen_w;
            screen_b = screen_y + screen_h;

            _calcul_pivot_angle_distance();
            _calcul_angle_offset();
            _set_vertices_pos();
        }
        #endregion

        public virtual void set_world_xyz(float x, float y, float z = 0){
            world_position.X = x;
            world_position.Y = y;
            world_position.Z = z;
            
            // performed on a batch update and visibility check
        }

        public virtual void set_world_xy(float x, float y)
        {
            set_world_xyz(x, y, 0);
        }
        #endregion

        #region Color controls
        /// <summary>
        /// Alpha is taken from the colour, so a transparent colour also resets the Alpha property.
        /// </summary>
        public virtual void set_color(Color color){            
                src_color = color;
            alpha = color.A;
            
                calcul_final_color();                
        }

        /// <summary>
        /// Example: opaque white with color_mul 0.5 gives (0.5, 0.5, 0.5, 0.5).
        /// Color.FromNonPremultiplied then multiplies the colour channels by alpha, giving 0.25
        /// each.
        /// </summary>
        private void calcul_final_color() {
            src_color.A = alpha;
            Vector4 v = src_color.ToVector4();
            v *= color_mul;
            final_color = Color.FromNonPremultiplied(v);
            _set_vertices_color();
        }

        public virtual void set_colormul(Vector4 colormul){
            color_mul = colormul;
            calcul_final_color();
        }

        public virtual void set_colormul(float mul){            
            // Scales all four channels, alpha included.
            color_mul = new Vector4(mul);
            calcul_final_color();
        }
        #endregion

        /// <summary>
        /// Unrotated sprites use the cached screen rectangle. Rotated sprites place each corner at
        /// the screen origin plus the pivot plus the rotated offset, where the pivot and offsets
        /// already carry the scale multiplier.
        /// </summary>
        public void _set_vertices_pos() { 
            //simple mode
            if (angle == 0){
                quad[0].Position.X = screen_x;
                quad[0].Position.Y = screen_y;

                quad[1].Position.X = screen_r;
                quad[1].Position.Y = screen_y;

                quad[2].Position.X = screen_r; ;
                quad[2].Position.Y = screen_b;

                quad[3].Position.X = screen_x;
                quad[3].Position.Y = screen_b; ;
            }
            //angle mode
            else{
                quad[0].Position.X = screen_x + pivot_pos.X + angle_offset[0].X;
                quad[0].Position.Y = screen_y + pivot_pos.Y + angle_offset[0].Y;

                quad[1].Position.X = screen_x + pivot_pos.X + angle_offset[1].X;
                quad[1].Position.Y = screen_y + pivot_pos.Y + angle_offset[1].Y;

                quad[2].Position.X = screen_x + pivot_pos.X + angle_offset[2].X;
                quad[2].Position.Y = screen_y + pivot_pos.Y + angle_offset[2].Y;

                quad[3].Position.X = screen_x + pivot_pos.X + angle_offset[3].X;
                quad[3].Position.Y = screen_y + pivot_pos.Y + angle_offset[3].Y;
            }
        }

        public void _set_vertices_color()
        {
            quad[0].Color = final_color;
            quad[1].Color = final_color;
            quad[2].Color = final_color;
            quad[3].Color = final_color;
        }

        /// <summary>
        /// Changing which UV corner each vertex gets mirrors the image without moving the vertices.
        /// </summary>
        public void _set_vertices_uv()
        {          
            switch (flip_mode)
            {                
                case 0:    //nada
                    quad[0].TextureCoordinate = uv.LeftTop;
                    quad[1].TextureCoordinate = uv.RightTop;
                    quad[2].TextureCoordinate = uv.RightBottom;
                    quad[3].TextureCoordinate = uv.LeftBottom;
                    break;
                case 1:    //horizontal
                    quad[0].TextureCoordinate = uv.RightTop;
                    quad[1].TextureCoordinate = uv.LeftTop;
                    quad[2].TextureCoordinate = uv.LeftBottom;
                    quad[3].TextureCoordinate = uv.RightBottom;
                    break;
                case 2:    //vertical
                    quad[0].TextureCoordinate = uv.LeftBottom;
                    quad[1].TextureCoordinate = uv.RightBottom;
                    quad[2].TextureCoordinate = uv.RightTop;
                    quad[3].TextureCoordinate = uv.LeftTop;
                    break;                
                case 3:     //h+v
                    quad[0].TextureCoordinate = uv.RightBottom;
                    quad[1].TextureCoordinate = uv.LeftBottom;
                    quad[2].TextureCoordinate = uv.LeftTop;
                    quad[3].TextureCoordinate = uv.RightTop;
                    break;
            }
        }

        //only in constructor, init method execution if pivot change or Wh changes
        private void _calcul_pivot_angle_distance()
        {
            // Uses the same scale choice as update_screen_position, so the rotated corners match
            // the scaled rectangle. Example: 100×50 with pivot (0.5, 0.5) gives px 50 and py 25,
            // each distance about 55.9, and corner 0 at atan2(-25, -50), about -2.68 radians.
            int multiplier = 1;
            if (linked_scale)
                multiplier = Troll.scale;
            else if (linked_ui_scale)
                multiplier = Troll.uiscale;

            int w = (int)(size.X * multiplier);
            int h = (int)(size.Y * multiplier);
            int px = (int)(pivot.X * w);
            int py = (int)(pivot.Y * h);

            // Corners 0 and 3 share x = 0 and corners 1 and 2 share x = w, so their squared x
            // distances match; the y distances pair up the same way.
            float xx1 = (px * px);
            float xx2 = (px - w) * (px - w);
            float xx3 = (px - w) * (px - w);
            float xx4 = px * px;

            float yy1 = (py * py);
            float yy2 = (py * py);
            float yy3 = (py - h) * (py - h);
            float yy4 = (py - h) * (py - h);
            
            pivot_distance[0] = (float)Math.Sqrt(xx1 + yy1);
            pivot_distance[1] = (float)Math.Sqrt(xx2 + yy2);
            pivot_distance[2] = (float)Math.Sqrt(xx3 + yy3);
            pivot_distance[3] = (float)Math.Sqrt(xx4 + yy4);
            
            pivot_angle[0] = (float)Math.Atan2(0 - py, 0 - px);
            pivot_angle[1] = (float)Math.Atan2(0 - py, w - px);
            pivot_angle[2] = (float)Math.Atan2(h - py, w - px);
            pivot_angle[3] = (float)Math.Atan2(h - py, 0 - px);

            pivot_pos.X = px;
            pivot_pos.Y = py;
        }

        /// <summary>
        /// Rotates each corner's polar offset by the sprite angle. At angle 0 the offsets equal the
        /// corners relative to the pivot, for example (-50, -25) for corner 0 in the example above.
        /// </summary>
        private void _calcul_angle_offset(){            
            angle_offset[0].X = (float)Math.Cos(pivot_angle[0] + angle) * pivot_distance[0];
            angle_offset[0].Y = (float)Math.Sin(pivot_angle[0] + angle) * pivot_distance[0];

            angle_offset[1].X = (float)Math.Cos(pivot_angle[1] + angle) * pivot_distance[1];
            angle_offset[1].Y = (float)Math.Sin(pivot_angle[1] + angle) * pivot_distance[1];
            
            angle_offset[2].X = (float)Math.Cos(pivot_angle[2] + angle) * pivot_distance[2];
            angle_offset[2].Y = (float)Math.Sin(pivot_angle[2] + angle) * pivot_distance[2];

            angle_offset[3].X = (float)Math.Cos(pivot_angle[3] + angle) * pivot_distance[3];
            angle_offset[3].Y = (float)Math.Sin(pivot_angle[3] + angle) * pivot_distance[3];
        }

        /// <summary>
        /// The caller must leave room for four vertices starting at counter.
        /// </summary>
        public void fill_buffer(VertexPositionColorTexture[] buffer, int counter){            
            buffer[counter] = quad[0];
            buffer[counter + 1] = quad[1];
            buffer[counter + 2] = quad[2];
            buffer[counter + 3] = quad[3];            
        }

        /// <summary>
        /// Animation and fade run before the position refresh, so the quad uses this tick's values.
        /// </summary>
        public virtual void update_all(){
            update();
            update_screen_position();
        }

        /// <summary>
        /// UVs are refreshed every tick, because the current frame may change during the
        /// controller's update.
        /// </summary>
        public override void update(){            
            if (animation_controller != null){
                animation_controller.update();
                uv = animation_controller.get_srcrect_uv();
                _set_vertices_uv();
            }

            if (countdown_tobe_removed > 0){
                countdown_tobe_removed -= Time.elapsedf;
                if (countdown_tobe_removed <= 0){
                    remove_me = true;
                    countdown_tobe_removed = 0;
                }
                else if (countdown_tobe_removed < 1f){
                    // Example: alpha 255 and elapsedf 0.1 give 229.5, stored as 229. The fade
                    // removes 255 alpha per unit of elapsed time.
                    float a = this.Alpha;
                    a -= Time.elapsedf * 255;
                    if (a < 0){
                        a = 0;                        
                    }
                    this.Alpha = (byte)a;
                }
            }
        }

        public void update_screen_position(){
            // Sprites with scroll_linked false ignore the layer's scroll offset.
            if (scroll_linked)
                draw_position = world_position + world_offset + local_offset + Scrolling.scrolls[scroll_id[layer_id]];
            else
                draw_position = world_position + world_offset + local_offset;

            int multiplier = 1;
            if (linked_scale)
                multiplier = Troll.scale;
            else if (linked_ui_scale)
                multiplier = Troll.uiscale;

            // Rounding happens before scaling, so x 10.4 with scale 3 gives 30. The right edge
            // adds screen_w, which holds the unscaled width, times the same multiplier: 30 + 32×3
            // = 126.
            screen_x = Convert.ToInt32(draw_position.X) * multiplier;
            screen_y = Convert.ToInt32(draw_position.Y) * multiplier;
            screen_r = screen_x + screen_w * multiplier;
            screen_b = screen_y + screen_h * multiplier;

            _set_vertices_pos();
        }

        public virtual void remove_from_cell(){ }
    }

    public class SpriteScaled : Sprite
    {        

        public SpriteScaled()
        {              
        }

        public SpriteScaled(string model_name)
            : base(model_name)
        {            
        }

        public SpriteScaled(SpriteModel model)
            : base(model)
        {            
        }

        public override void init(SpriteModel model)
        {
            // Set before base.init, so the pivot data computed there already uses Troll.scale.
            linked_scale = true;
            virtual_bound = true;  //to prevent animations errors
            base.init(model);
        }
    }
}
