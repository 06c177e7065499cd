/*
 * Batches visible sprites into one dynamic vertex buffer, drawn with a prebuilt index buffer of
 * two triangles per quad. Each frame runs begin, then add for every sprite, then end, then draw.
 * add files each sprite under a ulong key that orders sprites by layer, optional depth and
 * arrival. end copies the quads in key order and splits them into packs wherever the texture or
 * blend state changes, and draw issues one indexed draw per pack. Emitters get packs of their own
 * and draw themselves.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.troll
{
    public class SpriteBuffer
    {
        //constants/dependencies
        private Matrix projection;
        private Shader shader;
        //buffers
        private DynamicVertexBuffer vb = null;
        private IndexBuffer ib = null;
        //helpers
        private int max_sprites_count = 10000;
        private int sprites_count = 0;
        /// <summary>
        /// Number of quads written by the last end call, read through Counter.
        /// </summary>
        private int info_sprites_count = 0;
        /// <summary>
        /// Next free vertex slot; it advances by four per quad.
        /// </summary>
        private int counter = 0;
        private VertexPositionColorTexture[] vertices = null;
        private int[] indices = null;
        //sprites
        private bool[] layer_sorted_bottom = new bool[30];
        private SortedDictionary<ulong, Sprite> sorted_sprites = new SortedDictionary<ulong, Sprite>();        
        //drawing
        private List<SpritePack> tpack = new List<SpritePack>();
        private BlendState blend_state = BlendState.NonPremultiplied;

        //information for redering
        class SpritePack
        {
            public TrollTexture texture = null;
            public Texture2D texture_XNA = null;
            public bool sprite = true; //false = emitter
            public Emitter emitter = null;
            /// <summary>
            /// First index of the pack's quads, at six indices per quad.
            /// </summary>
            public int indice_start = 0;
            /// <summary>
            /// Each quad adds two triangles, so a pack starts at two.
            /// </summary>
            public int triangle_count = 2;
            public BlendState blend_state = BlendState.Opaque;

            public SpritePack(TrollTexture texture, int start){
                if (texture != null){
                    this.texture = texture;
                    this.texture_XNA = texture.XNA;
                }

                this.indice_start = start;
            }
        }

        //getter
        public int Counter
        {
            get { return info_sprites_count; }
        }

        public SpriteBuffer(int count = 10000){
            max_sprites_count = count;
            vertices = new VertexPositionColorTexture[max_sprites_count * 4];
            indices = new int[max_sprites_count * 6];

            // Quad i uses vertices 4i to 4i+3 as the triangles (0,1,2) and (2,3,0); for example,
            // quad 1 gets indices 4,5,6,6,7,4.
            for(int i = 0; i < max_sprites_count; i++){
                int vi = i * 4;
                int ii = i * 6;

                indices[ii]     = vi;
                indices[ii + 1] = vi + 1;
                indices[ii + 2] = vi + 2;
                indices[ii + 3] = vi + 2;
                indices[ii + 4] = vi + 3;
                indices[ii + 5] = vi;
            }

            // A dynamic buffer lets end upload the vertex array every frame, while the indices
            // never change.
            vb = new DynamicVertexBuffer(Troll.device, VertexPositionColorTexture.VertexDeclaration, max_sprites_count * 4, BufferUsage.WriteOnly);
            ib = new IndexBuffer(Troll.device, IndexElementSize.ThirtyTwoBits, max_sprites_count * 6, BufferUsage.WriteOnly);
            vb.SetData(vertices);
            ib.SetData(indices);
        }

        public void set_blendstate(BlendState bs){
            blend_state = bs;
        }

        public void set_layer_sort(int layer_id, bool value){
            layer_sorted_bottom[layer_id] = value;
        }        

        /// <summary>
        /// Clears the previous frame's sprites and packs. The vertex array keeps its old contents,
        /// but only the first counter vertices are uploaded and drawn.
        /// </summary>
        public void begin(){            
            sorted_sprites.Clear();
            tpack.Clear();

            sprites_count = 0;
            counter = 0;
        }

        public void end(){
            if (sorted_sprites.Count > 0){
                TrollTexture last_texture = null;
                BlendState last_blend = null;
                SpritePack last_pack = null;                

                //bufferize
                foreach (Sprite sprite in sorted_sprites.Values){    
                    
                    //sprites
                    if (!(sprite is Emitter)){
                        // Quads past the capacity given at construction are not drawn.
                        if (sprites_count == max_sprites_count) continue;
                        sprite.fill_buffer(vertices, counter);

                        TrollTexture texture = sprite.Texture;

                        //look for texture change OR blendstate change
                        if (texture != last_texture || sprite.Blend != last_blend){
                            // A new pack starts whenever the texture or blend differs from the
                            // previous quad, so interleaved textures cost extra draw calls. The
                            // previous pack is committed first.
                            SpritePack pack = new SpritePack(texture, sprites_count * 6);
                            pack.blend_state = sprite.Blend;

                            if (last_pack != null)
                                tpack.Add(last_pack);

                            last_texture = texture;
                            last_blend = sprite.Blend;
                            last_pack = pack;
                        }
                        else{
                            // Same texture and blend: the open pack grows by one quad.
                            if (last_pack != null)
                                last_pack.triangle_count += 2;
                        }

                        sprites_count++;

                        counter += 4;
                    }
                    //emitter
                    else{
                        SpritePack pack = new SpritePack(null, 0);
                        pack.emitter = (Emitter)sprite;

                        // The open sprite pack, which may be null, is committed before the emitter
                        // pack, so draw order follows key order; draw skips null entries.
                        tpack.Add(last_pack);
                        last_pack = pack;
                        tpack.Add(last_pack);

                        last_texture = null;
                        last_blend = sprite.Blend;
                        // The emitter pack is already committed, so no pack is left open.
                        last_pack = null;
                    }                    
                }

                if (last_pack != null)
                    tpack.Add(last_pack);

                // Uploads only the vertices written this frame.
                if (counter > 0)
                    vb.SetData(vertices, 0, counter);
                
            }

            info_sprites_count = counter / 4;
        }

        public void add(List<Sprite> sprites){
            for (int i = 0; i < sprites.Count; i++)
                add(sprites[i]);
        }

        public void add(Sprite[] sprites){
            for (int i = 0; i < sprites.Length; i++)
                if (sprites[i] != null)
                    add(sprites[i]);
        }

        /// <summary>
        /// Children are added recursively right after their parent, and each is filed under its own
        /// key.
        /// </summary>
        public void add(Sprite sprite){
            if (!sprite.IsVisible)
                return;

            // Example: layer 2, ten sprites already added, and SortValue 300 on a sorted layer
            // give 2,000,000,000 + 10 + 3,000,000 = 2,003,000,010. Lower keys draw first.
            ulong v = (ulong)sprite.LayerID * 1000000000;    // layer group
            v += (ulong)sorted_sprites.Count;                // creation order

            if (layer_sorted_bottom[sprite.LayerID])
                v += (ulong)sprite.SortValue * 10000;        // depth

            sorted_sprites.Add(v, sprite);

            if (sprite.IHaveChildren){
                foreach (Sprite child in sprite.children)
                    add(child);
            }
        }

        public void release(){
            vb.Dispose();
            ib.Dispose();
        }

        #region Renderer
        public void set_projection(Matrix projection){
            this.projection = projection;
        }

        public void set_shader(Shader shader) {
            this.shader = shader;
        }

        /// <summary>
        /// Every pack shares the same index and vertex buffers. counter is passed as the vertex
        /// count, so any vertex written this frame may be referenced, while indice_start and
        /// triangle_count pick out the pack's quads.
        /// </summary>
        public void draw(){            
            Troll.device.Indices = ib;

            foreach (SpritePack pack in tpack){                
                if (pack == null){
                    continue;
                }
                if (pack.emitter == null){
                    Troll.device.SetVertexBuffer(vb);
                    Troll.device.BlendState = pack.blend_state;
                     
                    shader.begin();

                    shader.effect.Parameters["xProjection"].SetValue(projection);
                    shader.effect.Parameters["xTexture"].SetValue(pack.texture_XNA);

                    shader.apply_pass(0);
                  
                    Troll.device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, counter, pack.indice_start, pack.triangle_count);
                }
                else{
                    // Emitters draw themselves with the buffer's projection.
                    pack.emitter.draw(projection);
                }
            }
        }
        #endregion
    }
}
