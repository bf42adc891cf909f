/*
 * Shader-parameter helpers for a lit, fogged effect. SetupLights fills in a fixed three-light rig.
 * The Update methods recompute world-view-projection, the fog vector, the world inverse-transpose
 * and the eye position, but only when the matching EffectDirtyFlags bits are set. Each Update
 * method clears the bits it handled and returns the remaining flags, so callers must store the
 * returned value. The fog vector is built from the worldView that UpdateCamera refreshes through
 * its ref parameter, so callers keep that matrix between calls.
 */
namespace Yargis
{
	using System;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Storage;
	
	using XEL;
	using XEL.GUI;
	using XEL.GUI.Controls;

	using Newtonsoft.Json;
    using DWORD = System.UInt32;


    #region Screen Implementation
    namespace GUI.Screens
    {
        #region 07_OptionsGraphics
        internal static class OptionsGraphics
        {
            /// <summary>
            /// Sets fixed directions and colours on the key, fill and back lights and enables all
            /// three. It returns a separate dim colour vector; nothing here stores it, so applying
            /// it is up to the caller.
            /// </summary>
            internal static Microsoft.Xna.Framework.Vector3 SetupLights( DirectionalLight key, DirectionalLight fill, DirectionalLight back )
            {
                key.Direction = new Vector3( -0.5265408f,  -0.5735765f, -0.6275069f );
                key.DiffuseColor = new Vector3( 1, 0.9607844f, 0.8078432f );
                key.SpecularColor = new Vector3( 1, 0.9607844f, 0.8078432f );
                key.Enabled = true;

                fill.Direction = new Vector3( 0.7198464f, 0.3420201f, 0.6040227f );
                fill.DiffuseColor = new Vector3( 0.9647059f, 0.7607844f, 0.4078432f );
                // The fill light has zero specular, so it contributes diffuse light only.
                fill.SpecularColor = Vector3.Zero;
                fill.Enabled = true;
                
                back.Direction = new Vector3( 0.4545195f, -0.7660444f, 0.4545195f );
                back.DiffuseColor = new Vector3( 0.3231373f, 0.3607844f, 0.3937255f );
                back.SpecularColor = new Vector3( 0.3231373f, 0.3607844f, 0.3937255f );
                back.Enabled = true;
                return new Vector3( 0.05333332f, 0.09882354f, 0.1819608f );
            }

            internal static EffectDirtyFlags UpdateCamera( EffectDirtyFlags dirtyFlags, ref Matrix world, ref Matrix view, ref Matrix projection, ref Matrix worldView, bool fogEnabled, float fogStart, float fogEnd, EffectParameter worldViewProjParam, EffectParameter fogVectorParam )
            {
                if ( (dirtyFlags & EffectDirtyFlags.WorldViewProj) != 0 )
                {
                    // worldView is written back to the caller's variable. The fog step reads it,
                    // but it is refreshed only while WorldViewProj is dirty.
                    Matrix.Multiply( ref world, ref view, out worldView );
                    
                    Matrix wvp;
                    Matrix.Multiply( ref worldView, ref projection, out wvp );
                    
                    worldViewProjParam.SetValue( wvp );
                    
                    dirtyFlags &= ~EffectDirtyFlags.WorldViewProj;
                }

                if ( fogEnabled )
                {
                    // With fog on, the vector is rebuilt if either the fog range bit or the enable
                    // bit is set, and both bits are then cleared.
                    if ( ( dirtyFlags & ( EffectDirtyFlags.Fog | EffectDirtyFlags.FogEnable ) ) != 0 )
                    {
                        SetFogVector( ref worldView, fogStart, fogEnd, fogVectorParam );
                        dirtyFlags &= ~( EffectDirtyFlags.Fog | EffectDirtyFlags.FogEnable );
                    }
                }
                else
                {
                    if ( ( dirtyFlags & EffectDirtyFlags.FogEnable ) != 0 )
                    {
                        // With fog off, a zero vector is written once, when the enable bit is set.
                        // The Fog bit is left as it is, so a pending range change is still applied
                        // when fog is turned back on.
                        fogVectorParam.SetValue( Vector4.Zero );
                        dirtyFlags &= ~EffectDirtyFlags.FogEnable;
                    }
                }

                return dirtyFlags;
            }

