using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Engine
{
    /// <summary>
    /// A polyline through the added vectors, drawn white and 3 px thick inside the caller's
    /// Begin/End.
    /// </summary>
    public class PrimitiveLine
    {
        private readonly Sprite pixel;
        private readonly List<Vector2> vectors = new List<Vector2>();

        public PrimitiveLine(GraphicsDevice device)
        {
            // drawStretched stretches the texture's width along a segment, so its height of 3 is
            // the line's thickness.
            Texture2D texture = new Texture2D(device, 1, 3);
            texture.SetData(new[] { Color.White, Color.White, Color.White });
            pixel = new Sprite(texture, Vector2.Zero, 1, 1f);
        }

        public void ClearVectors()
        {
            vectors.Clear();
        }

        public void AddVector(Vector2 vector)
        {
            vectors.Add(vector);
        }

        public void Render(SpriteBatch spriteBatch, float alpha)
        {
            // drawStretched ignores the sprite's alpha, so the fade goes through the colour.
            pixel.setColor(Color.White * alpha);
            for (int i = 1; i < vectors.Count; i++)
                pixel.drawStretched(ref spriteBatch, vectors[i - 1], vectors[i]);
        }
    }
}
