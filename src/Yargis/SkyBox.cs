using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using XEL;

namespace Yargis
{
    public class SkyBox
    {
        public Effect Effect;
        public TextureCube Texture;
        public Model Model;

        // Since we don't have any built in way to convert a Texture2D to a TextureCube, we have to do this manually
        public static TextureCube CreateTextureCubeFromTexture2D(Texture2D tex)
        {
            // The cube's edge length is the source width, so the source image is expected to be
            // square with every face the same size.
            TextureCube cube = new TextureCube(Xel.Graphics.Device, tex.Width, true, tex.Format);

            // Get the colors of the Texture2D
            var colors = new Color[tex.Width * tex.Height];
            tex.GetData(colors);

            // Apply the colors to each side of the cube
            cube.SetData(CubeMapFace.PositiveX, colors);
            // The same pixels go on all six faces, so the sky repeats one image in every
            // direction.
            cube.SetData(CubeMapFace.NegativeX, colors);
            cube.SetData(CubeMapFace.PositiveY, colors);
            cube.SetData(CubeMapFace.NegativeY, colors);
            cube.SetData(CubeMapFace.PositiveZ, colors);
            cube.SetData(CubeMapFace.NegativeZ, colors);
            

            return cube;
        }

        public void Load(ContentManager Content)
        {
            // Save a link to the Effect and Model
            Effect = Content.Load<Effect>("TextureCube");
            Model = Content.Load<Model>("Sphere");

            // The Reach profile uses a separate version of the image, which is
            // loaded and converted into a TextureCube that the effect can use.
            string textureName = "SpaceBoxTexture";
            // The Reach profile needs its own copy of the image, loaded from a name with a suffix.
            if (Xel.Graphics.Profile == GraphicsProfile.Reach) textureName += "_OpenGL";

            // Load the image and convert it to a TextureCube
            SetTexture(CreateTextureCubeFromTexture2D(Content.Load<Texture2D>(textureName)));

            // This must follow the effect load, since it gives every mesh part that effect.
            SetModelEffect();
        }

        // Invoked to update the Texture for the skybox effect
        public void SetTexture(TextureCube tex)
        {
            // Stores the cube on the instance and hands it to the effect in one step.
            Effect.Parameters["CubeTexture"].SetValue(Texture = tex);
        }

        // Invoked to update the View and Projection Matrix for this skybox effect
        public void SetViewProjection(Matrix view, Matrix projection)
        {
            Effect.Parameters["View"].SetValue(view);
            Effect.Parameters["Projection"].SetValue(projection);
        }
        

        // Invoked to set the effect on the model
        public void SetModelEffect()
        {
            foreach (ModelMesh mesh in Model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = Effect;
                }
            }
        }

        // Draw the skybox
        public void Draw(Matrix view, Matrix projection)
        {
            // View and projection are set on each draw because the shared effect holds only the
            // last values given.
            SetViewProjection(view, projection);

            foreach (ModelMesh mesh in Model.Meshes)
            {
                mesh.Draw();
            }
        }
    }
}
