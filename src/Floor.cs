/*
 * Draws the court floor as a cube stretched to 300 by 300 and lowered 0.7 units, lit by eight
 * point lights that circle above it. The constructor sets the shader, the textured material and a
 * fixed projection once. Draw only pushes the per-frame view and camera position, and UpdateLight
 * moves the lights and adds the dunk effect's offset.
 */
using Maximinus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Basket
{
    public class Floor
    {
        const int floorLightNum = 8;
        Matrix floorWorld;
        Model floorMesh;
        Effect floorEffect;
        PointLight[] lights;
        EffectParameter floorViewParameter, floorProjectionParameter, floorCameraPositionParameter;
        Vector4 lightPosition = Vector4.Zero;
        Material floorMaterial;

        public Floor(GraphicsDevice dev, ContentManager Content, Matrix camProjMatrix)
        {
            floorWorld = Matrix.CreateScale(300.0f, 1.0f, 300.0f) * Matrix.CreateTranslation(0, -0.7f, 0);
            floorMesh = Content.Load<Model>("Models/Cube");
            floorEffect = Material.LoadMaterialShaderEffect(dev, Content, "Effects/", floorLightNum);
            lights = new PointLight[floorLightNum];
            floorViewParameter = floorEffect.Parameters["view"];
            floorProjectionParameter = floorEffect.Parameters["projection"];
            floorCameraPositionParameter = floorEffect.Parameters["cameraPosition"];
            floorMaterial = new Material(Content, dev, floorEffect);
            floorMaterial.SetTexturedMaterial(Color.White, 16, 2, "Models/Grid", "Models/Grid", 15, 15);
            floorEffect.Parameters["ambientLightColor"].SetValue(new Vector4(Vector3.One * 0.33f, 1));

            floorProjectionParameter.SetValue(camProjMatrix);

            for (int i = 0; i < floorLightNum; i++)
            {
                // Each light binds to one element of the shader's lights array; all of them start
                // at the origin until UpdateLight places them.
                lights[i] = new PointLight(lightPosition, floorEffect.Parameters["lights"].Elements[i]);
                lights[i].Range = 350;
                lights[i].Falloff = 2;
                lights[i].Color = new Color(0.75f, 1, 1);
            }
        }

        public void Draw(Matrix camViewMat, Vector3 camPos)
        {
            floorViewParameter.SetValue(camViewMat);
            floorCameraPositionParameter.SetValue(camPos);
            floorMaterial.DrawModelWithMaterial(floorMesh, ref floorWorld);
        }

        public void UpdateLight(GameTime gameTime)
        {
            for (int i = 0; i < floorLightNum; i++)
            {
                // Integer division pairs the lights, and the Pi * i term puts the second light of
                // each pair opposite the first. For i = 0 to 7 this gives 0, π, π/4, 5π/4, π/2,
                // 3π/2, 3π/4 and 7π/4, which are eight evenly spaced angles.
                float rad = MathHelper.TwoPi * ((i / 2) / (float)floorLightNum) + MathHelper.Pi * i;
                // All lights turn together at 0.1 radians per second of game time, on a circle of
                // radius 20 around X 15, Z −10, at height 2.
                rad += (float)gameTime.TotalGameTime.TotalSeconds * 0.1f;
                lightPosition.X = 20 * (float)Math.Sin(rad) + 15;
                lightPosition.Y = 2;
                lightPosition.Z = 20 * (float)Math.Cos(rad) - 10;
                // W is reset on each pass because lightPosition is reused as scratch space for
                // every light before the dunk offset is added.
                lightPosition.W = 1;
                lightPosition += Managers.dunk.LightOffset(gameTime);
                lights[i].Position = lightPosition;
            }
        }
    }
}
