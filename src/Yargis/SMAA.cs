using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XEL;

namespace Yargis
{
    /// <summary>
    /// Subpixel edge antialiasing, a modern sophisticated approach to dealing with textured edges the like of which are produced by rotations, zooms, text, when compared to lower resolutions for example.
    /// </summary>
    public class SMAA : IDisposable
    {
        /// <summary>
        /// Different quality representations/qualities.
        /// </summary>
        public enum Preset
        { 
            /// <summary>
            /// The preset name is appended to the effect asset path, so each value needs a matching
            /// "fx/smaa/SMAA" asset.
            /// </summary>
            LOW,
            MEDIUM,
            HIGH,
            ULTRA,
            CUSTOM
        };

        /// <summary>
        /// Input which the edge detection shader can accept.
        /// </summary>
        public enum Input
        { 
            /// <summary>
            /// Selects which edge technique edgeDetection uses. DEPTH binds the texture to the
            /// depth parameter instead of the color one.
            /// </summary>
            LUMA, 
            COLOR, 
            DEPTH 
        }; 

        /// <summary>
        /// Dispose imperative.
        /// </summary>
        public void Dispose()
        {
            if (renderTarget2 != null)
            {
                renderTarget2.Dispose();
                renderTarget2 = null;
            }

            if (renderTarget1 != null)
            {
                renderTarget1.Dispose();
                renderTarget1 = null;
            }
        }

        /// <summary>
        /// These lookup textures are loaded once and never replaced when settings change. Dispose
        /// does not free them.
        /// </summary>
        readonly Texture2D areaTexture;
        readonly Texture2D searchTexture;

        /// <summary>
        /// Relevant shader variables for this class. Effect parameters are: shader loading variables applied to the shader. Effect Techniques are just specific shader techniques (blocks) with which we can apply a behavior in the pipeline by selecting it.
        /// </summary>
        EffectParameter paramThreshold, paramLocalContrastAdaptationFactor, paramBlendColorTexture, paramColorTexture, paramDepthTexture, paramAreaTexture, paramSearchTexture, paramPixelSize, paramEdgesTexture;
        /// <summary>
        /// Shader techniques for each pass.
        /// </summary>
        EffectTechnique techniqueLuma, techniqueColor, techniqueDepth, techniqueBlend, techniqueNeighborhood;

        /// <summary>
        /// Recreated in Go whenever the window size changes or the content is lost. renderTarget1
        /// holds the edges and renderTarget2 the blend weights.
        /// </summary>
        RenderTarget2D renderTarget1, renderTarget2;
        Effect effect;

        /// <summary>
        /// Starts true so that the first Go call creates the render targets.
        /// </summary>
        bool shouldReload = true;

        int searchSteps, windowWidth, windowHeight;
        float threshold;

        /// <summary>
        /// Initialize the various objects required for SMAA.
        /// </summary>
        /// <param name="_width">Window width.</param>
        /// <param name="_height">Window height.</param>
        /// <param name="_preset">Preset to use.</param>
        public SMAA(int _width, int _height, Preset _preset)
        {
            //Load effect by preset
            effect = Xel.Assets.Load<Effect>("fx/smaa/SMAA" + _preset);
            // The render targets are not created here. Go creates them at this size on its first
            // call.
            windowWidth = _width;
            windowHeight = _height;
            // threshold is fixed here and is not changed by presets or ApplyNewSettings.
            threshold = 0.05f;
            searchSteps = 8;
            areaTexture = Xel.Assets.Load<Texture2D>("fx/smaa/AreaTex");
            searchTexture = Xel.Assets.Load<Texture2D>("fx/smaa/SearchTex");

            //Load params/shader techniques
            loadParams();
            shouldReload = true;
        }

