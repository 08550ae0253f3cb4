// Replacement for the maker's library Maximinus (textured meshes, boxes and splines), written from its callers in src/.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
    public class TexturedMesh
    {
        private readonly GraphicsDevice device;
        private readonly BasicEffect effect;
        private readonly VertexDeclaration declaration;
        private readonly VertexPositionTexture[] vertices = new VertexPositionTexture[4];
        private Texture2D texture;
        private Matrix view = Matrix.Identity;
        private Matrix proj = Matrix.Identity;

        public TexturedMesh(Drawing2D draw2D, ref Texture2D texture)
        {
            device = draw2D.Device;
            effect = new BasicEffect(device, null);
            declaration = new VertexDeclaration(device, VertexPositionTexture.VertexElements);
            UpdateTexture(ref texture);
        }

        public void UpdateTexture(ref Texture2D texture)
        {
            this.texture = texture;
            float w = texture.Width / 2f, h = texture.Height / 2f;
            vertices[0] = new VertexPositionTexture(new Vector3(-w, -h, 0), new Vector2(0, 0));
            vertices[1] = new VertexPositionTexture(new Vector3(w, -h, 0), new Vector2(1, 0));
            vertices[2] = new VertexPositionTexture(new Vector3(-w, h, 0), new Vector2(0, 1));
            vertices[3] = new VertexPositionTexture(new Vector3(w, h, 0), new Vector2(1, 1));
        }

        public void SetCamera(Matrix view, Matrix proj)
        {
            this.view = view;
            this.proj = proj;
        }

        public void render(Matrix world, Color color, CullMode cullMode)
        {
            render(world, true, color, true, cullMode);
        }

        public void render(Matrix world, bool tint, Color color, bool alphaBlend, CullMode cullMode)
        {
            effect.World = world;
            effect.DiffuseColor = tint ? color.ToVector3() : Vector3.One;
            effect.Alpha = tint ? color.A / 255f : 1f;
            device.RenderState.CullMode = cullMode;
            device.RenderState.AlphaBlendEnable = alphaBlend;
            DrawStrip(device, effect, declaration, texture, view, proj, vertices, 0, 2);
        }

        internal static void DrawStrip(GraphicsDevice device, BasicEffect effect, VertexDeclaration declaration, Texture2D texture, Matrix view, Matrix proj, VertexPositionTexture[] vertices, int offset, int primitives)
        {
            effect.View = view;
            effect.Projection = proj;
            effect.Texture = texture;
            effect.TextureEnabled = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            device.VertexDeclaration = declaration;
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, offset, primitives);
                pass.End();
            }
            effect.End();
        }
    }

    public class RoundedRectangle
    {
        private static Texture2D boxLines;

        public Rectangle Rect;
        public int TexWidth;
        public Color Color = Color.White;

        public static void Initialize(Texture2D boxLinesTexture)
        {
            boxLines = boxLinesTexture;
        }

        public RoundedRectangle(Rectangle rect)
        {
            Rect = rect;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            int cw = boxLines.Width / 3, ch = boxLines.Height / 3, t = TexWidth;
            int[] x = { Rect.X, Rect.X + t, Rect.Right - t };
            int[] w = { t, Math.Max(0, Rect.Width - 2 * t), t };
            int[] y = { Rect.Y, Rect.Y + t, Rect.Bottom - t };
            int[] h = { t, Math.Max(0, Rect.Height - 2 * t), t };
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    if (row == 1 && col == 1)
                        continue;
                    spriteBatch.Draw(boxLines, new Rectangle(x[col], y[row], w[col], h[row]), new Rectangle(col * cw, row * ch, cw, ch),
                        Color, 0, Vector2.Zero, SpriteEffects.None, 1f);
                }
            }
        }
    }

    public class SplineTextured
    {
        private const float HalfWidth = 0.2f;

        private readonly Texture2D texture;
        private readonly GraphicsDevice device;
        private readonly BasicEffect effect;
        private readonly VertexDeclaration declaration;
        private readonly Vector3 normal;
        private readonly Vector3[] points;
        private readonly VertexPositionTexture[] vertices;
        private int firstDrawn;
        private bool hasPoints;

        public SplineTextured(Texture2D tex, Drawing2D draw2D, Vector3 normal, int nbPoints)
        {
            texture = tex;
            device = draw2D.Device;
            effect = new BasicEffect(device, null);
            declaration = new VertexDeclaration(device, VertexPositionTexture.VertexElements);
            this.normal = normal;
            points = new Vector3[nbPoints];
            vertices = new VertexPositionTexture[nbPoints * 2];
        }

        public void UpdateBasePoints(List<Vector3> basePoints)
        {
            SplineTraj spline = new SplineTraj(basePoints);
            int n = points.Length;
            for (int i = 0; i < n; i++)
                points[i] = spline.GetByRatio(i / (float)(n - 1));
            for (int i = 0; i < n; i++)
            {
                Vector3 tangent = points[Math.Min(i + 1, n - 1)] - points[Math.Max(i - 1, 0)];
                Vector3 side = Vector3.Cross(tangent, normal);
                if (side != Vector3.Zero)
                    side = Vector3.Normalize(side) * HalfWidth;
                float u = i / (float)(n - 1);
                vertices[2 * i] = new VertexPositionTexture(points[i] + side, new Vector2(u, 0));
                vertices[2 * i + 1] = new VertexPositionTexture(points[i] - side, new Vector2(u, 1));
            }
            firstDrawn = 0;
            hasPoints = true;
        }

        public void UpdateBallTrajectory(bool shouldGoToGhost, Vector2 ballPos, float radius, int directionX)
        {
            if (!shouldGoToGhost || !hasPoints)
                return;
            int i = 0;
            while (i < points.Length && (points[i].X - ballPos.X) * directionX <= radius)
                i++;
            firstDrawn = Math.Max(firstDrawn, i);
        }

        public void Draw(Matrix view, Matrix proj, Color color)
        {
            int remaining = points.Length - firstDrawn;
            if (!hasPoints || remaining < 2)
                return;
            effect.World = Matrix.Identity;
            effect.DiffuseColor = color.ToVector3();
            effect.Alpha = color.A / 255f;
            device.RenderState.CullMode = CullMode.None;
            device.RenderState.AlphaBlendEnable = true;
            TexturedMesh.DrawStrip(device, effect, declaration, texture, view, proj, vertices, 2 * firstDrawn, 2 * (remaining - 1));
        }
    }

    public class SplineTraj
    {
        private readonly List<Vector3> points;

        public SplineTraj(List<Vector3> points)
        {
            this.points = points;
        }

        public Vector3 GetByRatio(float ratio)
        {
            int segments = points.Count - 3;
            float t = MathHelper.Clamp(ratio, 0, 1) * segments;
            int i = Math.Min((int)t, segments - 1);
            return Utils.CatmullRom3D(points[i], points[i + 1], points[i + 2], points[i + 3], t - i);
        }
    }
}
