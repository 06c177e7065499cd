/*
 * Copies a mesh of colored, textured vertices and 32-bit triangle indices into GPU buffers once,
 * then renders it on demand as an indexed triangle list. Drawing binds both buffers to the shared
 * Troll.device, sets the projection, view, world and texture parameters on the shader's effect,
 * applies pass 0 and issues one draw call before calling the base draw.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace welleren.troll
{
    /// <summary>
    /// 3D object
    /// </summary>
    public class Part3D : Basic
    {
        /// <summary>
        /// Both buffers are created on Troll.device, so that device must exist before any Part3D is
        /// built.
        /// </summary>
        VertexBuffer vb = null; // vertex buffer
        IndexBuffer ib = null; // index buffer
        Shader shader = null; // shader
        TrollTexture texture = null; // texture
        /// <summary>
        /// Stays the identity in this class, so vertices are drawn in their own coordinates.
        /// </summary>
        Matrix world_matrix = Matrix.Identity; // world matrix

		int vertices_count = 0;
		int triangles_count = 0;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="vertices">vertices</param>
        /// <param name="indices">indices</param>
        /// <param name="shader">shader</param>
        /// <param name="texture">texture</param>
        public Part3D(VertexPositionColorTexture[] vertices, int[] indices, Shader shader, TrollTexture texture)
        {
            vb = new VertexBuffer(Troll.device, VertexPositionColorTexture.VertexDeclaration, vertices.Length, BufferUsage.None);
            // 32-bit indices allow vertex numbers above 65535.
            ib = new IndexBuffer(Troll.device, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.None);

            vb.SetData(vertices);
            ib.SetData(indices);

			// Integer division, so 7 indices give 2 triangles and the last index is never drawn.
			triangles_count = indices.Length / 3;
			vertices_count = vertices.Length;

            this.shader = shader;
            this.texture = texture;
        }

        /// <summary>
        /// draw 3D object
        /// </summary>
        /// <param name="proj_matrix">projection matrix</param>
        /// <param name="view_matrix">view matrix</param>
        /// <param name="texture_light">light texture</param>
        public void draw(Matrix proj_matrix, Matrix view_matrix, TrollTexture texture_light=null)
        {
            Troll.device.SetVertexBuffer(vb);
            Troll.device.Indices = ib;

            shader.begin();

            shader.effect.Parameters["xProjection"].SetValue(proj_matrix);
            shader.effect.Parameters["xView"].SetValue(view_matrix);
            shader.effect.Parameters["xWorld"].SetValue(world_matrix);
            shader.effect.Parameters["xTexture"].SetValue(texture.XNA);

            // Without a light texture, xTextureLight keeps whatever value was last set on this
            // effect.
            if (texture_light != null) shader.effect.Parameters["xTextureLight"].SetValue(texture_light.XNA);

            // Runs after all parameters are set, so this draw uses the values just assigned.
            shader.apply_pass(0);

            // Draws from index 0 with no vertex offset, covering every stored vertex and every
            // whole triangle.
            Troll.device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices_count, 0, triangles_count);

            base.draw();
        }
    }
}
