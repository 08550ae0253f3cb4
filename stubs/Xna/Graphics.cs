// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Graphics device, textures, vertices, models and fonts: keeps their state and draws nothing.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum MultiSampleType { FourSamples = 4 }
    public enum SurfaceFormat { Color = 1, Rgb32 = 5 }
    public enum TextureUsage { None = 0 }
    public enum PrimitiveType { LineList = 2, TriangleStrip = 5 }
    public enum CullMode { None = 1, CullClockwiseFace = 2, CullCounterClockwiseFace = 3 }
    public enum Blend { SourceAlpha = 5, InverseSourceAlpha = 6 }
    public enum BlendFunction { Subtract = 2 }
    public enum VertexElementUsage { Position = 0, TextureCoordinate = 5, Color = 10 }

    public class GraphicsDevice
    {
        internal RenderTarget2D renderTarget;

        internal GraphicsDevice(PresentationParameters presentationParameters)
        {
            PresentationParameters = presentationParameters;
            RenderState = new RenderState();
            // The viewport is fixed at 1280 by 720, an aspect ratio of 1280/720 ≈ 1.78, whatever
            // back buffer size was asked for.
            Viewport = new Viewport { Width = 1280, Height = 720 };
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public RenderState RenderState { get; private set; }
        public Viewport Viewport { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        public void Clear(Color color)
        {
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            // The target is only recorded; nothing renders to it, and its texture stays blank.
            this.renderTarget = renderTarget;
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount)
        {
        }
    }

    public struct Viewport
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public float AspectRatio { get { return (float)Width / Height; } }
    }

    public class PresentationParameters
    {
        public int MultiSampleQuality { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
    }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
    }

    public class GraphicsAdapter
    {
        private static readonly GraphicsAdapter defaultAdapter = new GraphicsAdapter();

        public static GraphicsAdapter DefaultAdapter { get { return defaultAdapter; } }
        public DisplayMode CurrentDisplayMode { get { return new DisplayMode(); } }
    }

    public class DisplayMode
    {
        /// <summary>
        /// The height is always 720, matching the fixed viewport, whatever the real screen.
        /// </summary>
        public int Height { get { return 720; } }
    }

    public abstract class Texture
    {
        public string Name { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D(int width, int height, string name)
        {
            Width = width;
            Height = height;
            Name = name;
        }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format) : this(width, height, null)
        {
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void SetData<T>(T[] data)
        {
        }
    }

    public class RenderTarget2D
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            texture = new Texture2D(width, height, null);
        }

        public Texture2D GetTexture()
        {
            return texture;
        }
    }

    public struct VertexElement
    {
        public short Offset;
        public VertexElementUsage VertexElementUsage;

        internal VertexElement(short offset, VertexElementUsage usage)
        {
            Offset = offset;
            VertexElementUsage = usage;
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }

    public struct VertexPositionColor
    {
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, VertexElementUsage.Position),
            new VertexElement(12, VertexElementUsage.Color)
        };

        public Vector3 Position;
        public Color Color;
    }

    public struct VertexPositionTexture
    {
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, VertexElementUsage.Position),
            new VertexElement(12, VertexElementUsage.TextureCoordinate)
        };

        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }

    public class Model
    {
        internal Model()
        {
            Root = new ModelBone(null, 0);
            Bones = new ReadOnlyCollection<ModelBone>(new[] { Root });
            // A model has just a root bone and no meshes, so loops over Meshes draw nothing.
            Meshes = new ReadOnlyCollection<ModelMesh>(new ModelMesh[0]);
        }

        public ReadOnlyCollection<ModelBone> Bones { get; private set; }
        public ReadOnlyCollection<ModelMesh> Meshes { get; private set; }
        public ModelBone Root { get; private set; }
    }

    public class ModelBone
    {
        internal ModelBone(ModelBone parent, int index)
        {
            Parent = parent;
            Index = index;
            Transform = Matrix.Identity;
        }

        public ModelBone Parent { get; private set; }
        public int Index { get; private set; }
        public Matrix Transform { get; set; }
    }

    public class ModelMesh
    {
        internal ModelMesh()
        {
            Effects = new ReadOnlyCollection<Effect>(new Effect[0]);
            MeshParts = new ReadOnlyCollection<ModelMeshPart>(new ModelMeshPart[0]);
        }

        public ReadOnlyCollection<Effect> Effects { get; private set; }
        public ReadOnlyCollection<ModelMeshPart> MeshParts { get; private set; }

        public void Draw()
        {
        }
    }

    public class ModelMeshPart
    {
        internal ModelMeshPart()
        {
        }

        public Effect Effect { get; set; }
    }

    public class SpriteFont
    {
        internal SpriteFont()
        {
        }

        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Replace("\r", "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            // Each character counts as 16 pixels wide and each line as 32 high, with carriage
            // returns dropped, unlike XNA, which measures the font's glyphs: "ab\r\ncde" measures
            // 3·16 = 48 by 2·32 = 64.
            return new Vector2(longest * 16, lines.Length * 32);
        }
    }
}