            private static void SetFogVector( ref Matrix worldView, float fogStart, float fogEnd, EffectParameter fogVectorParam )
            {
                // Equal start and end would divide by zero. Instead (0,0,0,1) is written, which
                // makes the dot product with any homogeneous position equal 1.
                if ( fogStart == fogEnd )
                {
                    fogVectorParam.SetValue( new Vector4( 0, 0, 0, 1 ) );
                }
                else
                {
                    // The vector's dot product with an object-space position gives (viewZ +
                    // fogStart) * scale, where viewZ comes from the third column of worldView. For
                    // example, with start 10 and end 110, scale is -0.01. A point at view Z -10
                    // then gives 0, at -60 gives 0.5, and at -110 gives 1.
                    float scale = 1.0f / ( fogStart - fogEnd );
                    Vector4 fogVector = new Vector4();

                    fogVector.X = worldView.M13 * scale;
                    fogVector.Y = worldView.M23 * scale;
                    fogVector.Z = worldView.M33 * scale;
                    fogVector.W = ( worldView.M43 + fogStart ) * scale;
                    fogVectorParam.SetValue( fogVector );
                }
            }

            internal static EffectDirtyFlags UpdateMaterials( EffectDirtyFlags dirtyFlags, ref Matrix world, ref Matrix view, EffectParameter worldParam, EffectParameter worldInverseTransposeParam, EffectParameter eyePositionParam )
            {
                if ( ( dirtyFlags & EffectDirtyFlags.World ) != 0 )
                {
                    Matrix worldInverse;
                    // Normals are transformed by the inverse-transpose of world so that they stay
                    // perpendicular to surfaces under non-uniform scaling.
                    Matrix.Invert( ref world, out worldInverse );

                    Matrix worldInverseTranspose;
                    Matrix.Transpose( ref worldInverse, out worldInverseTranspose );

                    worldParam.SetValue( world );
                    worldInverseTransposeParam.SetValue( worldInverseTranspose );

                    dirtyFlags &= ~EffectDirtyFlags.World;
                }

                if ( ( dirtyFlags & EffectDirtyFlags.EyePosition ) != 0 )
                {
                    Matrix viewInverse;
                    // The translation of the inverted view matrix is the camera's position in
                    // world space.
                    Matrix.Invert( ref view, out viewInverse );
                    eyePositionParam.SetValue( viewInverse.Translation );

                    dirtyFlags &= ~EffectDirtyFlags.EyePosition;
                }

                return dirtyFlags;
            }

            internal static void SetLightingEffect( bool specularEnabled, float alpha, ref Vector3 diffuseColor, ref Vector3 emissiveColor, ref Vector3 ambientLightColor, EffectParameter diffuseColorParam, EffectParameter emissiveColorParam )
            {
                // With specular enabled, alpha is premultiplied into the diffuse colour, and
                // ambient times diffuse is folded into emissive. For example, diffuse (1,0.5,0),
                // emissive 0.1, ambient 0.2 and alpha 0.5 give diffuse (0.5,0.25,0,0.5) and
                // emissive (0.15,0.1,0.05).
                if ( specularEnabled )
                {
                    Vector4 diffuse = new Vector4();
                
                    Vector3 emissive = new Vector3();

                    diffuse.X = diffuseColor.X * alpha;
                    diffuse.Y = diffuseColor.Y * alpha;
                    diffuse.Z = diffuseColor.Z * alpha;
                    diffuse.W = alpha;

                    emissive.X = ( emissiveColor.X + ambientLightColor.X * diffuseColor.X ) * alpha;
                    emissive.Y = ( emissiveColor.Y + ambientLightColor.Y * diffuseColor.Y ) * alpha;
                    emissive.Z = ( emissiveColor.Z + ambientLightColor.Z * diffuseColor.Z ) * alpha;

                    diffuseColorParam.SetValue( diffuse );
                    emissiveColorParam.SetValue( emissive );
                }
                else
                {
                    // Without specular, emissive is added into diffuse and ambient is not used.
                    // The emissive parameter is not written in this branch. With the same inputs
                    // as above, diffuse becomes (0.55,0.3,0.05,0.5).
                    Vector4 diffuse = new Vector4();
                    diffuse.X = ( diffuseColor.X + emissiveColor.X ) * alpha;
                    diffuse.Y = ( diffuseColor.Y + emissiveColor.Y ) * alpha;
                    diffuse.Z = ( diffuseColor.Z + emissiveColor.Z ) * alpha;
                    diffuse.W = alpha;

                    diffuseColorParam.SetValue( diffuse );
                }

            }
        }
        #endregion
    }
    #endregion
}