        /// <summary>
        /// Reset up SMAA with new settings to be applied.
        /// </summary>
        /// <param name="_width">Window width.</param>
        /// <param name="_height">Window height.</param>
        /// <param name="_preset">Preset to use.</param>
        public void ApplyNewSettings(int _width, int _height, Preset _preset)
        {
            windowWidth = _width;
            windowHeight = _height;
            // The parameter and technique handles below belong to the old effect and must be
            // looked up again from the new one.
            effect = Xel.Assets.Load<Effect>("fx/smaa/SMAA" + _preset);
            effect.Name = "smaa" + _preset;
            loadParams();
            // Forces Go to rebuild both targets even when the size is unchanged.
            shouldReload = true;
        }

        /// <summary>
        /// Load the params this class contains (mostly inited as null for effect param, specific techniques.)
        /// </summary>
        void loadParams()
        {
            paramThreshold = effect.Parameters["Threshold"];
            paramLocalContrastAdaptationFactor = effect.Parameters["LocalContrastAdaptationFactor"];
            paramBlendColorTexture = effect.Parameters["BlendColorTex"];
            paramColorTexture = effect.Parameters["ColorTex"];
            paramDepthTexture = effect.Parameters["DepthTex"];
            paramAreaTexture = effect.Parameters["AreaTex"];
            paramSearchTexture = effect.Parameters["SearchTex"];
            paramPixelSize = effect.Parameters["PixelSize"];
            paramEdgesTexture = effect.Parameters["EdgesTex"];

            techniqueLuma = effect.Techniques["SMAA_Luma"];
            techniqueColor = effect.Techniques["SMAA_Color"];
            techniqueDepth = effect.Techniques["SMAA_Depth"];
            techniqueNeighborhood = effect.Techniques["SMAA_NeighborhoodBlending"];
            techniqueBlend = effect.Techniques["SMAA_BlendWeight"];
        }

