/*
 * Carries a touch's position and id to the Clicked handlers of UI controls.
 */
using System;
using Microsoft.Xna.Framework;

namespace UserInterface
{
	public class TouchEventArgs : EventArgs
	{
		public Vector2 Position;
		public int touchId;

		public TouchEventArgs (Vector2 position, int touchId)
		{
			Position = position;
			this.touchId = touchId;
		}
	}
}
