/*
 * Exposes the World, View and Projection parameters of a cloned Effect as matrix properties, which
 * is what IEffectMatrices requires. Each get or set looks the parameter up by name every time, so
 * the cloned effect must define parameters with exactly these three names.
 */
namespace Yargis
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    
    internal sealed class DEP_BasicEffect : Effect, IEffectMatrices
    {
        public DEP_BasicEffect(Effect cloneSource) : base(cloneSource)
        {}
        
        public Matrix Projection
        {
            get { return Parameters["Projection"].GetValueMatrix(); }
            set { Parameters["Projection"].SetValue(value); }
        }

        public Matrix View
        {
            get { return Parameters["View"].GetValueMatrix(); }
            set { Parameters["View"].SetValue(value); }
        }

        public Matrix World
        {
            get { return Parameters["World"].GetValueMatrix(); }
            set { Parameters["World"].SetValue(value); }
        }
    }
}