        /// <summary>
        /// Do an SMAA post-process frame using this method after copying the transparent overlay and screen from the screen to shaders for us to use to draw over the screen.
        /// </summary>
        /// <param name="edges">What we should use on the shaders to look for edges. (Depth, relative luma, whole scene color...)</param>
        /// <param name="src">Texture we should be drawing over with that texture.</param>
        /// <param name="dst">What texture we should be drawing the antialiased scene to.</param>
        /// <param name="input">The input technique to use.</param>
        public void Go(Texture2D edges, Texture2D src, RenderTarget2D dst, Input input)
        {
            // Both targets are rebuilt together if either one is stale, lost, disposed or the
            // wrong size, so they always match the window.
            if (shouldReload || (renderTarget1 != null && (renderTarget1.IsContentLost || renderTarget1.IsDisposed || renderTarget1.Width != windowWidth || renderTarget1.Height != windowHeight)) || (renderTarget2 != null && (renderTarget2.IsContentLost || renderTarget2.IsDisposed || renderTarget2.Width != windowWidth || renderTarget2.Height != windowHeight)))
            {
                if (renderTarget2 != null)
                    renderTarget2.Dispose();

                if (renderTarget1 != null)
                    renderTarget1.Dispose();
                
                // Only the edge target has a stencil buffer. It is cleared in edgeDetection, and
                // the blend target needs none.
                renderTarget1 = new RenderTarget2D(Xel.Graphics.Device, windowWidth, windowHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                renderTarget2 = new RenderTarget2D(Xel.Graphics.Device, windowWidth, windowHeight, false, SurfaceFormat.Color, DepthFormat.None);
                
                shouldReload = false;
            }

            // This is one texel in UV units. For example, at 1280×720 it is (1/1280, 1/720).
            paramPixelSize.SetValue(Vector2.One / new Vector2(windowWidth, windowHeight));
            edgeDetection(edges, input);
            applyBlendWeights();
            blend(src, dst);
        }

        /// <summary>
        /// Detect edges in the source texture.
        /// </summary>
        /// <param name="source">what texture to check for edges with. luma built in our shaders = should use relative luminosity.</param>
        /// <param name="input">input method</param>
        void edgeDetection(Texture2D source, Input input)
       {  
            // Edges are written to renderTarget1, which applyBlendWeights reads next. The three
            // steps must run in this order.
            Xel.Graphics.Device.SetRenderTarget(renderTarget1);
            // Clears to transparent black so that pixels with no edge read as zero weight in the
            // next step.
            Xel.Graphics.Device.Clear(ClearOptions.Target | ClearOptions.Stencil, new Color(0, 0, 0, 0), 1, 0);

            paramThreshold.SetValue(threshold);
            paramLocalContrastAdaptationFactor.SetValue((float)searchSteps);
           
            // Any Input value not listed here keeps the previous technique and texture.
            switch (input)
            {
                case Input.LUMA:
                    paramColorTexture.SetValue(source);
                    effect.CurrentTechnique = techniqueLuma;
                    break;
                case Input.COLOR:
                    paramColorTexture.SetValue(source);
                    effect.CurrentTechnique = techniqueColor;
                    break;
                case Input.DEPTH:
                    paramDepthTexture.SetValue(source);
                    effect.CurrentTechnique = techniqueDepth;
                    break;
            }

            // Parameters must be set before Apply, so the values above reach this pass.
            effect.CurrentTechnique.Passes[0].Apply();
           
            draw();
       }

        /// <summary>
        /// Compute blending weights from the detected edges.
        /// </summary>
        void applyBlendWeights()
        {
            Xel.Graphics.Device.SetRenderTarget(renderTarget2);
            Xel.Graphics.Device.Clear(new Color(0, 0, 0, 0));

            // The finished edge target is bound as input here. It must not still be the current
            // render target.
            paramEdgesTexture.SetValue(renderTarget1);
            paramAreaTexture.SetValue(areaTexture);
            paramSearchTexture.SetValue(searchTexture);

            effect.CurrentTechnique = techniqueBlend;
            effect.CurrentTechnique.Passes[0].Apply();
            
            draw();
        }

        /// <summary>
        /// Continue the pass issuing the GPU shader instructions.
        /// </summary>
        /// <param name="normal">Original image being drawn over.</param>
        /// <param name="target">Image to draw to.</param>
        void blend(Texture2D normal, RenderTarget2D target)
        {
            // The target is not cleared, because the full-screen quad overwrites every pixel.
            Xel.Graphics.Device.SetRenderTarget(target);
            
            paramColorTexture.SetValue(normal);
            // The blend weights from renderTarget2 are combined with the original image here.
            paramBlendColorTexture.SetValue(renderTarget2);
            
            effect.CurrentTechnique = techniqueNeighborhood;
            effect.CurrentTechnique.Passes[0].Apply();
         
            draw();
        }

        /// <summary>
        /// Issue some GPU rendering instructions.
        /// </summary>
        void draw()
        {
            // Each vertex is shifted by one texel's UV size in clip space. Clip space spans two
            // units, so this is half a pixel, for example 1/1280 at 1280 wide. That lines pixel
            // centers up with texel centers.
            Vector2 texelSize = Vector2.One / new Vector2(windowWidth, windowHeight);
            
            VertexPositionTexture[] vertices = new[]{
                new VertexPositionTexture(new Vector3(-1.0f - texelSize.X,  1.0f + texelSize.Y, 0.5f), new Vector2(0.0f, 0.0f)),
                new VertexPositionTexture(new Vector3( 1.0f - texelSize.X,  1.0f + texelSize.Y, 0.5f), new Vector2(1.0f, 0.0f)),
                new VertexPositionTexture(new Vector3(-1.0f - texelSize.X, -1.0f + texelSize.Y, 0.5f), new Vector2(0.0f, 1.0f)),
                new VertexPositionTexture(new Vector3( 1.0f - texelSize.X, -1.0f + texelSize.Y, 0.5f), new Vector2(1.0f, 1.0f))
            };

            // Two triangles in a strip cover the whole screen with the four corners above.
            Xel.Graphics.Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2, VertexPositionTexture.VertexDeclaration);
        }
    }
}
