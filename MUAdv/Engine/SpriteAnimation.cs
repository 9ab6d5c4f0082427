using Microsoft.Xna.Framework;

namespace Engine{
	public class SpriteAnimation{
		public enum animationType{
			loop, once, pingPong, onceThenFlip
		}

		public enum looking{
			left, right
		}

		/// <summary>
		/// True while a ping-pong run has its start and end swapped; reset uses it to restore the
		/// original order.
		/// </summary>
		private bool reverseActive;
		private readonly string description;
		/// <summary>
		/// Must be positive; zero would make update advance a frame on every call.
		/// </summary>
		private readonly int msPerFrame = 1000;
		private int currentFrame;
		private animationType currentAnimationType = animationType.once;
		private int endFrame;
		private bool isPaused;
		private bool isPlaying;
		private float msCurrent;
		private looking spriteLooking;
		private int startFrame;

		/// <summary>
		/// A start frame greater than the end frame plays backwards.
		/// </summary>
		public SpriteAnimation (string newDescription, int newStartFrame, int newEndFrame, int newMsPerFrame){
			description = newDescription;
			startFrame = newStartFrame;
			endFrame = newEndFrame;
			msPerFrame = newMsPerFrame;
			reset();
		}

		public string getName (){
			return description;
		}

		public bool isLookingLeft (){
			return spriteLooking == looking.left;
		}

		public void flipLooking (){
			if (spriteLooking == looking.left) spriteLooking = looking.right;
			else spriteLooking = looking.left;
		}

		public void play (){
			currentFrame = startFrame;
			isPlaying = true;
			isPaused = false;
			msCurrent = 0;
		}

		public void stop (){
			reset();
		}

		public void pause (){
			if (isPlaying && !isPaused) isPaused = true;
		}

		public void resume (){
			if (isPlaying && isPaused) isPaused = false;
		}

		public void setAnimationType (animationType newAnimationType){
			currentAnimationType = newAnimationType;
		}

		public int getCurrentFrame (){
			return currentFrame;
		}

		public void reset (){
			if (reverseActive){
				reverseActive = false;
				var swap = startFrame;
				startFrame = endFrame;
				endFrame = swap;
			}

			currentFrame = startFrame;
			msCurrent = 0;
			isPaused = false;
			isPlaying = false;
		}

		public bool playing (){
			return isPlaying;
		}

		public void update (GameTime gt){
			// Only the millisecond part of elapsed time is added, so a step of one second or more
			// adds less than its full length.
			if (isPlaying && !isPaused) msCurrent += gt.ElapsedGameTime.Milliseconds;

			// At most one frame advances per update, however much time has accumulated, and none
			// while paused.
			if (!isPaused && msCurrent >= msPerFrame){
				msCurrent -= msPerFrame;
				var endOfSequence = false;
				if (endFrame >= startFrame){
					currentFrame++;
					if (currentFrame > endFrame) endOfSequence = true;
				}
				else{
					currentFrame--;
					if (currentFrame < endFrame) endOfSequence = true;
				}

				// once and onceThenFlip reset, which stops playing and returns to the start frame.
				if (endOfSequence) switch (currentAnimationType){
					case animationType.loop:
						currentFrame = startFrame;
						break;
					case animationType.onceThenFlip:
						flipLooking();
						reset();
						break;
					case animationType.once:
						reset();
						break;
					case animationType.pingPong:
						// Swapping the bounds reverses direction; msCurrent is set full so the
						// next update steps straight off the repeated end frame.
						reverseActive = !reverseActive;
						var swap = startFrame;
						startFrame = endFrame;
						endFrame = swap;
						currentFrame = startFrame;
						msCurrent = msPerFrame;
						break;
				}
			}
		}
	}
}
