// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Graphics effects: every parameter name exists (created when first asked for); the technique has one pass; nothing is drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect
    {
        internal Effect()
        {
            Parameters = new EffectParameterCollection();
            CurrentTechnique = new EffectTechnique();
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public virtual void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectPool
    {
    }

    public class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    parameters.Add(name, parameter);
                }
                return parameter;
            }
        }

        public EffectParameter this[int index]
        {
            // XNA returns the parameter at that position; here the index becomes a name, so [0]
            // and ["0"] give the same made-up parameter.
            get { return this[index.ToString()]; }
        }
    }

    public class EffectParameter
    {
        internal EffectParameter()
        {
            Elements = new EffectParameterCollection();
            StructureMembers = new EffectParameterCollection();
        }

        public EffectParameterCollection Elements { get; private set; }
        public EffectParameterCollection StructureMembers { get; private set; }

        /// <summary>
        /// Values are dropped here, unlike XNA, which stores them in the parameter.
        /// </summary>
        public void SetValue(int value) { }
        public void SetValue(float value) { }
        public void SetValue(Vector2 value) { }
        public void SetValue(Vector3 value) { }
        public void SetValue(Vector4 value) { }
        public void SetValue(Matrix value) { }
        public void SetValue(Texture value) { }
    }

    public class EffectTechnique
    {
        internal EffectTechnique()
        {
            Passes = new ReadOnlyCollection<EffectPass>(new[] { new EffectPass() });
        }

        public ReadOnlyCollection<EffectPass> Passes { get; private set; }
    }

    public class EffectPass
    {
        internal EffectPass()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
            Alpha = 1f;
            DirectionalLight0 = new BasicDirectionalLight();
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public float Alpha { get; set; }
        public bool LightingEnabled { get; set; }
        public bool TextureEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public Texture2D Texture { get; set; }
        public BasicDirectionalLight DirectionalLight0 { get; private set; }

        public override void Begin()
        {
            // Only this Begin does anything: with texturing on and a texture set, it hands the
            // texture to SpriteBatch.DrawnIn3D.
            if (TextureEnabled && Texture != null)
            {
                SpriteBatch.DrawnIn3D(Texture);
            }
        }
    }

    public class BasicDirectionalLight
    {
        internal BasicDirectionalLight()
        {
        }

        public bool Enabled { get; set; }
        public Vector3 Direction { get; set; }
    }
}
