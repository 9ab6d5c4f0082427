/*
 * Holds a sprite-sheet texture cut into a grid of frameRows by frameColumns cells, plus a current
 * frame index, name, alpha and enabled flag. Subclasses supply on-screen bounds by overriding
 * getRectangle, and collides compares the bounds of two sprites through that override.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Engine
{
	public class GeneralSprite
	{
		protected Texture2D texSprite;
		protected Vector2 origin;
		protected int frame;
		private string name = String.Empty;
		protected float alpha = 1.0f;
		protected bool enabled = true;
		protected int totalFrames = 1;
		protected int frameRows = 1;
		protected int frameColumns = 1;


		public GeneralSprite ()
		{
		}

		public int getTotalFramesRows()
		{
			return frameRows;
		}
		
		public int getTotalFramesColumns()
		{
			return frameColumns;
		}

		public int getTotalFrames()
		{
			return totalFrames;
		}
		
		public void setTexture(Texture2D newTexture)
		{
			texSprite = newTexture;
		}
		
		public Texture2D getTexture()
		{
			return texSprite;
		}
		
		public Vector2 getSize()
		{
			// Gives the size of one frame cell by integer division, so a 256x128 texture with 4
			// columns and 2 rows gives 64x64. It needs setTexture to have been called first, or
			// texSprite is null.
			return new Vector2 (texSprite.Width / frameColumns, texSprite.Height / frameRows);
		}
		
		public void setEnabled(bool newEnabled)
		{
			enabled = newEnabled;
		}
		
		public bool getEnabled()
		{
			return enabled;
		}
		
		public void setName(string newName)
		{
			name = newName;
		}
		
		public string getName()
		{
			return name;
		}
		
		public void nextFrame()
		{
			frame ++;
			// Wraps to 0 after the last frame, so with totalFrames 1 the frame stays 0.
			if (frame >= totalFrames) {
				frame = 0;
			}
		}
		
		public void setFrame(int newFrame)
		{
			// Out-of-range values are ignored, and frame keeps its previous value.
			if (newFrame >= 0 && newFrame < totalFrames) {
				frame = newFrame;
			}
		}
		
		public int getFrame()
		{
			return frame;
		}

		public virtual Rectangle getRectangle()
		{
			// The base bounds are an empty rectangle at the origin, which subclasses are expected
			// to replace.
			return new Rectangle (0, 0, 0, 0);
		}

		public bool collides(GeneralSprite spr)
		{
			Rectangle rectBoundsOfSpr = spr.getRectangle();
			bool bCollided = false;

			// Either rectangle lying fully inside the other also counts as a hit, alongside an
			// overlap.
			if (rectBoundsOfSpr.Intersects (this.getRectangle ()) ||
			    rectBoundsOfSpr.Contains (this.getRectangle ()) ||
			    this.getRectangle ().Contains (rectBoundsOfSpr))
				bCollided = true;
			
			return bCollided;
		}

	}
}
