/*
 * Builds a touch-driven XNA user interface. A UI container keeps named controls in a dictionary,
 * draws the visible ones in one SpriteBatch pass and, each frame, feeds one TouchCollection first
 * to its own Moved event and then to every enabled control. Each control moves toward a target
 * position with a damped spring and hit-tests touches against a screen-space rectangle, which it
 * builds from the shared viewport, an offset and the matrix's scale terms. It turns those touches
 * into Pressed, Moved, Released and Clicked events, and its subclasses keep their own state in
 * handlers for them; several subclasses also have a parameterless update the caller must run each
 * frame. After any touch is released, the container raises Released on every control that holds no
 * touch, so pressed visuals return to rest.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using System.Linq;

namespace UserInterface
{
	/// <summary>
	/// Holds named controls and the matrix last used for drawing; touch handling, drawing and the
	/// release pass all walk the same dictionary.
	/// </summary>
	class UI
	{
		/// <summary>
		/// Set by draw and setMatrix and pushed into each control before its update and draw; only
		/// its M11 and M22 scale terms are used for touch coordinates and hit rectangles.
		/// </summary>
		private Matrix UIMatrix;
		/// <summary>
		/// Keyed by a caller-chosen name; addControl throws on a duplicate name, as Dictionary.Add
		/// does.
		/// </summary>
		readonly Dictionary<string, control> allControls = new Dictionary<string, control>();
		/// <summary>
		/// Copied into controls when they are added and again by update(Vector2); setOffsetVector
		/// changes only this copy, so controls already added keep their old offset until
		/// update(Vector2) runs.
		/// </summary>
		private Vector2 offsetVector = Vector2.Zero;
		/// <summary>
		/// Shared by all controls: its X and Y are added to each hit rectangle, so it must be set
		/// before controls are built or moved for touches to line up.
		/// </summary>
		public static Viewport UIViewport;
		public delegate void MovedEventHandler (object sender, TouchEventArgs e);
		public delegate void TappedEventHandler (object sender, TouchEventArgs e);
		/// <summary>
		/// Set by any control that sees a released touch during update, and cleared once resetAllUI
		/// has run at the end of that same update.
		/// </summary>
		private bool haveToUpdate;	
		/// <summary>
		/// Checked by the click and selection handlers of buttons, check boxes, the carousel and
		/// the info banner before they play their sound effects.
		/// </summary>
		public static bool sounds = true; //turn off sounds globally

		public UI ()
		{
		}

		/// <summary>
		/// Raised once per moving touch before the controls update, with the position multiplied by
		/// the matrix scale; a touch at (100, 50) with M11 = M22 = 2 arrives as (200, 100).
		/// </summary>
		public event MovedEventHandler Moved;
		/// <summary>
		/// The control takes the current offset at insertion time.
		/// </summary>
		public void addControl (string name, control newCon)
		{
			newCon.setOffsetVector (offsetVector);
			allControls.Add (name, newCon);
		}

		/// <summary>
		/// Returns null for an unknown name, or for any exception the lookup throws, so callers
		/// must check the result.
		/// </summary>
		public control getControl (string name)
		{
			try{
				return allControls [name];
			}catch{
				return null;
			}
		}

		/// <summary>
		/// Replaces the matrix used by the next update; draw overwrites it with its own argument.
		/// </summary>
		public void setMatrix (Matrix newMatrix)
		{
			UIMatrix = newMatrix;    
		}

		/// <summary>
		/// Opens one SpriteBatch with the given transform, so controls draw in UI coordinates and
		/// the batch scales them. Controls draw in dictionary enumeration order, and later ones
		/// cover earlier ones. Invisible controls are skipped here and disabled ones inside
		/// drawControl. The scroll box ends and restarts this batch inside its own drawControl.
		/// </summary>
		public void draw (SpriteBatch spritebatch, Matrix transformationMatrix)
		{
			UIMatrix = transformationMatrix;
			spritebatch.Begin(SpriteSortMode.Deferred, null ,null, null, null, null, transformationMatrix);
			foreach (KeyValuePair<string, control> c in allControls) {                
				if (c.Value.isVisible()) {
					c.Value.setMatrix (UIMatrix);
					c.Value.drawControl (spritebatch);
				}
			}
			spritebatch.End ();
		}

		public void setOffsetVector (Vector2 newOffsetVector)
		{
			offsetVector = newOffsetVector;
		}

		/// <summary>
		/// Pushes a new offset into every control, then polls the touch panel and runs the normal
		/// update.
		/// </summary>
		public void update (Vector2 newOffsetVector)
		{
			offsetVector = newOffsetVector;
			foreach (control c in allControls.Values) {
				c.setOffsetVector (offsetVector);
			}
			update ();
		}

		/// <summary>
		/// Reads the live touch panel; the other overload lets a caller share one TouchCollection
		/// between this UI and other code.
		/// </summary>
		public TouchCollection update ()
		{
			return update (TouchPanel.GetState ());
		}

		public TouchCollection update (TouchCollection currentState)
		{
			// Only moving touches reach the container's own event; presses and releases are left
			// to the controls.
			foreach (TouchLocation t in currentState) {
				TouchLocationState tState = t.State;

				switch (tState) {
					case TouchLocationState.Moved:
						if (Moved != null) {
							Moved.Invoke (this, new TouchEventArgs (new Vector2 (t.Position.X * UIMatrix.M11, t.Position.Y * UIMatrix.M22), t.Id));
						}
						break;
				}
			}

			// Each enabled control gets the current matrix first, so its hit rectangle is rebuilt
			// with the same scale used for touches; then it hit-tests every touch itself.
			foreach (KeyValuePair<string, control> c in allControls) {                
				if (c.Value.getEnabled ()) {                    
					c.Value.setMatrix (UIMatrix);
					c.Value.update (currentState, this);
				}                                    
			}
            
			// Runs after every control has seen the touches, so a control that took a new touch in
			// this pass already has its touchId set and is not reset.
			if (haveToUpdate) {
				resetAllUI (this, allControls);
				haveToUpdate = false;
			}
   
			// Returned unchanged so a caller of update() still gets the state polled there.
			return currentState;		
		}

		/// <summary>
		/// Puts every control back at its start position with zero speed and its start scale; the
		/// spring in control.update then pulls each one toward its end position.
		/// </summary>
		public void resetControlPositions ()
		{
			foreach (KeyValuePair<string, control> c in allControls) {                
				c.Value.resetPosition ();                                  
			}
		}

		/// <summary>
		/// Raises Released, with position zero and touch id 0, on every control whose touchId is 0,
		/// meaning it holds no touch; controls still held by a finger are left alone. Button and
		/// check-box handlers treat this as their own release, because the control itself is passed
		/// as sender.
		/// </summary>
		public static void resetAllUI (object sender, Dictionary<string, control> allTheControls)
		{
            

			foreach (KeyValuePair<string, control> c in allTheControls) {
				if (c.Value.getTouchId () == 0) {
					c.Value.onReleased (c.Value, new TouchEventArgs (Vector2.Zero, 0));
				}
			}
		}

		/// <summary>
		/// Base for every widget: holds a texture, color and alpha, springs its position toward
		/// endPosition, keeps a screen-space hit rectangle and turns touches into Pressed, Moved,
		/// Released and Clicked events. A touchId of 0 means no touch is held.
		/// </summary>
		public class control
		{
			/// <summary>
			/// Scale the spring animation returns to; update recomputes scale from it on every
			/// call.
			/// </summary>
			readonly Vector2 startScale = Vector2.Zero;
			/// <summary>
			/// Current drawing position in UI coordinates; update moves it toward endPosition.
			/// </summary>
			private Vector2 position;
			public Matrix controlMatrix = Matrix.Identity;
			/// <summary>
			/// Spring target, fixed at construction; every update pulls position toward it.
			/// </summary>
			private readonly Vector2 endPosition;
			private Vector2 scale = Vector2.Zero;
			private Color color;
			/// <summary>
			/// The construction color with its alpha forced opaque; color is rebuilt from it
			/// whenever alpha changes.
			/// </summary>
			private readonly Color originalColor;
			/// <summary>
			/// Where resetPosition places the control; the two-position constructors start the
			/// control here and let the spring carry it to endPosition.
			/// </summary>
			private Vector2 startPosition;
			/// <summary>
			/// Screen-space rectangle used only for hit-testing touches, rebuilt by updateRects.
			/// </summary>
			private Rectangle rect;
			private Texture2D texture;
			/// <summary>
			/// Id of the touch that pressed this control, or 0 when none; it decides whether a
			/// release counts as a click.
			/// </summary>
			private int touchId;
			private float alpha;
			/// <summary>
			/// alpha eases toward this value by a tenth of the gap per update.
			/// </summary>
			private float targetAlpha;
			private bool enabled = true;
			/// <summary>
			/// Velocity of the spring motion, in UI units per update.
			/// </summary>
			private Vector2 moveSpeed = Vector2.Zero;
			/// <summary>
			/// springPower is the pull per update toward endPosition, as a fraction of the
			/// remaining distance; tractionPower is the fraction of velocity lost each update.
			/// </summary>
			private float springPower = 0.2f;
			private float tractionPower = 0.2f;
			private bool visible = true;
			public int tag = -1; //User value
			/// <summary>
			/// Source rectangle covering the whole texture from (0, 0), used when drawing.
			/// </summary>
			private Rectangle rect_full;
            /// <summary>
            /// Added to the hit rectangle only; drawing ignores it.
            /// </summary>
            private Vector2 offsetVector = Vector2.Zero;
            
			/// <summary>
			/// Starts at rest: position, start and end are all newPosition, so the spring does not
			/// move it. color is the given RGB scaled by alpha, so white at alpha 0.5 gives roughly
			/// half in every channel, alpha included. The texture must be non-null because
			/// initRects reads its size.
			/// </summary>
			public control (Vector2 newPosition, Texture2D newTexture, Color newColor, float newAlpha, Vector2 newScale)
			{
				this.endPosition = newPosition;
				this.position = newPosition;
				this.startPosition = this.position;
				texture = newTexture;
				alpha = newAlpha;
				targetAlpha = alpha;
				originalColor = new Color (newColor.R, newColor.G, newColor.B);
				color = new Color (newColor.R, newColor.G, newColor.B) * alpha;
				scale = newScale;
				startScale = newScale;
				initRects ();
			}

			/// <summary>
			/// Same as the Vector2 overload, with one scale for both axes.
			/// </summary>
			public control (Vector2 newPosition, Texture2D newTexture, Color newColor, float newAlpha, float newScale)
			{
				this.endPosition = newPosition;
				this.position = newPosition;
				this.startPosition = this.position;
				texture = newTexture;
				alpha = newAlpha;
				targetAlpha = alpha;
				originalColor = new Color (newColor.R, newColor.G, newColor.B);
				color = new Color (newColor.R, newColor.G, newColor.B) * alpha;
				scale = new Vector2 (newScale);
				startScale = new Vector2 (newScale);
				initRects ();
			}
			/// <summary>
			/// Starts at newStartPosition, and each update springs it toward newEndPosition;
			/// resetPosition returns it to the start.
			/// </summary>
			public control (Vector2 newEndPosition, Vector2 newStartPosition, Texture2D newTexture, Color newColor, float newAlpha, Vector2 newScale)
			{
				this.endPosition = newEndPosition;
				this.position = newStartPosition;
				this.startPosition = newStartPosition;
				texture = newTexture;
				alpha = newAlpha;
				targetAlpha = alpha;
				originalColor = new Color (newColor.R, newColor.G, newColor.B);
				color = new Color (newColor.R, newColor.G, newColor.B) * alpha;
				scale = newScale;
				startScale = newScale;
				initRects ();
			}

			/// <summary>
			/// Same as the previous constructor, with one scale for both axes.
			/// </summary>
			public control (Vector2 newEndPosition, Vector2 newStartPosition, Texture2D newTexture, Color newColor, float newAlpha, float newScale)
			{
				this.endPosition = newEndPosition;
				this.position = newStartPosition;
				this.startPosition = newStartPosition;
				texture = newTexture;
				alpha = newAlpha;
				targetAlpha = alpha;
				originalColor = new Color (newColor.R, newColor.G, newColor.B);
				color = new Color (newColor.R, newColor.G, newColor.B) * alpha;
				scale = new Vector2 (newScale);
				startScale = new Vector2 (newScale);
				initRects ();
			}

			/// <summary>
			/// Rebuilds both rectangles at once, so the new matrix applies to the next hit test.
			/// </summary>
			public void setMatrix (Matrix newMatrix)
			{
				controlMatrix = newMatrix;
				initRects();
			}

			/// <summary>
			/// Takes effect at the next updateRects, which runs in update, setPosition,
			/// resetPosition and setMatrix.
			/// </summary>
			public void setOffsetVector(Vector2 newOffsetVector) {
				offsetVector = newOffsetVector;
			}

			public delegate void ClickedEventHandler (object sender, TouchEventArgs e);

			public delegate void MovedEventHandler (object sender, TouchEventArgs e);

			public delegate void PressedEventHandler (object sender, TouchEventArgs e);

			public delegate void ReleasedEventHandler (object sender, TouchEventArgs e);

			public event PressedEventHandler Pressed;

			public event ReleasedEventHandler Released;

			public event MovedEventHandler Moved;

			public Vector2 getStartPosition ()
			{
				return startPosition;
			}

			public bool getEnabled ()
			{
				return enabled;
			}

			public bool isVisible ()
			{
				return visible;
			}

			/// <summary>
			/// Virtual so subclasses can clear touch state; a disabled control skips update, touch
			/// events and drawing but stays in the container.
			/// </summary>
			public virtual void enable (bool en)
			{
				enabled = en;
			}

			public void enable ()
			{
				enabled = true;
			}

			public void disable ()
			{
				enabled = false;
			}

			/// <summary>
			/// Only UI.draw checks this; a hidden but enabled control still receives touches and
			/// raises events.
			/// </summary>
			public void setVisible (bool vis)
			{
				visible = vis;
			}

			public Color getColor ()
			{
				return color;
			}

			public Vector2 getPosition ()
			{
				return position;
			}

			public Vector2 getEndPosition ()
			{
				return endPosition;
			}

			/// <summary>
			/// Jumps the control and zeroes its velocity, but from the next update the spring pulls
			/// it back toward endPosition, so a button's push offset is temporary.
			/// </summary>
			public void setPosition (Vector2 newPos)
			{
				position = newPos;
				moveSpeed = Vector2.Zero;
				updateRects ();
			}

			public void resetPosition ()
			{
				position = startPosition;
				moveSpeed = Vector2.Zero;
				scale = startScale;
				updateRects ();
			}

			/// <summary>
			/// Affects only later resetPosition calls; the control does not move now.
			/// </summary>
			public void setStartPosition (Vector2 newStartPos)
			{
				startPosition = newStartPos;
			}

			public float getAlpha ()
			{
				return alpha;
			}

			public event ClickedEventHandler Clicked;

			public Vector2 getScale ()
			{
				return scale;
			}

			/// <summary>
			/// Lasts only until the next update, which recomputes scale from startScale plus the
			/// spring velocity.
			/// </summary>
			public void setScale (Vector2 newScale)
			{
				scale = newScale;
			}

			public void setScale (float newScale)
			{
				scale = new Vector2 (newScale);
			}

			public Rectangle getRect_full ()
			{
				return rect_full;
			}

			public void setTouchId (int newTouchId)
			{
				touchId = newTouchId;
			}

			public int getTouchId ()
			{
				return (touchId);
			}

			/// <summary>
			/// Only the target changes; color is rebuilt with the current alpha, and update then
			/// eases alpha toward the target, so the change shows gradually and only while the
			/// control is enabled.
			/// </summary>
			public void setAlpha (float newA)
			{
				targetAlpha = newA;
				color = new Color (originalColor.R, originalColor.G, originalColor.B) * alpha;
			}

			public void setTexture (Texture2D newTex)
			{
				texture = newTex;
			}

			public Texture2D getTexture ()
			{
				return texture;
			}

			/// <summary>
			/// The first argument is traction and the second the spring pull; at the default 0.2
			/// each, a control 100 units from its target moves 16 units on the first update and
			/// about 26 on the second.
			/// </summary>
			public void setSpringPowers (float newTractionPower, float newSpringPower)
			{
				tractionPower = newTractionPower;
				springPower = newSpringPower;
			}

			/// <summary>
			/// Hit rectangle in screen pixels: viewport origin plus offset plus position times the
			/// matrix scale. For example, viewport X 0, offset X 10, position X 100 and M11 1.5
			/// give rect.X 160, and a 64-pixel texture at scale 1 is 96 wide. Matrix translation is
			/// not read, so it does not shift the rectangle.
			/// </summary>
			private void updateRects ()
			{
				rect.X = UIViewport.X + (int)offsetVector.X + (int)(position.X * controlMatrix.M11);
				rect.Y = UIViewport.Y + (int)offsetVector.Y + (int)(position.Y * controlMatrix.M22);
				rect.Width = (int)(texture.Width * scale.X * controlMatrix.M11);
				rect.Height = (int)(texture.Height * scale.Y * controlMatrix.M22);
				// Keeps the full source rectangle matching the texture after setTexture swaps it.
				rect_full.Width = texture.Width;
				rect_full.Height = texture.Height;
			}

			/// <summary>
			/// The first X and Y here are placeholders; updateRects then applies the offset and
			/// matrix scale.
			/// </summary>
			private void initRects ()
			{
				rect = new Rectangle ((int)position.X + UIViewport.X, (int)position.Y + UIViewport.Y, (int)(texture.Width * scale.X), (int)(texture.Height * scale.Y));
				rect_full = new Rectangle (0, 0, texture.Width, texture.Height);
				updateRects ();
			}

			/// <summary>
			/// Runs once per frame from UI.update. It eases alpha, advances the spring and rebuilds
			/// the hit rectangle before testing any touch, so touches are checked against where the
			/// control is this frame.
			/// </summary>
			public void update (TouchCollection currentState, UI refUI)
			{
				if (enabled) {
					
					// Each call closes a tenth of the gap, so 1.0 heading to 0 goes 0.9, 0.81,
					// 0.729; the exact-equality check keeps it stepping in ever smaller amounts.
					if (alpha != targetAlpha) {
						alpha -= (alpha - targetAlpha) / 10;
						color = new Color (originalColor.R, originalColor.G, originalColor.B) * alpha;
					}
            
					// Damped spring: velocity gains springPower times the remaining distance, then
					// loses tractionPower of itself. Scale then grows with velocity, so a velocity
					// of (10, 0) stretches the scale by (0.2, 0); moving controls stretch along
					// their motion and return to startScale at rest.
					moveSpeed += (endPosition - position) * springPower;
					moveSpeed -= tractionPower * moveSpeed;                
					scale = startScale + (moveSpeed / 50);
					position += moveSpeed;
            
					updateRects ();
            
					// Several touches can fire events in one update, in the order the collection
					// lists them.
					foreach (TouchLocation t in currentState) {
						switch (t.State) {
							case TouchLocationState.Moved:
								if (Moved != null) {
									// Touch positions are raw screen coordinates, truncated to
									// whole pixels and compared with the screen-space rect.
									if (rect.Contains (new Point ((int)t.Position.X, (int)t.Position.Y))) {                                        
										this.onMoved (this, new TouchEventArgs (t.Position, t.Id));
									}
								}
								break;
							// A press inside the rect claims the control for that touch id through
							// onPushed, even if another touch already holds it.
							case TouchLocationState.Pressed:
								if (Pressed != null) {
									if (rect.Contains (new Point ((int)t.Position.X, (int)t.Position.Y))) {
										this.onPushed (this, new TouchEventArgs (t.Position, t.Id));
									}
								}
								break;
							// A release inside the rect counts as a click only when the same touch
							// pressed this control, and Released fires either way. Outside the
							// rect, Released fires only for the touch that holds the control, so
							// dragging off a control releases it without a click.
							case TouchLocationState.Released:
								if (Released != null) {
									if (rect.Contains (new Point ((int)t.Position.X, (int)t.Position.Y))) {	
										if ((getTouchId () != 0) && (t.Id == getTouchId ())) {
											this.onClick (this, new TouchEventArgs (t.Position, t.Id));
                                        }
										this.onReleased (this, new TouchEventArgs (t.Position, t.Id));

									} else if ((getTouchId () != 0) && (t.Id == getTouchId ()))
										this.onReleased (this, new TouchEventArgs (t.Position, t.Id));
								}
								// Every released touch, inside the rect or not, asks the container
								// to run resetAllUI after all controls have updated.
								refUI.haveToUpdate = true;
								break;
							default:
								break;
						}
					}
            
				}
			}

			/// <summary>
			/// Handlers run before touchId is cleared, so a handler can still read the id of the
			/// touch that is ending.
			/// </summary>
			public void onReleased (object sender, TouchEventArgs e)
			{
				if (Released != null) {
					Released.Invoke (sender, new TouchEventArgs (e.Position, e.touchId));
				}
				setTouchId (0);				
			}

			public void onPushed (object sender, TouchEventArgs e)
			{
				// Pressed and Moved are invoked without a null check; callers in update check them.
				// Clicked is raised whenever Released has handlers, so onClick checks it.
				Pressed.Invoke (sender, new TouchEventArgs (e.Position, e.touchId));
				// Records the touch after the Pressed handlers run; a later release by this same
				// id is what becomes a click.
				setTouchId (e.touchId);
			}

			/// <summary>
			/// Called from update just before onReleased, when the pressing touch is released
			/// inside the rect.
			/// </summary>
			public void onClick (object sender, TouchEventArgs e)
			{
				if (Clicked != null) {
					Clicked.Invoke (sender, new TouchEventArgs (e.Position, e.touchId));
				}
			}

			public void onMoved (object sender, TouchEventArgs e)
			{
				Moved.Invoke (sender, new TouchEventArgs (e.Position, e.touchId));
			}

			/// <summary>
			/// Draws at position in UI coordinates and lets the batch transform scale it, while
			/// hit-testing uses the screen rectangle; color already carries alpha.
			/// </summary>
			public virtual void drawControl (SpriteBatch spritebatch)
			{
				if (enabled) {
					spritebatch.Draw (texture, this.position, rect_full, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
				}
			}
		}

		/// <summary>
		/// Two-texture joystick: the base draws the back texture, and a stick texture is drawn on
		/// top at stickPosition, which follows the owning finger within a circle around its rest
		/// point.
		/// </summary>
		public class UIanalogStick : control
		{
			private readonly Vector2 baseCenter;
			private readonly Color color;
			public Texture2D stickTexture;
			/// <summary>
			/// Touch id that owns the stick, or -1 when free.
			/// </summary>
			private int finger = -1;
			private readonly float maxRadius;
			/// <summary>
			/// Fixed scale for the stick geometry, kept apart from the base scale that update keeps
			/// changing.
			/// </summary>
			private readonly float scale;
			private readonly Vector2 stickCenter;
			private readonly Rectangle stickRect;
			private Vector2 stickPosition;
			private readonly Texture2D backTexture;
			/// <summary>
			/// Top-left of the stick when it is centred on the back texture; offsets are measured
			/// from here.
			/// </summary>
			private Vector2 restPosition;
			private bool enableX = true;
			private bool enableY = true;
			private bool stickMoving;

			/// <summary>
			/// Centres are half the texture sizes in whole pixels, times scale. maxRadius averages
			/// half width and half height with integer division, so a 200 by 100 back gives (100 +
			/// 50) / 2 = 75, times scale. The rest position puts the stick's centre over the back's
			/// centre.
			/// </summary>
			public UIanalogStick (Vector2 newPosition, Texture2D backTex, Texture2D stickTex, Color newColor, float newAlpha, float newScale) : base (newPosition, backTex, newColor, newAlpha, newScale)
			{                
				backTexture = backTex;
				stickTexture = stickTex;
				this.scale = newScale;
				color = new Color (newColor.R, newColor.G, newColor.B) * newAlpha;
				baseCenter = new Vector2 (backTexture.Width / 2, backTexture.Height / 2) * scale;
				stickCenter = new Vector2 (stickTexture.Width / 2, stickTexture.Height / 2) * scale;
				stickRect = new Rectangle (0, 0, stickTexture.Width, stickTexture.Height);
				maxRadius = ((backTexture.Width / 2 + backTexture.Height / 2) / 2) * scale;
				this.stickPosition = new Vector2 (newPosition.X + baseCenter.X - stickCenter.X, newPosition.Y + baseCenter.Y - stickCenter.Y);
				this.restPosition = this.stickPosition;
				this.Moved += new MovedEventHandler (this.stickMoved);
				this.Pressed += new PressedEventHandler (this.stickPressed);
				this.Released += new ReleasedEventHandler (this.stickReleased);
				this.Clicked += new ClickedEventHandler (this.stickClicked);
				
				this.setTexture (backTex);
			}

			public void enableXAxis (bool en)
			{
				enableX = en;
			}

			public void enableYAxis (bool en)
			{
				enableY = en;
			}

			public bool getStickMoving ()
			{
				return stickMoving;
			}

			private void setStickMoving (bool isItMoving)
			{
				stickMoving = isItMoving;
			}

			/// <summary>
			/// Offset from rest divided by half of maxRadius, so full deflection has length 2
			/// before scaling; with maxRadius 75, an offset of (37.5, 0) at scale 1 gives (1, 0).
			/// </summary>
			public Vector2 getStickPosition (float scale)
			{
				Vector2 returnPosition = stickPosition - restPosition;
				returnPosition /= maxRadius / 2;
				returnPosition *= scale;
				return returnPosition;
			}

			/// <summary>
			/// Accepts a press only when no finger owns the stick or the owner presses again, so a
			/// second finger cannot take it over.
			/// </summary>
			public void stickPressed (object sender, TouchEventArgs e)
			{
				if (finger == -1 || finger == e.touchId) {
					finger = e.touchId;
					positionStick (e);
				}
			}

			public override void drawControl (SpriteBatch spritebatch)
			{
				base.drawControl (spritebatch);
				spritebatch.Draw (stickTexture, stickPosition, stickRect, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
			}

			/// <summary>
			/// Any Released event recentres and frees the stick, whichever touch raised it,
			/// including the id-0 release that resetAllUI sends while the control holds no touch.
			/// </summary>
			public void stickReleased (object sender, TouchEventArgs e)
			{                
				stickPosition = restPosition;
				setStickMoving (false);
				finger = -1;
			}

			public void stickClicked (object sender, TouchEventArgs e)
			{
			}

			/// <summary>
			/// Follows only the owning finger, and only while the stick is marked moving.
			/// </summary>
			public void stickMoved (object sender, TouchEventArgs e)
			{
				if (getStickMoving() && e.touchId == finger) {
					positionStick (e);
				}
			}
            
			/// <summary>
			/// Puts the stick's centre under the touch, then clamps its distance from rest to
			/// maxRadius by dividing the offset by distance / maxRadius; an offset of (150, 0) with
			/// maxRadius 75 is halved to (75, 0). Disabled axes are pinned after clamping, so a
			/// locked axis does not shorten the other.
			/// </summary>
			private void positionStick (TouchEventArgs e)
			{    
				setStickMoving (true);
				stickPosition = e.Position - stickCenter;
				double distanceToCenter = Math.Sqrt (Math.Pow (stickPosition.X - restPosition.X, 2) + Math.Pow (stickPosition.Y - restPosition.Y, 2));               
				if (distanceToCenter > maxRadius) {                    
					float normalize = (float)distanceToCenter / maxRadius; 
					stickPosition.X = (stickPosition.X - restPosition.X) / normalize + restPosition.X;               
					stickPosition.Y = (stickPosition.Y - restPosition.Y) / normalize + restPosition.Y;                              
				}
				if (!this.enableX) {                    
					stickPosition.X = restPosition.X;                    
				}                
				if (!this.enableY) {                    
					stickPosition.Y = restPosition.Y;                    
				}
			}
		}

		/// <summary>
		/// Push button: on press it swaps to a pushed texture, shrinks and nudges toward its
		/// centre; on release it restores both, and a click plays an optional sound.
		/// </summary>
		public class UIbutton : control
		{            
			/// <summary>
			/// Fraction the button shrinks by when pressed; 0 until setPushEffect is called, so by
			/// default a press only swaps textures.
			/// </summary>
			private float pushEffect;
			public Texture2D upTexture;
			/// <summary>
			/// Position restored on release; it is taken from the spring target, not from the
			/// current spot.
			/// </summary>
			private Vector2 originalPosition;
			private Texture2D pushedTexture;
			private SoundEffect sfx;//sound attached to click  
			#region Constructors

			/// <summary>
			/// All four constructors subscribe the same handlers and show the up texture; they
			/// differ only in start position and in the type of scale.
			/// </summary>
			public UIbutton (Vector2 newPosition, Texture2D newTexture, Texture2D newTexturePushed, Color newColor, float newAlpha, Vector2 newScale) : base (newPosition, newTexture, newColor, newAlpha, newScale)
			{
				upTexture = newTexture;
				pushedTexture = newTexturePushed;
				this.Moved += new MovedEventHandler (this.buttonMoved);
				this.Pressed += new PressedEventHandler (this.buttonPressed);
				this.Released += new ReleasedEventHandler (this.buttonReleased);
				this.Clicked += new ClickedEventHandler (this.buttonClicked);
				originalPosition = getEndPosition ();
				setTexture (upTexture);	
			}

			public UIbutton (Vector2 newPosition, Vector2 newStartPosition, Texture2D newTexture, Texture2D newTexturePushed, Color newColor, float newAlpha, Vector2 newScale) : base (newPosition, newStartPosition, newTexture, newColor, newAlpha, newScale)
			{
				upTexture = newTexture;
				pushedTexture = newTexturePushed;
				this.Moved += new MovedEventHandler (this.buttonMoved);
				this.Pressed += new PressedEventHandler (this.buttonPressed);
				this.Released += new ReleasedEventHandler (this.buttonReleased);
				this.Clicked += new ClickedEventHandler (this.buttonClicked);
				originalPosition = getEndPosition ();
				setTexture (upTexture);	
			}

			public UIbutton (Vector2 newPosition, Texture2D newTexture, Texture2D newTexturePushed, Color newColor, float newAlpha, float newScale) : base (newPosition, newTexture, newColor, newAlpha, newScale)
			{
				upTexture = newTexture;
				pushedTexture = newTexturePushed;
				this.Moved += new MovedEventHandler (this.buttonMoved);
				this.Pressed += new PressedEventHandler (this.buttonPressed);
				this.Released += new ReleasedEventHandler (this.buttonReleased);
				this.Clicked += new ClickedEventHandler (this.buttonClicked);
				originalPosition = getEndPosition ();
				setTexture (upTexture);	
			}

			public UIbutton (Vector2 newPosition, Vector2 newStartPosition, Texture2D newTexture, Texture2D newTexturePushed, Color newColor, float newAlpha, float newScale) : base (newPosition, newStartPosition, newTexture, newColor, newAlpha, newScale)
			{
				upTexture = newTexture;
				pushedTexture = newTexturePushed;
				this.Moved += new MovedEventHandler (this.buttonMoved);
				this.Pressed += new PressedEventHandler (this.buttonPressed);
				this.Released += new ReleasedEventHandler (this.buttonReleased);
				this.Clicked += new ClickedEventHandler (this.buttonClicked);
				originalPosition = getEndPosition ();
				setTexture (upTexture);	
			}

			#endregion

			public void setPushEffect (float newPushEffect)
			{
				pushEffect = newPushEffect;
			}

			/// <summary>
			/// Shows the up texture at once, even while the button is held.
			/// </summary>
			public void setTextures (Texture2D newPushedTexture, Texture2D newUpTexture)
			{
				this.pushedTexture = newPushedTexture;
				this.upTexture = newUpTexture;
				this.setTexture (this.upTexture);
			}

			public void setSoundEffect (ref SoundEffect fx)
			{
				this.sfx = fx;
			}

			public void buttonMoved (object sender, TouchEventArgs e)
			{

			}

			/// <summary>
			/// Shrinks to 1 - pushEffect and shifts by half the lost size so the button stays
			/// centred: pushEffect 0.1 on a 100-pixel texture gives scale 0.9 and a 5-pixel shift.
			/// The next update recomputes the scale, and the spring pulls the shift back.
			/// </summary>
			public void buttonPressed (object sender, TouchEventArgs e)
			{
				setTexture (pushedTexture);
				setScale (new Vector2 (1 - (1 * pushEffect)));
				this.originalPosition = this.getEndPosition ();
				setPosition (getPosition () + new Vector2 (this.upTexture.Width * (pushEffect / 2), this.upTexture.Height * (pushEffect / 2)));
			}

			/// <summary>
			/// Reacts only when the button raised the event itself, which also holds for the
			/// synthetic release from resetAllUI.
			/// </summary>
			public void buttonReleased (object sender, TouchEventArgs e)
			{
				if (sender == this) {
					this.setTexture (this.upTexture);
					this.setAlpha (1.0f);
					this.setScale (new Vector2 (1));
					setPosition (this.originalPosition);
				}
			}

			/// <summary>
			/// Plays only when the global switch is on and a sound has been set.
			/// </summary>
			public void buttonClicked (object sender, TouchEventArgs e)
			{
				if (sounds) {//global UI sound
					if (sfx != null) {
						sfx.Play ();
					}
				}

			}
		}

		/// <summary>
		/// Horizontally scrolling row of cards. A finger drag sets a scroll speed, and update moves
		/// and scales the cards, selects the one nearest the centre and, when the finger is up,
		/// eases the selection to the centre.
		/// </summary>
		public class UICarousel : control
		{

			public delegate void CardChangedEvent (object sender);

			private readonly List<carouselCard> cards = new List<carouselCard> ();
			/// <summary>
			/// True while the last update saw a scroll speed above clickSensitivity, so a caller
			/// can ignore the click that ends a drag.
			/// </summary>
			public bool cancelClick;
			/// <summary>
			/// While set, the selection stays on the chosen card until that card becomes the
			/// largest, so the carousel glides to it without selecting the cards it passes.
			/// </summary>
			private bool autoSelect;
			private carouselCard.drawMethod currentDrawMethod = carouselCard.drawMethod.method4;
			/// <summary>
			/// Horizontal gap between card positions, also used to shrink cards with distance from
			/// the centre.
			/// </summary>
			private readonly float distanceBetweenCards = 50;
			private bool fingerDown;
			private int fingerId;
			private Vector2 fingerPrevPosition;
			/// <summary>
			/// Scroll speeds above this, in pixels per update, mark the gesture as a drag rather
			/// than a tap.
			/// </summary>
			private float clickSensitivity = 0.001f;
			private float scrollSpeed;
			private carouselCard selectedCard;
			private SoundEffect sfx;//sound attached to selecting a card
			public Texture2D upTexture;

			public UICarousel (Vector2 newPosition, Texture2D newTexture, Color newColor, float newAlpha, float newScale, float newDistanceBetweenCards) :
				base (newPosition, newTexture, newColor, newAlpha, newScale)
			{
				this.currentDrawMethod = carouselCard.drawMethod.method4;
				this.fingerDown = false;
				this.fingerId = -1;
				this.distanceBetweenCards = newDistanceBetweenCards;

				this.Moved += new MovedEventHandler (this.carouselMoved);
				this.Pressed += new PressedEventHandler (this.carouselPressed);
				this.Released += new ReleasedEventHandler (this.carouselReleased);
				this.Clicked += new ClickedEventHandler (this.carouselClicked);
				this.upTexture = newTexture;
				this.setTexture (this.upTexture);              
			}

			public event CardChangedEvent onCardChanged;

			/// <summary>
			/// Returns null for an index outside 0 to Count - 1 instead of throwing.
			/// </summary>
			public carouselCard getCard (int i)
			{
				if (i >= 0 && i < cards.Count) {
					return cards [i];
				} else {
					return null;
				}
			}

			/// <summary>
			/// Linear search by reference; -1 when no card is selected.
			/// </summary>
			public int getSelectedCardIndex ()
			{
				int returnValue = -1;
				for (int i = 0; i < cards.Count; i++) {
					if (cards [i] == selectedCard) {
						returnValue = i;
						break;
					}
				}
				return returnValue;
			}

			public carouselCard getSelectedCard ()
			{
				return selectedCard;
			}

			public void setAutoSelect (bool autoselect)
			{
				this.autoSelect = autoselect;
			}

			/// <summary>
			/// Throws for an index outside the list; pass autoselect true to glide to the card.
			/// </summary>
			public void selectCard (int cardIndex, bool autoselect)
			{
				this.autoSelect = autoselect;
				selectedCard = cards [cardIndex];
			}

			/// <summary>
			/// Each id is one more than the last card's, starting at 0 for an empty list. Every
			/// call resets the selection to the first card.
			/// </summary>
			public void addCard (carouselCard newCard)
			{
				int newId = 0;
				if (cards.Count > 0) {
					newId = cards [cards.Count - 1].getId () + 1;
				}
				newCard.setId (newId);
				this.cards.Add (newCard);
				this.selectedCard = cards [0];
			}

			public void setSoundEffect (ref SoundEffect fx)
			{
				this.sfx = fx;
			}

			public void setDrawMethod (carouselCard.drawMethod newDrawMethod)
			{
				currentDrawMethod = newDrawMethod;
			}

			/// <summary>
			/// Speed is the horizontal distance since the previous event from the tracked finger;
			/// moving from X 212 to X 220 gives 8.
			/// </summary>
			public void carouselMoved (object sender, TouchEventArgs e)
			{
				if ((fingerDown) && (e.touchId == this.fingerId)) {		
					scrollSpeed = e.Position.X - fingerPrevPosition.X;
					this.fingerPrevPosition = e.Position;
				}
			}

			/// <summary>
			/// Any press inside the carousel takes over finger tracking and clears cancelClick.
			/// </summary>
			public void carouselPressed (object sender, TouchEventArgs e)
			{                
				fingerDown = true;
				fingerId = e.touchId;
				fingerPrevPosition = e.Position;
				cancelClick = false;
			}

			/// <summary>
			/// Only the tracked finger ends the drag; update zeroes the speed while no finger is
			/// down.
			/// </summary>
			public void carouselReleased (object sender, TouchEventArgs e)
			{                
				if ((fingerDown) && (e.touchId == this.fingerId)) {
					fingerDown = false;
					fingerId = -1;
					fingerPrevPosition = e.Position;
				}
			}

			public void carouselClicked (object sender, TouchEventArgs e)
			{
				if (sounds) {//global UI sound
					if (sfx != null) {
						sfx.Play ();
					}
				}
			}

			/// <summary>
			/// Lays the cards in a row centred on the selected card, distanceBetweenCards apart;
			/// with the selected card at index 2 and a gap of 50, card 0 sits 100 to the left and
			/// card 3 sits 50 to the right. Call it after adding cards, since new cards start at
			/// (0, 0).
			/// </summary>
			public void init ()
			{
				if (selectedCard != null) {
					int selectedCardIndex = -1;
					for (int i = 0; i < cards.Count; i++) {
						if (cards [i] == selectedCard) {
							selectedCardIndex = i;
						}
					}
					for (int i = selectedCardIndex; i < cards.Count; i++) {
						cards [i].setPosition (getPosition () + new Vector2 ((i - selectedCardIndex) * distanceBetweenCards, 0));
					}
					// i is at most the selected index, so these cards, down to card 0, go left of
					// centre.
					for (int i = selectedCardIndex; i >= 0; i--) {
						cards [i].setPosition (getPosition () + new Vector2 ((i - selectedCardIndex) * distanceBetweenCards, 0));
					}
				}
			}

			/// <summary>
			/// Call once per frame, apart from the touch update. It applies friction and edge
			/// damping, moves and rescales the cards, updates the selection and eases the selected
			/// card to the centre when idle.
			/// </summary>
			public void update ()
			{
				if (cards.Count > 0) {
					// Friction of about 9 percent per update, so 11 becomes 10.
					scrollSpeed /= 1.1f;                    
					// When an end card is already past the centre and the drag pushes it further
					// out, the speed is cut to a fifth, which gives a rubber-band feel at both
					// ends.
					if (((selectedCard == cards [0]) && (cards [0].getPosition ().X > getPosition ().X) && (scrollSpeed > 0)) ||
					    ((selectedCard == cards [cards.Count - 1]) && (cards [cards.Count - 1].getPosition ().X < getPosition ().X) && (scrollSpeed < 0))) {
						scrollSpeed /= 5;
					}
					// Starts from card 0's scale as set by the previous update; the loop below
					// raises it card by card.
					float maxScale = cards [0].getScale ();
					// Moving right is allowed only while the first card stays left of the centre
					// plus half the carousel texture's width, and moving left only while the last
					// card stays right of the centre minus that half width; otherwise the speed
					// drops to 0. With centre X 240 and a 200-pixel texture, a rightward move
					// stops once card 0 would pass 340.
					if ((((scrollSpeed > 0) && (cards [0].getPosition ().X + scrollSpeed) < (getPosition ().X + ((float)upTexture.Width / 2))) ||
					     (((scrollSpeed < 0) && (cards [cards.Count - 1].getPosition ().X + scrollSpeed) > (getPosition ().X - ((float)upTexture.Width / 2)))))) {
						for (int i = 0; i < cards.Count; i++) {
							cards [i].move (scrollSpeed, 0);
						}
					} else {
						scrollSpeed = 0;
					}
					carouselCard lastSelectedCard = selectedCard;
					for (int i = 0; i < cards.Count; i++) {                        
						// Scale falls linearly with distance from the centre over
						// distanceBetweenCards times the card count. With a gap of 50 and 4 cards,
						// a card 100 pixels away gets 0.5; cards 200 or more away get 0 or less
						// and are not drawn.
						cards [i].setScale (1 - (Math.Abs (cards [i].getPosition ().X - getPosition ().X) / (distanceBetweenCards * cards.Count)));

						// A card with a new largest scale becomes selected unless autoSelect is
						// holding the selection; reaching the held card turns autoSelect off.
						if (maxScale < cards [i].getScale ()) {
							maxScale = cards [i].getScale ();
							if ((autoSelect) && (cards [i] == selectedCard)) {
								autoSelect = false;
							}
							if ((!autoSelect) && (selectedCard != cards [i])) {
								selectedCard = cards [i];
							}
						}
					}
					// A change of selection plays the sound and raises onCardChanged with the
					// carousel as sender.
					if (selectedCard != lastSelectedCard) {
						if (sounds) {//global UI sound
							if (sfx != null) {
								sfx.Play ();
							}
						}
						this.cancelClick = true;
						if (this.onCardChanged != null) {
							this.onCardChanged (this);
						}
					}
				}
				// There is no coasting: without a finger the speed drops to zero and the easing
				// below takes over.
				if (!fingerDown) {
					scrollSpeed = 0;
				}
				// At rest, or while autoSelect is on, every card moves a tenth of the selected
				// card's offset, so the selection eases to the centre. selectedCard must be
				// non-null here whenever the carousel has cards.
				if ((Math.Abs (scrollSpeed) <= 0.001f) || (autoSelect)) {
					for (int i = 0; i < cards.Count; i++) {
						cards [i].move (-(selectedCard.getPosition ().X - getPosition ().X) / 10, 0);
					}
				}
				// Sets cancelClick from the speed alone, replacing the value set on a card change
				// above.
				if (Math.Abs (scrollSpeed) > clickSensitivity) {
					this.cancelClick = true;
				} else {
					this.cancelClick = false;
				}
			}

			/// <summary>
			/// With no cards, update skips the card work and drawControl draws only the carousel
			/// texture.
			/// </summary>
			public void clearCards ()
			{
				this.cards.Clear ();
				this.selectedCard = null;
			}

			/// <summary>
			/// Draws the cards left of the selection first, then the rest from the right end back
			/// to the selection, so the selected card is drawn last and sits on top; the carousel
			/// texture is drawn over all of them. Each card is shifted by half the carousel width
			/// minus half its own width.
			/// </summary>
			public override void drawControl (SpriteBatch spritebatch)
			{
				if (selectedCard != null) {
					int selectedCardIndex = -1;
					for (int i = 0; i < cards.Count; i++) {
						if (cards [i] == selectedCard) {
							selectedCardIndex = i;
							break;
						}
					}
					for (int i = 0; i < selectedCardIndex; i++) {
						cards [i].draw (spritebatch, (getTexture ().Width / 2f) - (cards [i].getTexture ().Width / 2f), currentDrawMethod);
					}                    
					for (int i = cards.Count - 1; i >= selectedCardIndex; i--) {
						cards [i].draw (spritebatch, (getTexture ().Width / 2f) - (cards [i].getTexture ().Width / 2f), currentDrawMethod);
					}
				}
				base.drawControl (spritebatch);
			}
		}

		/// <summary>
		/// A card shown by the carousel: a texture, a position in carousel coordinates and a scale
		/// the carousel sets; draw uses them in one of several styles.
		/// </summary>
		public class carouselCard
		{
			public enum drawMethod
			{
				method1,
				method2,
				method3,
				method4,
				method5,
				method6
			}

			/// <summary>
			/// Centre of the texture, used as the rotation and scale origin by the centred styles.
			/// </summary>
			private readonly Vector2 cardOrigin;
			private readonly Rectangle cardRect;
			/// <summary>
			/// Set by UICarousel.addCard.
			/// </summary>
			private int id;
			private Vector2 position;
			private float scale;
			private Texture2D texCard;

			public carouselCard (Texture2D newTex)
			{
				texCard = newTex;
				scale = 1;
				cardRect = new Rectangle (0, 0, newTex.Width, newTex.Height);
				cardOrigin = new Vector2 (texCard.Width / 2f, texCard.Height / 2f);
			}

			public void setTexture (Texture2D newTexture)
			{
				this.texCard = newTexture;
			}

			public int getId ()
			{
				return id;
			}

			public void setId (int newId)
			{
				id = newId;
			}

			public Vector2 getPosition ()
			{
				return this.position;
			}

			public void setPosition (Vector2 newPos)
			{
				this.position = newPos;
			}

			public void setScale (float newScale)
			{
				scale = newScale;
			}

			public float getScale ()
			{
				return scale;
			}

			/// <summary>
			/// The carousel moves every card by the same step, which keeps their spacing.
			/// </summary>
			public void move (float x, float y)
			{
				this.position.X += x;
				this.position.Y += y;
			}

			public Texture2D getTexture ()
			{
				return this.texCard;
			}

			/// <summary>
			/// Uses the fourth style.
			/// </summary>
			public void draw (SpriteBatch spritebatch, float horizontalOffset)
			{
				this.draw (spritebatch, horizontalOffset, drawMethod.method4);
			}

			/// <summary>
			/// Cards with scale 0 or less are skipped. The first two styles rotate about the
			/// top-left corner by an angle tied to scale. The others draw around cardOrigin and add
			/// it to the position, so an unscaled card covers the same area as a top-left draw. The
			/// third halves the offset and the X position. The fifth scales width by scale cubed
			/// and height by scale to the sixth, each clamped to 0.1..1, so scale 0.5 gives 0.125
			/// and 0.1. The sixth lifts the card by (1 - scale) * 50, which is 25 pixels at 0.5.
			/// </summary>
			public void draw (SpriteBatch spritebatch, float horizontalOffset, drawMethod currentDrawMethod)
			{
				if (scale > 0) {
					switch (currentDrawMethod) {
						case drawMethod.method1:
							spritebatch.Draw (texCard, position, cardRect, Color.White, 2 * MathHelper.Pi * scale, Vector2.Zero, scale, SpriteEffects.None, 1f);
							break;
						case drawMethod.method2:
							spritebatch.Draw (texCard, position, cardRect, Color.White, 2 * MathHelper.Pi / scale, Vector2.Zero, scale, SpriteEffects.None, 1f);
							break;
						case drawMethod.method3:
							spritebatch.Draw (texCard, new Vector2 (0.5f * horizontalOffset, 0) + new Vector2 (position.X * 0.5f, position.Y) + (cardOrigin), cardRect, Color.White, 0f, cardOrigin, scale, SpriteEffects.None, 1f);
							break;
						case drawMethod.method4:
							spritebatch.Draw (texCard, new Vector2 (horizontalOffset, 0) + position + (cardOrigin), cardRect, Color.White, 0f, cardOrigin, scale, SpriteEffects.None, 1f);
							break;
						case drawMethod.method5:
							spritebatch.Draw (texCard, new Vector2 (horizontalOffset, 0) + position + (cardOrigin), cardRect, Color.White, 0f, cardOrigin, new Vector2 (MathHelper.Clamp ((float)Math.Pow (scale, 3d), 0.1f, 1f), MathHelper.Clamp ((float)Math.Pow (scale, 6d), 0.1f, 1f)), SpriteEffects.None, 1f);
							break;
						case drawMethod.method6:
							spritebatch.Draw (texCard, new Vector2 (horizontalOffset, 0) + position + (cardOrigin) - new Vector2 (0, (1 - scale) * 50), cardRect, Color.White, 0f, cardOrigin, scale, SpriteEffects.None, 1f);
							break;
				
					}
				}
			}
		}

		/// <summary>
		/// Toggle with off and on textures: a click flips the state and swaps the texture, and
		/// press and release give a dimmed, shrunk look.
		/// </summary>
		public class UIcheckBox : control
		{
			/// <summary>
			/// With the default 0.1, a press targets alpha 0.7 and scale 0.9.
			/// </summary>
			private float pushEffect = 0.1f;
			private Vector2 originalPosition;
			private SoundEffect sfx;//sound attached to checking

			/// <summary>
			/// Starts unchecked and shows texOff, which the base constructor sets as its texture.
			/// </summary>
			public UIcheckBox (Vector2 newPosition, Texture2D texOff, Texture2D texOn, Color newColor, float newAlpha, float newScale) : base (newPosition, texOff, newColor, newAlpha, newScale)
			{				
				this.uncheckTexture = texOff;
				this.checkTexture = texOn;
				this.Moved += new MovedEventHandler (this.checkBoxMoved);
				this.Pressed += new PressedEventHandler (this.checkBoxPressed);
				this.Released += new ReleasedEventHandler (this.checkBoxReleased);
				this.Clicked += new ClickedEventHandler (this.checkBoxClicked);
				originalPosition = getPosition ();
			}

			private bool check { get; set; }

			private Texture2D checkTexture { get; set; }

			private Texture2D uncheckTexture { get; set; }

			public void setSoundEffect (ref SoundEffect fx)
			{
				this.sfx = fx;
			}

			public void setPushEffect (float newPushEffect)
			{
				this.pushEffect = newPushEffect;
			}

			public bool isChecked ()
			{
				return check;
			}

			public void checkBoxReleased (object sender, TouchEventArgs e)
			{
				if (sender == this) {
					this.setAlpha (1.0f);
					this.setScale (1);
					setPosition (this.originalPosition);
				}
			}

			/// <summary>
			/// Dims to 1 - 3 * pushEffect, shrinks to 1 - pushEffect and shifts by half the lost
			/// size, saving the position before the shift for the release. The shrink lasts only
			/// until the next update recomputes the scale.
			/// </summary>
			public void checkBoxPressed (object sender, TouchEventArgs e)
			{
				this.setAlpha (1 - (pushEffect * 3));
				this.setScale (1 - pushEffect);
				originalPosition = getPosition ();
				setPosition (getPosition () + new Vector2 (this.getTexture ().Width * (pushEffect / 2), this.getTexture ().Height * (pushEffect / 2)));
			}

			public void checkBoxMoved (object sender, TouchEventArgs e)
			{

			}

			/// <summary>
			/// Sets the state and swaps the texture to match, without sound or events.
			/// </summary>
			public void setCheck (bool condition)
			{
				check = condition;
				textureCheckBox ();

			}

			/// <summary>
			/// Raised only when the same touch presses and releases inside the box.
			/// </summary>
			public void checkBoxClicked (object sender, TouchEventArgs e)
			{
				check = !check;
				textureCheckBox ();
                
				if (sounds) {//global UI sound
					if (sfx != null) {
						sfx.Play ();
					}
				}
			}

			private void textureCheckBox ()
			{
				if (check) {
					setTexture (checkTexture);
				} else {
					setTexture (uncheckTexture);
				}
			}
		}

		/// <summary>
		/// Sliding banner: queued texts slide in from the top or bottom edge one at a time, stay
		/// for pauseSteps updates and slide back out. Its own update must run each frame, and it
		/// draws only while a message is showing.
		/// </summary>
		public class UIinfo : control
		{
			private readonly Texture2D backTexture;
			/// <summary>
			/// True when no message is showing; update then takes the next queued one.
			/// </summary>
			public bool done = true;
			/// <summary>
			/// Divisor for the slide: each update covers 1/iSteps of the remaining distance.
			/// </summary>
			private readonly int iSteps;
			private readonly SpriteFont infoFont;
			/// <summary>
			/// Parallel queues: start always appends to both, so the text and icon at the same
			/// index belong together.
			/// </summary>
			private readonly List<Texture2D> boxIconBuffer = new List<Texture2D> ();
			private readonly List<string> boxTextBuffer = new List<string> ();
			private string boxText = string.Empty;
			/// <summary>
			/// Chooses the edge; the bottom edge is taken as y = 800.
			/// </summary>
			readonly bool topScreen = true;
			private Texture2D boxIcon;
			/// <summary>
			/// Height of the back texture; the banner is hidden once it lies a full height beyond
			/// its edge.
			/// </summary>
			readonly float boxHeight;
			private int displayPause;
			private readonly int pauseSteps;
			private Vector2 position;
			/// <summary>
			/// Used to centre text horizontally.
			/// </summary>
			private int screenWidth = 480;
			private SpriteBatch sbatch;
			private bool opening = true;
			/// <summary>
			/// Y of the banner's top edge in the batch's coordinates.
			/// </summary>
			private float scrollY = 800;
			private SoundEffect sfx;//sound attached to infobox

			/// <summary>
			/// Starts hidden beyond its edge with done true, so nothing shows until start queues a
			/// message. The SpriteBatch is kept for drawing the text.
			/// </summary>
			public UIinfo (Texture2D newTexture, Color newColor, float newAlpha, float newScale, string infoText, int infoSteps, int pauseSteps, int sWidth, SpriteFont font, bool topScr, ref SpriteBatch sb) : base (Vector2.Zero, newTexture, newColor, newAlpha, newScale)
			{
				backTexture = newTexture;
				iSteps = infoSteps;
				displayPause = pauseSteps;
				this.pauseSteps = pauseSteps;
				boxText = infoText;
				infoFont = font;
				sbatch = sb;
				screenWidth = sWidth;
				boxHeight = this.backTexture.Height;
				topScreen = topScr;
				this.scrollY = this.topScreen ? -this.boxHeight : 800;
				Moved += new MovedEventHandler (this.infoMoved);
				Pressed += new PressedEventHandler (this.infoPressed);
				Released += new ReleasedEventHandler (this.infoReleased);
				Clicked += new ClickedEventHandler (this.infoClicked);
				position = getPosition ();
				// sfx is still null at construction time, so this call never plays anything; update
				// plays it as each message starts.
				playSound ();
				setTexture (backTexture);
			}

			/// <summary>
			/// Queues a message with no icon; an empty string is ignored.
			/// </summary>
			public void start (string newText)
			{
				if (newText != string.Empty) {
					boxTextBuffer.Add (newText);
					boxIconBuffer.Add (null);
				}
			}

			public void start (string newText, Texture2D newIcon)
			{
				if (newText != string.Empty) {
					boxTextBuffer.Add (newText);
					boxIconBuffer.Add (newIcon);
				}
			}

			public void setSoundEffect (ref SoundEffect fx)
			{
				sfx = fx;
			}

			private void playSound ()
			{
				if (sounds) {//global UI sound
					if (sfx != null) {
						sfx.Play ();
					}
				}                
			}

			/// <summary>
			/// size divided by 4 is the font scale. X centres the scaled width on screenWidth / 2,
			/// while the Y offset uses the unscaled height. Nothing is drawn for a null font or
			/// text.
			/// </summary>
			private void drawStringCentered (string text, float size, float posY, Color clr, SpriteFont selectedFont, ref SpriteBatch sba)
			{
				if (selectedFont != null && text != null) {
					sba.DrawString (selectedFont, text, new Vector2 (screenWidth / 2 - ((selectedFont.MeasureString (text).X * size / 4) / 2), posY - selectedFont.MeasureString (text).Y / 2), clr, 0, Vector2.Zero, size / 4, SpriteEffects.None, 0f);
				}
			}

			public void infoMoved (object sender, TouchEventArgs e)
			{
			}

			public void infoPressed (object sender, TouchEventArgs e)
			{
			}

			public void infoReleased (object sender, TouchEventArgs e)
			{
			}

			public void infoClicked (object sender, TouchEventArgs e)
			{
			}

			/// <summary>
			/// When idle, takes the next queued message; then runs a three-phase slide: open,
			/// pause, close.
			/// </summary>
			public void update ()
			{
				if (done && (boxTextBuffer.Count > 0)) {
					done = false;
					opening = true;
					displayPause = pauseSteps;
					playSound ();
					scrollY = topScreen ? -boxHeight : 800;
					boxText = boxTextBuffer [0];
					boxIcon = boxIconBuffer [0];
					boxTextBuffer.RemoveAt (0);
					boxIconBuffer.RemoveAt (0);
				}

				if (!done) {
					if (opening) {                        
						if (topScreen) {
							// At the top, opening eases scrollY to 0: with boxHeight 100 and
							// iSteps 10 it goes -100, -90, -81 until it is within 0.01 of 0.
							scrollY -= scrollY / iSteps;
							if (Math.Abs (scrollY) < 0.01f) {
								opening = false;
							}
						} else {
							// At the bottom it eases toward 800 - boxHeight, so the banner comes
							// to rest on the bottom edge.
							scrollY -= (scrollY - (800 - boxHeight)) / iSteps;
							if (Math.Abs (scrollY - (800 - boxHeight)) < 0.01f) {
								opening = false;
							}
						}
					} else {
						// displayPause is reset to pauseSteps as each message starts, so every
						// message waits before closing.
						if (displayPause > 0) {
							displayPause--;
						} else {
							if (topScreen) {
								// At the top, closing speeds up: from 0, with boxHeight 100 and
								// iSteps 10, it goes -10, -21, -33.1 until the banner is a full
								// height above the screen.
								scrollY += (scrollY - boxHeight) / iSteps;
								if (scrollY <= -boxHeight + 0.01f) {
									done = true;            
								}
							} else {
								// At the bottom, closing eases toward 800 and ends past 799.9:
								// from 700 with iSteps 10 it goes 710, 719.
								scrollY += (800 - scrollY) / (iSteps);
								if (scrollY > 799.9f) {
									done = true;            
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Draws the back texture at (0, scrollY) faded by alpha, the text centred in the
			/// banner and the icon at x 10, centred vertically. Text goes through the SpriteBatch
			/// stored at construction, so that batch must be between Begin and End here.
			/// </summary>
			public override void drawControl (SpriteBatch spritebatch)
			{
				if (!done) {           
					spritebatch.Draw (backTexture, new Vector2 (0, scrollY), Color.White * this.getAlpha ());

					// Font scale 1.125, or 0.75 for texts longer than 27 characters.
					float factor = 4.5f;
					if (boxText.Length > 27) {
						factor = 3.0f;                        
					}
					drawStringCentered (boxText, factor, scrollY + (boxHeight / 2), Color.White, infoFont, ref sbatch);
					if (boxIcon != null) {
						spritebatch.Draw (boxIcon, new Vector2 (10, scrollY + (boxHeight / 2) - (boxIcon.Height / 2f)), Color.White);
					}
				}
			}
		}

		/// <summary>
		/// Progress bar: a container texture is drawn over a bar texture cropped to the current
		/// value. With smoothing on, a displayed value steps toward the real one on each draw.
		/// </summary>
		public class UIprogressBar : control
		{

			private float maxValue;
			private float minValue;
			/// <summary>
			/// Current value; drawControl clamps it to 0..maxValue.
			/// </summary>
			private float progressPosition;
			/// <summary>
			/// Displayed value when smooth is on; it starts at 0 and moves toward progressPosition
			/// on each draw.
			/// </summary>
			private float progressPositionSmooth;
			private bool smooth, smoothAccel;
			private bool horizontal = true;
			private float smoothAccelSteps = 10;
			private float smoothSpeed = 1;

			/// <summary>
			/// The base control's texture is the container; barT is the fill.
			/// </summary>
			public UIprogressBar (Vector2 newPosition, Texture2D containerT, Texture2D barT, Color newColor, float newAlpha, float newScale, float minVal, float maxVal, float pos) : base (newPosition, containerT, newColor, newAlpha, newScale)
			{
				minValue = minVal;
				maxValue = maxVal;
				progressPosition = pos;
				this.containerTex = containerT;
				this.barTex = barT;
				this.Moved += new MovedEventHandler (this.progressBarMoved);
				this.Pressed += new PressedEventHandler (this.progressBarPressed);
				this.Released += new ReleasedEventHandler (this.progressBarReleased);
				this.Clicked += new ClickedEventHandler (this.progressBarClicked);
			}

			private Texture2D containerTex { get; set; }

			private Texture2D barTex { get; set; }

			public float getProgress ()
			{
				return progressPosition;
			}

			public float getMaxValue ()
			{
				return maxValue;
			}

			/// <summary>
			/// Changes only the range; the stored value is clamped on the next draw.
			/// </summary>
			public void setValues (float min, float max)
			{
				this.minValue = min;
				this.maxValue = max;
			}

			public void setSmooth (bool isSmooth)
			{
				smooth = isSmooth;
			}

			public void setSmoothAccel (bool isSmoothAccel)
			{
				smoothAccel = isSmoothAccel;
			}

			/// <summary>
			/// Ignores zero or negative steps, since the value is used as a divisor.
			/// </summary>
			public void setSmoothAccelSteps (float newSmoothAccelSteps)
			{
				if (newSmoothAccelSteps > 0) {
					smoothAccelSteps = newSmoothAccelSteps;
				}
			}

			public void setSmoothSpeed (float newSmoothSpeed)
			{
				smoothSpeed = newSmoothSpeed;
			}

			public void setHorizontal (bool isHorizontal)
			{
				this.horizontal = isHorizontal;
			}

			/// <summary>
			/// Takes an int and ignores any value outside minValue..maxValue instead of clamping
			/// it.
			/// </summary>
			public void setProgress (int newProgress)
			{
				if (newProgress >= minValue && newProgress <= maxValue) {
					this.progressPosition = newProgress;
				}
			}

			/// <summary>
			/// Clamps to 0..maxValue, not to minValue; with max 100, value 95 plus 10 gives 100.
			/// </summary>
			public void incPosition (float incrValue)
			{
				this.progressPosition += incrValue;
				if (this.progressPosition > maxValue) {
					this.progressPosition = maxValue;
				} else if (this.progressPosition < 0) {
					this.progressPosition = 0;
				}
			}

			/// <summary>
			/// Adds 1 and clamps only at maxValue.
			/// </summary>
			public void incPosition ()
			{
				this.progressPosition++;
				if (this.progressPosition > maxValue) {
					this.progressPosition = maxValue;
				}
			}

			public void progressBarReleased (object sender, TouchEventArgs e)
			{
			}

			public void progressBarPressed (object sender, TouchEventArgs e)
			{
			}

			public void progressBarClicked (object sender, TouchEventArgs e)
			{
			}

			public void progressBarMoved (object sender, TouchEventArgs e)
			{
			}

			/// <summary>
			/// Smoothing steps once per draw, so its pace depends on the draw rate.
			/// </summary>
			public override void drawControl (SpriteBatch spritebatch)
			{
				if (progressPosition > maxValue) {
					this.progressPosition = maxValue;
				} else if (progressPosition < 0) {
					this.progressPosition = 0;
				}

				float magnitude;
				if (smooth) {
					// Linear mode moves smoothSpeed per draw. Accelerated mode moves
					// 1/smoothAccelSteps of the gap, so 0 heading to 50 in 10 steps goes 5, 9.5,
					// 13.55.
					if (!smoothAccel) {
						if (progressPositionSmooth < progressPosition) {                            
							progressPositionSmooth += smoothSpeed;
						}
						if (progressPositionSmooth > progressPosition) {
							progressPositionSmooth -= smoothSpeed;
						}
					} else {
						if (progressPositionSmooth < progressPosition) {
							progressPositionSmooth += (Math.Abs (progressPosition - progressPositionSmooth) / smoothAccelSteps);
						}
						if (progressPositionSmooth > progressPosition) {
							progressPositionSmooth -= (Math.Abs (progressPosition - progressPositionSmooth) / smoothAccelSteps);
						}
					}
					magnitude = progressPositionSmooth;
				} else {
					magnitude = progressPosition;
				}
				// Crops the full texture rectangle in proportion to the value: a 200-pixel-wide
				// bar at 25 of 100 shows 50 pixels from the left. Vertical bars keep the top part.
				// With maxValue 0 or less, the whole bar is drawn.
				Rectangle newRect = getRect_full ();
				if (maxValue > 0) {
					if (horizontal) {
						newRect.Width = (int)(newRect.Width * magnitude / maxValue);
					} else {
						newRect.Height = (int)(newRect.Height * magnitude / maxValue);
					}
				}

				// The bar is drawn first with the control's color and scale, then the container on
				// top.
				spritebatch.Draw (barTex, this.getPosition (), newRect, getColor (), 0, Vector2.Zero, getScale (), SpriteEffects.None, 0f);          
	          
				base.drawControl (spritebatch);
			}

		}

		/// <summary>
		/// Scrollable list of text lines, with optional numbering and a right-aligned numeric
		/// second column, clipped to the box by switching the viewport. Dragging sets a speed, a
		/// fast release starts coasting, and its own update must run each frame to move the list
		/// and pull it back at the ends.
		/// </summary>
		public class UIscrollBox : control
		{
			private readonly Texture2D scrollBackTexture;
			private readonly SpriteFont scrollBoxFont;
			/// <summary>
			/// Top-left of the box in UI coordinates, used for the clipping viewport; set once at
			/// construction.
			/// </summary>
			private Vector2 boxPosition;
			private bool fingerDown;
			private int fingerId = -1;
			private Vector2 fingerPrevPosition = new Vector2 (0.0f, 0);
			/// <summary>
			/// True after a fast release; the speed then decays while no finger is down.
			/// </summary>
			private bool isKinetic;
			/// <summary>
			/// Largest scroll offset; never below minPosition, so a list shorter than the box has
			/// no scroll range.
			/// </summary>
			private float maxPosition;
			private float minPosition;
			private bool numbered;
			/// <summary>
			/// Top margin before the first line; it also sets the text indent (1.5 times it) and
			/// the second column's right margin.
			/// </summary>
			private int padding = 40;
			private float scrollPosition;
			private float scrollSpeed;
			/// <summary>
			/// Vertical distance between lines.
			/// </summary>
			private int spacing = 35;
			private string[] text;
			private long[] secondColumn;

			/// <summary>
			/// This first maxPosition uses the font's line spacing; setText recomputes it from
			/// padding and spacing instead.
			/// </summary>
			public UIscrollBox (Vector2 newPosition, Texture2D newTex, Color newColor, float newAlpha, float newScale, string[] txt, SpriteFont sbFont) : base (newPosition, newTex, newColor, newAlpha, newScale)
			{
				scrollBackTexture = newTex;
				boxPosition = newPosition;
				this.minPosition = 0;
				this.maxPosition = Math.Max (minPosition, sbFont.LineSpacing * txt.Length - scrollBackTexture.Height);
				scrollPosition = minPosition;
				text = txt;
				scrollBoxFont = sbFont;
				Moved += new MovedEventHandler (this.scrollBoxMoved);
				Pressed += new PressedEventHandler (this.scrollBoxPressed);
				Released += new ReleasedEventHandler (this.scrollBoxReleased);
				Clicked += new ClickedEventHandler (this.scrollBoxClicked);
				setTexture (newTex);  
			}

			public void resetScrolling ()
			{
				scrollSpeed = 0;
				scrollPosition = minPosition;
			}

			public void setSpaces (int newPadding, int newSpacing)
			{
				padding = newPadding;
				spacing = newSpacing;
			}

			public void setNumbered (bool newNumbered)
			{
				numbered = newNumbered;
			}

			/// <summary>
			/// Cuts longer lines to size characters and appends "...", changing the stored array's
			/// elements.
			/// </summary>
			public void limitText (int size)
			{
				for (int i = 0; i < text.Length; i++) {
					if (text [i].Length > size) {
						text [i] = text [i].Substring (0, size) + "...";
					}
				}
			}

			/// <summary>
			/// Drops any second column and recomputes the range: with padding 40, spacing 35, 10
			/// lines and a 300-pixel box, maxPosition is 40 + 350 - 300 = 90.
			/// </summary>
			public void setText (string[] newTxt)
			{
				secondColumn = null;
				text = newTxt;
				minPosition = 0;
				maxPosition = Math.Max (minPosition, padding + (text.Length * spacing) - scrollBackTexture.Height);
			}

			/// <summary>
			/// Like the other overload, with one value per line drawn in a second column.
			/// </summary>
			public void setText (string[] newTxt, long[] newSecondColumn)
			{
				secondColumn = newSecondColumn;
				text = newTxt;
				minPosition = 0;
				maxPosition = Math.Max (minPosition, padding + (text.Length * spacing) - scrollBackTexture.Height);
			}

			public void scrollBoxClicked (object sender, TouchEventArgs e)
			{
	            
			}

			/// <summary>
			/// Speed is the vertical distance since the previous event from the pressing finger.
			/// </summary>
			public void scrollBoxMoved (object sender, TouchEventArgs e)
			{
				if ((fingerDown) && (e.touchId == this.fingerId)) {                    					
					scrollSpeed = e.Position.Y - fingerPrevPosition.Y;
					this.fingerPrevPosition = e.Position;
				}
			}

			/// <summary>
			/// Any press inside the box takes over finger tracking.
			/// </summary>
			public void scrollBoxPressed (object sender, TouchEventArgs e)
			{                
				fingerDown = true;
				fingerId = e.touchId;
				fingerPrevPosition = e.Position;
			}

			/// <summary>
			/// A release faster than 5 pixels per event starts coasting, and a slower one stops at
			/// once; the releasing finger is not checked.
			/// </summary>
			public void scrollBoxReleased (object sender, TouchEventArgs e)
			{                
				isKinetic = Math.Abs (scrollSpeed) > 5;
				if (!isKinetic) {
					scrollSpeed = 0;
				}
				fingerPrevPosition = e.Position;
				fingerUp ();
			}

			public void fingerUp ()
			{
				fingerDown = false;
				fingerId = -1;
			}

			/// <summary>
			/// Dragging down lowers scrollPosition and shows earlier lines. Past either end the
			/// speed becomes a tenth of the overshoot and coasting stops, so later updates pull the
			/// list back: at -20 the speed is -2, and the next update gives -18.
			/// </summary>
			public void update ()
			{
				scrollPosition -= scrollSpeed;
				if (scrollPosition < minPosition) {
					scrollSpeed = (scrollPosition - minPosition) / 10;
					isKinetic = false;
				}
				if (scrollPosition > maxPosition) {
					scrollSpeed = (scrollPosition - maxPosition) / 10;
					isKinetic = false;
				}

				// Coasting loses 1/15 of its speed per update and stops once the speed is below
				// 0.00001.
				if ((!fingerDown) && (isKinetic)) {
					scrollSpeed -= scrollSpeed / 15;

					if (Math.Abs (scrollSpeed) < 0.00001f) {
						scrollSpeed = 0;                         
					}
				}
			}

			/// <summary>
			/// Clears the finger so a re-enabled box does not act on a press whose release it never
			/// saw.
			/// </summary>
			public override void enable (bool newEn)
			{
				fingerDown = false;
				fingerId = -1;
				base.enable (newEn);
			}

			/// <summary>
			/// Font scale is size / 2; if drawing throws, for example on a character the font
			/// cannot show, "..." is drawn instead.
			/// </summary>
			private void drawString (string text, float size, float posX, float posY, Color clr, SpriteFont selectedFont, SpriteBatch sb)
			{
				try {
					sb.DrawString (selectedFont, text, new Vector2 (posX, posY), clr, 0, Vector2.Zero, size / 2, SpriteEffects.None, 0f);
				} catch {
					sb.DrawString (selectedFont, "...", new Vector2 (posX, posY), clr, 0, Vector2.Zero, size / 2, SpriteEffects.None, 0f);
				}

			}

			/// <summary>
			/// Ends the caller's batch, clips to the box by setting the viewport to its scaled area
			/// and draws the lines in a new batch with the control's matrix. It then restores the
			/// viewport and reopens a batch, so the caller's End still has one to close. Text
			/// positions are relative to the box's top-left.
			/// </summary>
			public override void drawControl (SpriteBatch spritebatch)
			{
				if (getEnabled ()) {
					base.drawControl (spritebatch);
					spritebatch.End ();
					Viewport original = spritebatch.GraphicsDevice.Viewport;
					Viewport newViewport = new Viewport ((int)(boxPosition.X * controlMatrix.M11),
						(int)(boxPosition.Y * controlMatrix.M22),
						(int)(scrollBackTexture.Width * controlMatrix.M11),
						(int)(scrollBackTexture.Height * controlMatrix.M22));
					spritebatch.GraphicsDevice.Viewport = newViewport;
					spritebatch.Begin (SpriteSortMode.Deferred, null, null, null, null, null, controlMatrix);
					// An empty list, or an empty first line, skips drawing of the whole list.
					if (text.Length > 0 && text [0] != string.Empty) {
						for (int i = 0; i < text.Length; i++) {
							string lineText = text [i];
							// Lines are cut to 15 characters when numbered and to 29 otherwise.
							if (numbered) {
								if (lineText.Length > 15) {
									lineText = text [i].Substring (0, 15);
								}
							} else {
								if (lineText.Length > 29) {
									lineText = text [i].Substring (0, 29);
								}
							}
							float yPos = padding + (spacing * i) - scrollPosition;
							{
								if (yPos < scrollBackTexture.Height && yPos > -50) {
									if (numbered) {
										drawString (((i + 1).ToString () + "." + lineText), 2f, padding * 1.5f, yPos, Color.White, scrollBoxFont, spritebatch);
									} else {
										drawString (lineText, 2f, padding * 1.5f, yPos, Color.White, scrollBoxFont, spritebatch);
									}

									if (secondColumn != null) {
										// The second column is right-aligned to padding from the
										// box's right edge. secondColumn must be at least as long as
										// text.
										drawString (secondColumn [i].ToString (), 2f, scrollBackTexture.Width - padding - scrollBoxFont.MeasureString (secondColumn [i].ToString ()).X, yPos, Color.White, scrollBoxFont, spritebatch);
									}
								}
							}
						}
					}
					spritebatch.End ();
					spritebatch.GraphicsDevice.Viewport = original;
					spritebatch.Begin (SpriteSortMode.Deferred, null, null, null, null, null, controlMatrix);
				}
			}
		}

		/// <summary>
		/// A control that also stores a string and a font; drawing and touch handling are the base
		/// control's.
		/// </summary>
		public class UItext : control
		{

			public UItext (Vector2 newPosition, Texture2D newTex, Color newColor, byte newAlpha, float newScale, string contentText, SpriteFont sprF) : base (newPosition, newTex, newColor, newAlpha, newScale)
			{
				textString = contentText;
				font = sprF;
			}

			private string textString { get; set; }

			private SpriteFont font { get; set; }
		}

		/// <summary>
		/// Horizontal slider built like the analog stick: the stick moves only along X, within
		/// maxRadius of its rest point, and stays where it is released, giving a value from 0 to 1.
		/// </summary>
		public class UItrackbar : control
		{
			private readonly Vector2 baseCenter;
			private readonly Color color;
			public Texture2D stickTexture;
			private int finger = -1;
			private readonly float maxRadius;
			private readonly float scale;
			private readonly Vector2 stickCenter;
			private readonly Rectangle stickRect;
			private Vector2 stickPosition;
			private bool stickMoving;
			private Vector2 restPosition;
			private readonly Texture2D backTexture;

			public UItrackbar (Vector2 newPosition, Texture2D backTex, Texture2D stickTex, Color newColor, float newAlpha, float newScale) : base (newPosition, backTex, newColor, newAlpha, newScale)
			{
				backTexture = backTex;
				stickTexture = stickTex;
				this.scale = newScale;
				color = new Color (newColor.R, newColor.G, newColor.B) * newAlpha;
				baseCenter = new Vector2 (backTexture.Width / 2, backTexture.Height / 2) * scale;
				stickCenter = new Vector2 (stickTexture.Width / 2, stickTexture.Height / 2) * scale;
				stickRect = new Rectangle (0, 0, stickTexture.Width, stickTexture.Height);
				maxRadius = ((backTexture.Width / 2 + backTexture.Height / 2) / 2) * scale;
				this.stickPosition = new Vector2 (newPosition.X + baseCenter.X - stickCenter.X, newPosition.Y + baseCenter.Y - stickCenter.Y);
				this.restPosition = this.stickPosition;
				this.Moved += new MovedEventHandler (this.stickMoved);
				this.Pressed += new PressedEventHandler (this.stickPressed);
				this.Released += new ReleasedEventHandler (this.stickReleased);
				this.Clicked += new ClickedEventHandler (this.stickClicked);
				this.setTexture (backTex);
                
			}

			public bool getStickMoving ()
			{
				return stickMoving;
			}

			private void setStickMoving (bool isItMoving)
			{
				stickMoving = isItMoving;
			}

			/// <summary>
			/// Offset from rest over half of maxRadius, so the ends of travel give -2 and 2 before
			/// scaling.
			/// </summary>
			private Vector2 getStickPosition (float scale)
			{
				Vector2 returnPosition = stickPosition - restPosition;
				returnPosition /= (maxRadius / 2);
				returnPosition *= scale;
				return returnPosition;
			}

			public void stickPressed (object sender, TouchEventArgs e)
			{
				if (finger == -1 || finger == e.touchId) {
					finger = e.touchId;
					positionStick (e);
				}
			}

			public override void drawControl (SpriteBatch spritebatch)
			{
				base.drawControl (spritebatch);
				spritebatch.Draw (stickTexture, stickPosition, stickRect, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
			}

			/// <summary>
			/// Unlike the analog stick, the stick stays where it was released.
			/// </summary>
			public void stickReleased (object sender, TouchEventArgs e)
			{
				setStickMoving (false);
				finger = -1;
			}

			public void stickClicked (object sender, TouchEventArgs e)
			{
			}

			/// <summary>
			/// Maps the X offset from -2..2 onto 0..1: -2 gives 0, 0 gives 0.5 and 2 gives 1.
			/// </summary>
			public float getNumber ()
			{
				return (((getStickPosition (1).X + 1) / 2) + 0.5f) / 2.0f;
			}

			/// <summary>
			/// Inverse of getNumber: 0 puts the stick maxRadius left of rest, 0.5 at rest and 1
			/// maxRadius to the right.
			/// </summary>
			public void setNumber (float newNumber)
			{
				this.stickPosition.X = newNumber - 0.5f;
				this.stickPosition.X *= maxRadius * 2;
				this.stickPosition.X += restPosition.X;
			}

			public void stickMoved (object sender, TouchEventArgs e)
			{
				if (getStickMoving() && e.touchId == finger) {
					positionStick (e);
				}
			}

			/// <summary>
			/// Puts the stick's centre at the touch's X, clamps the horizontal distance to
			/// maxRadius and pins Y to rest.
			/// </summary>
			private void positionStick (TouchEventArgs e)
			{
				setStickMoving (true);
				stickPosition = e.Position - stickCenter;
				double distanceToCenter = Math.Abs (stickPosition.X - restPosition.X);
				if (distanceToCenter > maxRadius) {                    
					float normalize = (float)distanceToCenter / maxRadius; 
					stickPosition.X = (stickPosition.X - restPosition.X) / normalize + restPosition.X;
				}                
				stickPosition.Y = restPosition.Y;
			}
		}


	}
}
