/*
 * A single on-screen key whose label is rendered once, at construction, into its own texture and
 * then drawn at an offset with a fading tint. The owning keyboard hit-tests the key through
 * isInArea and calls Tap on a hit. It also calls update every frame, so the key's brightness
 * climbs back from zero toward its set alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Engine
{
	class KeyButton
	{
		Texture2D keyTex;
		String content = String.Empty;
		Vector2 position;
		Rectangle keyArea;
		SpriteFont keyFont;
		SpriteBatch sb;
		float alpha = 1.0f;
		float tempAlpha = 1.0f;
		Color color = Color.White;

		public KeyButton (String newContent, Vector2 newPosition, Rectangle newKeyArea, GraphicsDevice device, SpriteFont newKeyFont, ref SpriteBatch newSb, Texture2D keyBackground, float newAlpha)
		{
			content = newContent;
			position = newPosition;
			keyArea = newKeyArea;
			keyFont = newKeyFont;
			sb = newSb;
			alpha = newAlpha;
			tempAlpha = alpha;
			// The constructor must run outside any Begin/End pair on sb, because it begins and
			// ends that batch itself to draw into this target. Afterwards it restores the back
			// buffer with SetRenderTarget(null).
			RenderTarget2D keyTarget = new RenderTarget2D(device, newKeyArea.Width, newKeyArea.Height, false, device.DisplayMode.Format,DepthFormat.Depth24);
			device.SetRenderTarget(keyTarget);
			sb.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MUAdv.MonsterUpAdventures.globalTransformation);
			device.Clear (Color.Black * 0.5f);
			if (keyBackground != null) {
				sb.Draw (keyBackground, Vector2.Zero, color);
			}
			// Centres the label: on a 46-wide key, a 20-wide string is drawn at x 13.
			sb.DrawString(keyFont, content, new Vector2(keyArea.Width/2.0f-keyFont.MeasureString(content).X/2.0f,keyArea.Height/2.0f-keyFont.MeasureString(content).Y/2.0f), color);
			sb.End();
			device.SetRenderTarget(null);
			this.keyTex = keyTarget;
		}

		/// <summary>
		/// Both Draw overloads only queue sprites, so the caller must already have begun sb.
		/// </summary>
		public void Draw(Vector2 offset) {
			sb.Draw (keyTex, position + offset, color * tempAlpha);
		}

		public void Draw(Vector2 offset, float extraAlpha) {
			sb.Draw (keyTex, position + offset, color * tempAlpha * extraAlpha);
		}

		public String getContent () {
			return content;
		}

		public bool isInArea(Vector2 point) {
			// Moves the point into the key's own coordinates before testing keyArea, which the
			// keyboard always builds at origin (0,0). The coordinates are rounded to the nearest
			// integer.
			return keyArea.Contains(Convert.ToInt32(point.X-position.X),Convert.ToInt32(point.Y-position.Y));
		}

		public void Tap () {
			tempAlpha = 0;
		}

		public void update (GameTime gt) {
			if (tempAlpha != alpha) {
				// Closes a twentieth of the remaining gap per call. After Tap with alpha 1,
				// tempAlpha goes to 0.05, then about 0.0975, easing back rather than snapping.
				tempAlpha += Math.Abs (tempAlpha - alpha)/20.0f;
			}
		}

		public void setAlpha (float newAlpha) {
			alpha = newAlpha;
			tempAlpha = alpha;
		}

		public void setColor (Color newColor) {
			color = newColor;
		}
	}
}
