#region Using Statements
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Engine
{
    /// <summary>
    /// Helpers every screen shares: centred text, music, intents, device checks and the distortion
    /// effect drawn through a UV grid.
    /// </summary>
    public static class General
    {
        // The store is on: the shop and the result screen show their Buy buttons.
        public static bool _isStoreEnabled = true;

        // News line of the menus; nothing serves news here, so it stays empty.
        public static string news = string.Empty;

        static GridVertexPositionColorTexture grid;
        static BasicEffect gridEffect;

        /// <summary>
        /// The font scale is size / 4, so size 4 draws at native size. The text is centred on the
        /// given width; with centerY, posY is the text's vertical centre, else its top.
        /// </summary>
        public static void drawStringCentered(string text, float size, float posY, Color clr, SpriteFont selectedFont, ref SpriteBatch sba, int width, bool centerY)
        {
            Vector2 textSize = selectedFont.MeasureString(text) * size / 4;
            sba.DrawString(selectedFont, text, new Vector2((width - textSize.X) / 2, centerY ? posY - textSize.Y / 2 : posY), clr, 0, Vector2.Zero, size / 4, SpriteEffects.None, 0f);
        }

        public static void drawNewsString(SpriteBatch sba, SpriteFont selectedFont, float posY, Color clr)
        {
            if (news.Length > 0)
                drawStringCentered(news, 3f, posY, clr, selectedFont, ref sba, MUAdv.MonsterUpAdventures.screenSizeX, true);
        }

        public static void startPlayingSong(Song song)
        {
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(song);
        }

        public static void stopPlayingSong()
        {
            MediaPlayer.Stop();
        }

        public static void setVolume(float volume)
        {
            MediaPlayer.Volume = volume;
        }

        public static Intent goToURL(string url)
        {
            return new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
        }

        public static Intent sendEmail(string to, string subject, string body)
        {
            Intent email = new Intent(Intent.ActionSend);
            email.SetType("message/rfc822");
            email.PutExtra(Intent.ExtraEmail, new string[] { to });
            email.PutExtra(Intent.ExtraSubject, subject);
            email.PutExtra(Intent.ExtraText, body);
            return email;
        }

        /// <summary>
        /// A screen of 7 inches or more across is a tablet.
        /// </summary>
        public static bool isAndroidTablet()
        {
            DisplayMetrics metrics = new DisplayMetrics();
            Game.Activity.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
            double inches = Math.Sqrt(Math.Pow(metrics.WidthPixels / metrics.Xdpi, 2) + Math.Pow(metrics.HeightPixels / metrics.Ydpi, 2));
            return inches >= 7;
        }

        /// <summary>
        /// A 24x40 grid of 20 px cells over the 480x800 layout.
        /// </summary>
        public static void initializeEffects(GraphicsDevice gd)
        {
            grid = new GridVertexPositionColorTexture();
            grid.BuildGeometry(24, 40, new Vector2(20, 20));
            gridEffect = new BasicEffect(gd);
            gridEffect.TextureEnabled = true;
            gridEffect.VertexColorEnabled = true;
        }

        public static void resetEffects()
        {
            grid.ResetUVs();
        }

        /// <summary>
        /// Swells the picture within strength layout pixels of the point, like a lens, up to twice
        /// its size at the point itself.
        /// </summary>
        public static void applyEffect(Vector2 position, float strength)
        {
            for (int i = 0; i < grid.Vertices.Length; i++)
            {
                Vector2 offset = new Vector2(grid.Vertices[i].Position.X, grid.Vertices[i].Position.Y) - position;
                float distance = offset.Length();
                if (distance < strength)
                {
                    offset *= 0.5f * (1f - distance / strength);
                    grid.SetUV0(i, grid.GetUV0(i) - offset / new Vector2(grid.Width * grid.CellSize.X, grid.Height * grid.CellSize.Y));
                }
            }
        }

        public static void drawEffects(RenderTarget2D target, GraphicsDevice gd)
        {
            gridEffect.Texture = target;
            gridEffect.World = MUAdv.MonsterUpAdventures.globalTransformation;
            gridEffect.Projection = Matrix.CreateOrthographicOffCenter(0, gd.Viewport.Width, gd.Viewport.Height, 0, 0, 1);
            gd.RasterizerState = RasterizerState.CullNone;
            gd.SamplerStates[0] = SamplerState.LinearClamp;
            gd.BlendState = BlendState.Opaque;
            gd.DepthStencilState = DepthStencilState.None;
            foreach (EffectPass pass in gridEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                grid.Draw(gd);
            }
        }
    }
}
