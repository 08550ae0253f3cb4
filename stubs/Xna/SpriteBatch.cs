// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Graphics.SpriteBatch: draws nothing; each batch drawn to the screen becomes one line of text (its texts, those drawn in a colour other than white between brackets, and the names of the textures drawn, those drawn in 3D since the last batch first, a texture drawn in pieces counted once), printed when it changes.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Begin and End share static state so one open batch collects items; a batch ended with a
    /// render target set prints nothing.
    /// </summary>
    public enum SpriteBlendMode { AlphaBlend = 1 }
    public enum SpriteSortMode { BackToFront = 3 }
    public enum SaveStateMode { None = 0 }
    public enum SpriteEffects { None = 0 }

    public class SpriteBatch
    {
        private static readonly object sync = new object();
        private static string lastScreen;
        private static SpriteBatch open;
        private static readonly List<string> drawnIn3D = new List<string>();
        private readonly List<string> items = new List<string>();
        private string lastPiece;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }

        public static string LastScreen
        {
            get { lock (sync) return lastScreen; }
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// Unlike XNA, which throws InvalidOperationException on Begin twice or End without Begin,
        /// this stub checks neither.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            items.Clear();
            items.AddRange(drawnIn3D);
            drawnIn3D.Clear();
            lastPiece = null;
            open = this;
        }

        public void End()
        {
            open = null;
            if (GraphicsDevice.renderTarget != null)
            {
                return;
            }
            string screen = string.Join(" | ", items);
            lock (sync)
            {
                if (screen != lastScreen)
                {
                    lastScreen = screen;
                    Console.WriteLine(screen);
                }
            }
        }

        /// <summary>
        /// Unlike XNA, nothing is drawn and Draw outside Begin is not rejected; only the texture
        /// and source rectangle presence matter.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Add(texture, false);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            Add(texture, sourceRectangle.HasValue);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            Add(texture, sourceRectangle.HasValue);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Add(texture, sourceRectangle.HasValue);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            string shown = string.Join(" ", text.Replace("\r\n", " / ").Replace("\n", " / ").Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (shown.Length > 0)
            {
                items.Add(color.R == 255 && color.G == 255 && color.B == 255 ? shown : "[" + shown + "]");
            }
        }

        internal static void DrawnIn3D(Texture2D texture)
        {
            if (open != null)
            {
                open.Add(texture, false);
            }
            else if (!string.IsNullOrEmpty(texture.Name))
            {
                drawnIn3D.Add(texture.Name);
            }
        }

        private void Add(Texture2D texture, bool piece)
        {
            if (!string.IsNullOrEmpty(texture.Name) && !(piece && lastPiece == texture.Name))
            {
                items.Add(texture.Name);
            }
            lastPiece = piece ? texture.Name : null;
        }
    }
}
