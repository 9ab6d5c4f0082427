/*
 * Loads one background picture and draws it scaled from the 480x800 layout each frame, before the
 * base screen's drawing. Back adds a new about screen and switches to it with a rightward slide.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Engine;

namespace MUAdv.screens
{
    /// <summary>
    /// Shows how to play on one full-screen picture; Back returns to the about screen.
    /// </summary>
    class howToPlayScreen : screen
    {
        Texture2D backgroundTex;

        public howToPlayScreen(ref SpriteBatch sb, ContentManager cm)
            : base(cm)
        {
            screenName = "howtoplay";
        }

        public override void load()
        {
            backgroundTex = content.Load<Texture2D>("backgrounds/howtoplay");
            loaded = true;
        }

        public override void draw(GameTime gameTime)
        {
            // Drawn at the origin with the layout scale, so a 480x800 picture fills the screen.
            currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            currentManager.getSpriteBatch().Draw(backgroundTex, Vector2.Zero, Color.White);
            currentManager.getSpriteBatch().End();
            base.draw(gameTime);
        }

        public override void handleBackButton()
        {
            currentManager.setScreenEffect(screenManager.transition.moveRight);
            // A fresh about screen is added each time, then found by the name "about".
            currentManager.addScreen(new aboutScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
            currentManager.switchToScreen("about", true);
        }
    }
}
