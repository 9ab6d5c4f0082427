/*
 * An on-screen touch keyboard that lays out rows of KeyButtons, slides in and out from the bottom
 * of the screen and collects typed text. switchToType fills four label lists for the chosen layout
 * and rebuilds every key from them. Tap maps a touch to a key, then switches layout, closes the
 * panel, edits the text or appends the label. position holds the target vertical spot,
 * actualPosition eases toward it in update, and Draw fades keys by how far the slide has gone. The
 * panel is treated as 300 pixels tall: it counts as open exactly when position.Y equals
 * screenHeight minus 300.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Engine
{
	/// <summary>
	/// Demonstrates a virtual keyboard.
	/// </summary>
	class keyboard
	{
		// helpers
		SoundEffect tapSfx;
		SoundEffect spaceSfx;
		SoundEffect enterSfx;
		SoundEffect deleteSfx;
		SoundEffect toggleSfx;
		/// <summary>
		/// Stays false until setSounds is called, so before then no effect is played and none of
		/// the SoundEffect fields is touched.
		/// </summary>
		bool soundsEnabled = false;

		/// <summary>
		/// Needs a ready graphics device and needs sb to be outside Begin/End, since switchToType
		/// builds every key texture here. Sounds are not set yet, so this first switch is silent.
		/// </summary>
		public keyboard (keyboardType newType, Vector2 newPosition, Color newKeyboardColor, float newAlpha, ref GraphicsDeviceManager gdm, SpriteFont font, ref SpriteBatch sb) {
			currentGDM = gdm;
			currentSF = font;
			currentSB = sb;
			position = newPosition;
			keyboardColor = newKeyboardColor;
			alpha = newAlpha;
			switchToType (newType);

			// Attaching these empty handlers gives every event at least one subscriber, so toggle
			// and Tap can raise them directly.
			this.Opened += new EventHandler (keyboardOpened);
			this.Closed += new EventHandler (keyboardClosed);
			this.Tapped += new EventHandler (keyboardTapped);
		}

		/// <summary>
		/// The "AB", "ab", "@#" and "123" keys switch between QWERTY, qwerty, symbols and numeric2.
		/// numeric and email are reached only by passing them to the constructor or to
		/// switchToType.
		/// </summary>
		public enum keyboardType {qwerty, QWERTY, numeric, symbols, numeric2,email};
		keyboardType currentType;
		GraphicsDeviceManager currentGDM;
		SpriteFont currentSF;
		SpriteBatch currentSB;
		List<KeyButton> allKeys = new List<KeyButton>();
		List<String> line1 = new List<String>();
		List<String> line2 = new List<String>();
		List<String> line3 = new List<String>();
		List<String> line4 = new List<String>();
		// look
		Color keyboardColor = Color.White;
		float alpha = 1.0f;
		/// <summary>
		/// These defaults hold until setScreenDimensions is called. Key widths are computed from
		/// screenWidth at the moment a layout is built.
		/// </summary>
		int screenWidth = 480;
		int screenHeight = 800;
		// key sizes
		float keyHeight = 72.0f;
		float keySpace = 2.0f;

		//variables
		Vector2 position = new Vector2 (0,800);
		Vector2 actualPosition = new Vector2(0,800) ;
		//content
		String text = String.Empty;

		public void keyboardClosed (object sender) {
		}
		public void keyboardOpened (object sender) {
		}
		public void keyboardTapped (object sender) {
		}

		public delegate void EventHandler(object sender);
		public event EventHandler Opened;
		public event EventHandler Closed;
		public event EventHandler Tapped;

		public void update(GameTime gt) {
			foreach (KeyButton k in allKeys) {
				k.update(gt);
			}
			if (actualPosition.Y != position.Y) {
				// Moves a tenth of the remaining distance per call, so sliding from 800 toward 500
				// gives 770, then 743, and so on, easing in.
				actualPosition.Y -= (actualPosition.Y-position.Y)/10.0f;
			}
		}

		public void Draw() {
			foreach (KeyButton k in allKeys) {
				if (isOpen ()) {
					// While open, the fade runs from 0 at the bottom edge to 1 at the resting
					// spot: with screenHeight 800, target 500 and current 650, it gives 1-150/300
					// = 0.5.
					k.Draw (actualPosition, 1.0f-(actualPosition.Y-position.Y)/(screenHeight-position.Y));
				} else {
					// Closing fades out over the panel's 300 and reaches 0 at the bottom. With
					// screenHeight 800 and current 650, (800-650)/300 gives 0.5.
					k.Draw (actualPosition, (position.Y-actualPosition.Y)/300);
				}
			}
		}

		public void setScreenDimensions(int newW, int newH) {
			if (isOpen ()) {
				// isOpen is checked against the old screenHeight before it is replaced, so the
				// open or closed state carries over to the new size. Existing keys keep their
				// widths until the next switchToType.
				position.Y = newH-300;
			} else {
				position.Y = newH;
			}
			screenWidth = newW;
			screenHeight = newH;
		}

		public bool isOpen() {
			// Uses an exact float comparison on the target, not on the animated position, so the
			// keyboard counts as open as soon as toggle runs, before it has finished sliding.
			return position.Y == screenHeight-300;
		}

		/// <summary>
		/// Only moves the target; update does the sliding. Passing launchEvent as false changes the
		/// state without raising Opened or Closed.
		/// </summary>
		public void toggle(bool launchEvent) {
			if (isOpen ()) {
				if (launchEvent) {
					Closed (this);
				}
				position.Y = screenHeight;
			} else {
				if (launchEvent) {
					Opened (this);
				}
				position.Y = screenHeight-300;
			}
		}

		public void setSounds(ref SoundEffect newTap, ref SoundEffect newSpace, ref SoundEffect newEnter, ref SoundEffect newToggle, ref SoundEffect newDelete) {
			tapSfx = newTap;
			spaceSfx = newSpace;
			enterSfx = newEnter;
			deleteSfx = newDelete;
			toggleSfx = newToggle;
			soundsEnabled = true;
		}

		public void Tap(Vector2 touchPosition) {
			String tappedContent = String.Empty;
			foreach (KeyButton k in allKeys) {
				// Hit-testing uses the target position, not the drawn actualPosition. Keys are
				// checked row by row from the top, and the first key under the touch with a
				// non-empty label wins and gets the tap sound.
				if (k.isInArea (touchPosition-position)) {
					tappedContent = k.getContent();
					if (tappedContent != String.Empty) {
						k.Tap ();
						if (soundsEnabled) {
							tapSfx.Play();
						}
						break;
					}
				}
			}
			//and now for the big if else
			if (tappedContent == "AB") {
				switchToType(keyboardType.QWERTY);
			} else if (tappedContent == "ab") {
				switchToType(keyboardType.qwerty);
			} else if (tappedContent == "@#") {
				switchToType (keyboardType.symbols);
			} else if (tappedContent == "123") {
				switchToType (keyboardType.numeric2);
			} else if (tappedContent == "ok") {
				// "ok" goes through toggle, so it closes an open panel and raises Closed, and it
				// plays the enter sound on top of the tap sound.
				toggle (true);
				if (soundsEnabled) {
					enterSfx.Play();
				}
			} else if (tappedContent == "space") {
				text = text + " ";
				if (soundsEnabled) {
					spaceSfx.Play();
				}
			} else if (tappedContent == "del") {
				// Deleting from empty text leaves it empty but still plays the delete sound.
				if (text.Length > 0) {
					text = text.Substring(0,text.Length-1);
				}
				if (soundsEnabled) {
					deleteSfx.Play();
				}
			} else {
				text = text + tappedContent;
			}
			// Tapped fires for every key that is hit, including layout switches and "ok", but not
			// for touches that miss all keys.
			if (tappedContent != String.Empty) {
				Tapped (this);
			}
		}

		public String getText() {
			return text;
		}

		public void setText(String newText) {
			text = newText;
		}

		/// <summary>
		/// Plays the toggle sound once sounds are set, then replaces all keys with new ones that
		/// each render their own texture. So it needs the graphics device and needs sb to be
		/// outside Begin/End.
		/// </summary>
		public void switchToType (keyboardType newType) {
			if (soundsEnabled) {
				toggleSfx.Play();
			}
			currentType = newType;

			//create the lines
			switch (newType) {
			case keyboardType.qwerty:
				line1.Clear ();
				line1.Add ("q");
				line1.Add ("w");
				line1.Add ("e");
				line1.Add ("r");
				line1.Add ("t");
				line1.Add ("y");
				line1.Add ("u");
				line1.Add ("i");
				line1.Add ("o");
				line1.Add ("p");
				line2.Clear ();
				line2.Add ("a");
				line2.Add ("s");
				line2.Add ("d");
				line2.Add ("f");
				line2.Add ("g");
				line2.Add ("h");
				line2.Add ("j");
				line2.Add ("k");
				line2.Add ("l");
				line3.Clear ();
				line3.Add ("z");
				line3.Add ("x");
				line3.Add ("c");
				line3.Add ("v");
				line3.Add ("b");
				line3.Add ("n");
				line3.Add ("m");
				line4.Clear ();
				line4.Add ("AB");
				line4.Add ("@#");
				line4.Add ("123");
				line4.Add ("space");
				line4.Add ("del");
				line4.Add ("ok");
				break;
			case keyboardType.QWERTY:
				line1.Clear ();
				line1.Add ("Q");
				line1.Add ("W");
				line1.Add ("E");
				line1.Add ("R");
				line1.Add ("T");
				line1.Add ("Y");
				line1.Add ("U");
				line1.Add ("I");
				line1.Add ("O");
				line1.Add ("P");
				line2.Clear ();
				line2.Add ("A");
				line2.Add ("S");
				line2.Add ("D");
				line2.Add ("F");
				line2.Add ("G");
				line2.Add ("H");
				line2.Add ("J");
				line2.Add ("K");
				line2.Add ("L");
				line3.Clear ();
				line3.Add ("Z");
				line3.Add ("X");
				line3.Add ("C");
				line3.Add ("V");
				line3.Add ("B");
				line3.Add ("N");
				line3.Add ("M");
				line4.Clear ();
				line4.Add ("ab");
				line4.Add ("@#");
				line4.Add ("123");
				line4.Add ("space");
				line4.Add ("del");
				line4.Add ("ok");
				break;
			case keyboardType.email:
				line1.Clear ();
				line1.Add ("q");
				line1.Add ("w");
				line1.Add ("e");
				line1.Add ("r");
				line1.Add ("t");
				line1.Add ("y");
				line1.Add ("u");
				line1.Add ("i");
				line1.Add ("o");
				line1.Add ("p");
				line2.Clear ();
				line2.Add ("a");
				line2.Add ("s");
				line2.Add ("d");
				line2.Add ("f");
				line2.Add ("g");
				line2.Add ("h");
				line2.Add ("j");
				line2.Add ("k");
				line2.Add ("l");
				line3.Clear ();
				line3.Add ("z");
				line3.Add ("x");
				line3.Add ("c");
				line3.Add ("v");
				line3.Add ("b");
				line3.Add ("n");
				line3.Add ("m");
				line3.Add (".");
				line3.Add ("@");
				line4.Clear ();
				line4.Add ("@#");
				line4.Add ("123");
				line4.Add ("space");
				line4.Add ("del");
				line4.Add ("ok");
				break;
			case keyboardType.symbols:
				line1.Clear ();
				line1.Add ("&");
				line1.Add ("*");
				line1.Add ("(");
				line1.Add (")");
				line1.Add ("-");
				line1.Add ("=");
				line1.Add ("_");
				line1.Add ("+");
				line1.Add ("^");
				line2.Clear ();
				line2.Add ("[");
				line2.Add ("]");
				line2.Add ("{");
				line2.Add ("}");
				line2.Add ("\\");
				line2.Add ("|");
				line2.Add ("~");
				line2.Add ("!");
				line2.Add ("@");
				line3.Clear ();
				line3.Add (",");
				line3.Add (".");
				line3.Add ("<");
				line3.Add (">");
				line3.Add ("/");
				line3.Add ("?");
				line3.Add ("#");
				line3.Add ("$");
				line3.Add ("%");
				line4.Clear ();
				line4.Add ("ab");
				line4.Add ("123");
				line4.Add ("space");
				line4.Add ("del");
				line4.Add ("ok");
				break;
			case keyboardType.numeric:
				line1.Clear ();
				line1.Add ("1");
				line1.Add ("2");
				line1.Add ("3");
				line2.Clear ();
				line2.Add ("4");
				line2.Add ("5");
				line2.Add ("6");
				line3.Clear ();
				line3.Add ("7");
				line3.Add ("8");
				line3.Add ("9");
				line4.Clear ();
				line4.Add ("del");
				line4.Add ("0");
				line4.Add ("ok");
				break;
			case keyboardType.numeric2:
				line1.Clear ();
				line1.Add ("1");
				line1.Add ("2");
				line1.Add ("3");
				line2.Clear ();
				line2.Add ("4");
				line2.Add ("5");
				line2.Add ("6");
				line3.Clear ();
				line3.Add ("7");
				line3.Add ("8");
				line3.Add ("9");
				line3.Add ("0");
				line4.Clear ();
				line4.Add ("ab");
				line4.Add ("@#");
				line4.Add ("space");
				line4.Add ("del");
				line4.Add ("ok");
				break;
			}
			//now format the key objects based on the space in all those lines.
			allKeys.Clear ();
			// Each row is split in proportion to label length: totalWidth is the row's total
			// character count, and each character gets screenWidth/totalWidth pixels.
			float totalWidth = 0;
			foreach (String s in line1) {
				totalWidth += s.Length;
			}
			int currentX = 0;
			int currentY = 0;
			foreach (String s in line1) {
				// With screenWidth 480, a row of ten single letters gives 48 pixels per character,
				// so the fourth key starts at x 144 and is 48-2 = 46 wide, keySpace being taken
				// off to leave a gap.
				allKeys.Add (new KeyButton(s,new Vector2(screenWidth/totalWidth*currentX,currentY*keyHeight+(int)keySpace),new Rectangle(0,0,Convert.ToInt32(screenWidth/totalWidth)*s.Length-(int)keySpace,(int)keyHeight-(int)keySpace),currentGDM.GraphicsDevice,currentSF,ref currentSB,null,alpha));
				currentX += s.Length;
			}
			totalWidth = 0;
			foreach (String s in line2) {
				totalWidth += s.Length;
			}
			currentY += 1;
			currentX = 0;
			foreach (String s in line2) {
				allKeys.Add (new KeyButton(s,new Vector2(screenWidth/totalWidth*currentX,currentY*keyHeight+(int)keySpace),new Rectangle(0,0,Convert.ToInt32(screenWidth/totalWidth)*s.Length-(int)keySpace,(int)keyHeight-(int)keySpace),currentGDM.GraphicsDevice,currentSF,ref currentSB,null,alpha));
				currentX += s.Length;
			}
			totalWidth = 0;
			foreach (String s in line3) {
				totalWidth += s.Length;
			}
			currentY += 1;
			currentX = 0;
			foreach (String s in line3) {
				allKeys.Add (new KeyButton(s,new Vector2(screenWidth/totalWidth*currentX,currentY*keyHeight+(int)keySpace),new Rectangle(0,0,Convert.ToInt32(screenWidth/totalWidth)*s.Length-(int)keySpace,(int)keyHeight-(int)keySpace),currentGDM.GraphicsDevice,currentSF,ref currentSB,null,alpha));
				currentX += s.Length;
			}
			totalWidth = 0;
			foreach (String s in line4) {
				totalWidth += s.Length;
			}
			currentY += 1;
			currentX = 0;
			foreach (String s in line4) {
				// In the qwerty bottom row the labels total 2+2+3+5+3+2 = 17 characters, about
				// 28.24 pixels each. "space" starts after 7 characters at x ≈ 197.6 and is 28*5-2
				// = 138 wide, because the unit is rounded before it is multiplied.
				allKeys.Add (new KeyButton(s,new Vector2(screenWidth/totalWidth*currentX,currentY*keyHeight+(int)keySpace),new Rectangle(0,0,Convert.ToInt32(screenWidth/totalWidth)*s.Length-(int)keySpace,(int)keyHeight-(int)keySpace),currentGDM.GraphicsDevice,currentSF,ref currentSB,null,alpha));
				currentX += s.Length;
			}
		}
	}
}
