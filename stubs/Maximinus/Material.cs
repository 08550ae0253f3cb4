// Replacement for the maker's library Maximinus (material shader, point lights, render targets), written from its callers in src/.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
    public class Material
    {
        private readonly ContentManager content;
        private readonly Effect effect;
        private Vector4 color = Vector4.One;
        private float specularPower;
        private float specularIntensity;
        private Texture2D diffuseTexture;
        private Texture2D normalTexture;
        private Vector2 uvTile = Vector2.One;

        public static Effect LoadMaterialShaderEffect(GraphicsDevice device, ContentManager content, string dir, int nbLights)
        {
            Effect effect = content.Load<Effect>(dir + "MaterialShader");
            effect.Parameters["numLights"].SetValue(nbLights);
            return effect;
        }

        public Material(ContentManager content, GraphicsDevice device, Effect effect)
        {
            this.content = content;
            this.effect = effect;
        }

        public void SetTexturedMaterial(Color color, float specularPower, float specularIntensity, string diffuseTexAsset, string normalTexAsset, float uTile, float vTile)
        {
            this.color = color.ToVector4();
            this.specularPower = specularPower;
            this.specularIntensity = specularIntensity;
            diffuseTexture = content.Load<Texture2D>(diffuseTexAsset);
            normalTexture = content.Load<Texture2D>(normalTexAsset);
            uvTile = new Vector2(uTile, vTile);
        }

        public void DrawModelWithMaterial(Model model, ref Matrix world)
        {
            effect.Parameters["world"].SetValue(world);
            effect.Parameters["materialColor"].SetValue(color);
            effect.Parameters["specularPower"].SetValue(specularPower);
            effect.Parameters["specularIntensity"].SetValue(specularIntensity);
            effect.Parameters["diffuseTexture"].SetValue(diffuseTexture);
            effect.Parameters["normalTexture"].SetValue(normalTexture);
            effect.Parameters["uvTile"].SetValue(uvTile);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                    part.Effect = effect;
                mesh.Draw();
            }
        }
    }

    public class PointLight
    {
        private readonly EffectParameter parameter;
        private Vector4 position;
        private float range;
        private float falloff;
        private Color color;

        public PointLight(Vector4 position, EffectParameter parameter)
        {
            this.parameter = parameter;
            Position = position;
        }

        public Vector4 Position
        {
            get { return position; }
            set { position = value; parameter.StructureMembers["position"].SetValue(value); }
        }

        public float Range
        {
            get { return range; }
            set { range = value; parameter.StructureMembers["range"].SetValue(value); }
        }

        public float Falloff
        {
            get { return falloff; }
            set { falloff = value; parameter.StructureMembers["falloff"].SetValue(value); }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; parameter.StructureMembers["color"].SetValue(value.ToVector4()); }
        }
    }

    public static class RenderToTexture
    {
        public static RenderTarget2D CreateRenderTarget(GraphicsDevice device, int levels, SurfaceFormat format, int width, int height)
        {
            return new RenderTarget2D(device, width, height, levels, format);
        }
    }
}
