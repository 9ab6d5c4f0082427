/*
 * Eases a camera position and zoom toward targets set by moveTo and setTargetZoom. Each update
 * call moves the current value a fixed fraction of the remaining distance. move and setZoom change
 * the values directly instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace Engine
{
	public class camera
	{
		private Vector2 position = new Vector2 (0, 0);
		private Vector2 destpos = new Vector2 (0, 0);
		private int scrollSteps = 1;
		private float zoom = 1.0f;
		private float targetZoom = 1.0f;
		private int zoomSteps = 1;

		public camera ()
		{

		}

		public void move(Vector2 moveBy)
		{
			position = position + moveBy;
		}

		public void setTargetZoom(float newZoom, int steps)
		{
			targetZoom = newZoom;
			zoomSteps = steps;
		}

		public void moveTo(Vector2 destposition, int steps)
		{
			destpos = destposition;
			scrollSteps = steps;
		}

		/// <summary>
		/// Returns true while any difference between zoom and targetZoom remains.
		/// </summary>
		public bool zooming()
		{
			if (targetZoom != zoom)
				return true;
			return false;
		}

		public void update ()
		{
			if (destpos != position) 
			{
				// Covers 1/scrollSteps of the remaining gap on each call. Going from 0 to 100 with
				// 4 steps gives 25, then 43.75, and so on. Only 1 step lands on the target at
				// once.
				position = position + ((destpos - position) / scrollSteps);
			}

			if (targetZoom != zoom) 
			{
				// Zoom eases the same way, by 1/zoomSteps of the remaining difference on each
				// call.
				zoom = zoom + ((targetZoom - zoom) / zoomSteps);
			}
		}

		public Vector2 getPosition()
		{
			return position;
		}

		public float getZoom()
		{
			return zoom;
		}

		public void setZoom(float newZoom)
		{
			zoom = newZoom;
		}
	}
}
