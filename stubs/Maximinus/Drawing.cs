// Replacement for the maker's library Maximinus (2D and 3D drawing helpers), written from its callers in src/.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
    public class Drawing2D
    {
        public GraphicsDevice Device;
        public SpriteBatch SpriteBatch;
        public SpriteFont Font;
        public SpriteFont FontTitle;
        public Texture2D BlankTex;

        public Drawing2D(GraphicsDevice device, ContentManager content, SpriteBatch spriteBatch, SpriteFont font, SpriteFont fontTitle, Matrix viewProj)
        {
            Device = device;
            SpriteBatch = spriteBatch;
            Font = font;
            FontTitle = fontTitle;
            BlankTex = new Texture2D(device, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color);
            BlankTex.SetData(new Color[] { Color.White });
        }

        public Vector2 ScreenSize
        {
            get { return new Vector2(Device.Viewport.Width, Device.Viewport.Height); }
        }

        public void PrepareFor3D()
        {
            RenderState rs = Device.RenderState;
            rs.DepthBufferEnable = true;
            rs.DepthBufferWriteEnable = true;
            rs.AlphaBlendEnable = false;
            rs.CullMode = CullMode.CullCounterClockwiseFace;
        }
    }

    public class Drawing3D
    {
        public class ModelAlpha
        {
            public Model model;
            public float Alpha = 1f;

            public ModelAlpha(Model model)
            {
                this.model = model;
            }
        }

        public class ModelAlphaBones : ModelAlpha
        {
            public Matrix CustomTransform = Matrix.Identity;

            public ModelAlphaBones(Model model) : base(model)
            {
            }

            public Matrix TransformsZero
            {
                get { return model.Root.Transform * CustomTransform; }
            }
        }

        public static void DrawModel(ModelAlpha obj, Matrix world, bool lighting, bool customColor, Color color, Matrix view, Matrix proj, Vector3 lightDir)
        {
            DrawModel(obj, world, lighting, customColor, color, view, proj, lightDir, false, Color.Black);
        }

        public static void DrawModel(ModelAlpha obj, Matrix world, bool lighting, bool customColor, Color color, Matrix view, Matrix proj, Vector3 lightDir, bool customAmbient, Color ambient)
        {
            foreach (ModelMesh mesh in obj.model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = world;
                    effect.View = view;
                    effect.Projection = proj;
                    effect.Alpha = obj.Alpha;
                    effect.LightingEnabled = lighting;
                    effect.DirectionalLight0.Enabled = lighting;
                    effect.DirectionalLight0.Direction = lightDir;
                    effect.DiffuseColor = customColor ? color.ToVector3() : Vector3.One;
                    effect.AmbientLightColor = customAmbient ? ambient.ToVector3() : Vector3.One * 0.2f;
                }
                mesh.Draw();
            }
        }
    }
}
