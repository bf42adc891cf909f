/*
 * Shows strings as 2D sprite particles, one per character, each textured with a rectangle cut from
 * a bitmap font texture. Once AutoInitialize has loaded the texture,
 * CreateCharacterCoordinatesArray scans it for glyph blocks and maps them, in order, to the
 * characters of the SpriteFont. DisplayString drops unmapped characters, centres the rest on the
 * given point both horizontally and vertically, and adds one particle per character through
 * AddCharacter. Automatic emission is off, so particles appear only through DisplayString and last
 * one second, fading in and out and optionally rising.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Particle system that displays 2D text, one particle per character,
    /// using character regions cut from a bitmap font texture.
    /// 
    /// Call Update each frame and Render to render them.
    /// </summary>
    [Serializable]
    public class TextPS2D : DefaultSpriteTextureCoordinatesParticleSystem
    {
        /// <summary>
        /// Glyph rectangle for each character, in texture pixels; filled by
        /// CreateCharacterCoordinatesArray and used for texture coordinates, sizes and layout.
        /// </summary>
        public Dictionary<char, Rectangle> CharCoordMap;
        SpriteFont sFont;
        string fontTex;

        public TextPS2D(Game cGame, SpriteFont sf) 
            : this(cGame, sf, "Yargis_BitFontTex") { }

        /// <summary>
        /// Passes the character from AddCharacter into InitializeTextParticle, which receives only
        /// the particle; .Value throws if it is null at initialization.
        /// </summary>
        public char? cLetter = null;

        /// <summary>
        /// Scale from the last DisplayString call, kept for any particle initialized afterwards.
        /// </summary>
        float scale = 1;

        public TextPS2D(Game cGame, SpriteFont sf, string tex) : base(cGame) 
        {
            fontTex = tex;
            sFont = sf;
        }

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // Loads the font texture that the glyph scan below depends on, so this call must come
            // first.
            this.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, fontTex);

            CreateCharacterCoordinatesArray();
            Name = "TextPS2D";
            InitParticleProperties();
        }

        private void CreateCharacterCoordinatesArray()
        {
            CharCoordMap = new Dictionary<char, Rectangle>();
            // Row-major pixel copy: pixel (x, y) sits at index y * Width + x.
            var texData = new Color[Texture.Width * Texture.Height];
            Color spaceColor = Color.Black;
            Texture.GetData<Color>(texData);

            int CharNum = 0;
            int x = 0;
            int pixelIndex;
            int y = 0;
            int lastY = 0;
            
            for (y = 0; y < Texture.Height; y++)
            {
                for (x = 0; x < Texture.Width; x++)
                {
                    int cX, cY;
                    Color c = texData[(y) * Texture.Width + x];
                    // A pixel that is not exactly black begins a glyph block. Example: a block
                    // covering columns 0 to 7 and rows 0 to 11 ends the width walk at x = 8, the
                    // height walk down column 7 at y = 12, and after x returns to 8 the rectangle
                    // stored is (0, 0, 7, 11).
                    if (c != spaceColor)
                    {
                        cX = x;                        
                        cY = y;

                        // Width
                        pixelIndex = (y) * Texture.Width + x;
                        // The length check stops the walk at the end of the pixel array.
                        while (pixelIndex < texData.Length && texData[pixelIndex] != spaceColor)
                        {
                            x++;
                            pixelIndex = (y) * Texture.Width + x;
                        }
                        // Height
                        x--;
                        pixelIndex = (y) * Texture.Width + x;
                        while (pixelIndex < texData.Length && texData[pixelIndex] != spaceColor)
                        {
                            y++;
                            pixelIndex = (y) * Texture.Width + x;
                        }
                        // Revert x to original position
                        x++;

                        // The n-th block found, scanning left to right then down, becomes
                        // sFont.Characters[n]; extra blocks are skipped, and a repeated character
                        // makes Add throw.
                        if (CharNum < sFont.Characters.Count)
                        {
                            CharCoordMap.Add(sFont.Characters[CharNum], new Rectangle(cX, cY, x - 1 - cX, y - 1 - cY));
                        }

                        // Scanning continues on the glyph's top row after its right edge; lastY
                        // remembers its bottom.
                        lastY = y;
                        y = cY;
                        CharNum++;
                    }                    
                }
                // Jumps the row loop past the last glyph's bottom so its interior rows are never
                // rescanned.
                if (y < lastY) y = lastY;
            }
        }

        void InitParticleProperties()
        {
            this.ParticleInitializationFunction = InitializeTextParticle;

            // Set the event that determines this particle system's behavior
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut);

            // Set the position of this emmitter
            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);

            // Set up emitter properties
            this.Emitter.ParticlesPerSecond = 0;
            // DisplayString is the only source of particles, so automatic emission is disabled.
            this.Emitter.EmitParticlesAutomatically = false;
            this.MaxNumberOfParticlesAllowed = 1000;
        }

        private void InitializeTextParticle(DefaultSpriteTextureCoordinatesParticle particle)
        {
            // Add the coordinates to the particle
            var r = CharCoordMap[cLetter.Value];
            particle.SetTextureCoordinates(r);
            particle.Visible = true;
            particle.Width = r.Width * scale;
            particle.Height = r.Height * scale;

            // Set the particle's lifetime
            particle.Lifetime = 1f;

            particle.Rotation = 0f;

            // Replaced by the character position in AddCharacter.
            particle.Position = Emitter.PositionData.Position;
        }

        private void AddCharacter(char c, float x, float y, textEffect fx, Color col)
        {
            cLetter = c;

            // Create a new particle
            var particle = new DefaultSpriteTextureCoordinatesParticle();

            // Call our delegate to initialize particle
            this.InitializeTextParticle(particle);

            particle.Position = new Vector3(x, y, 0);
            particle.Color = col;

            // Only floatUp gives the particle a velocity; other effects leave it where it was
            // placed.
            if (fx == textEffect.floatUp)
            {
                ParticleMoveUp(particle);
            }

            // Add the particle to this ParticleSystem
            AddParticle(particle);
        }

        public void DisplayString(string s, Vector2 screenPos, float _scale, textEffect fx, Color textColor)
        {
            DisplayString(s, screenPos.X, screenPos.Y, _scale, fx, textColor);
        }

        public void DisplayString(string s, Vector2 screenPos, float _scale, Color textColor)
        {
            DisplayString(s, screenPos, _scale, textEffect.floatUp, textColor);
        }

        public void DisplayString(string s, float x, float y, float scale, textEffect fx, Color textColor)
        {
            int i;

            this.scale = scale;

            //add letters
            // get rid of unnecessary characters
            for (i = 0; i < s.Length; i++)
            {
                // Stepping i back after Remove rechecks the character that moved into slot i, so
                // consecutive unmapped characters are all dropped.
                if (!CharCoordMap.ContainsKey(s[i]))
                {
                    s = s.Remove(i, 1);
                    i -= 1;
                }
            }

            // The emitter follows the requested point, which InitializeTextParticle copies before
            // AddCharacter repositions the particle.
            Emitter.PositionData.Position = new Vector3(x, y, 0);

            float xOffset = 0;
            //for every letter in the string
            var stringSize = GetStringSize(s) * scale;
            // Centres horizontally, and each glyph is raised by half the first glyph's scaled
            // height. Example with widths 4 and 6, spacing 1, scale 2 and first height 5: the size
            // is (24, 10), A goes at (x - 12, y - 5) and B at (x - 2, y - 5).
            xOffset -= stringSize.X / 2f;
            for (i = 0; i < s.Length; i++)
            {
                char c = s[i];

                AddCharacter(c, x + xOffset, y - stringSize.Y / 2f, fx, textColor);
                // The advance is the scaled width plus scaled spacing, matching GetStringSize, so
                // in the example above the run ends at x + 12.
                xOffset += CharCoordMap[c].Width * scale + sFont.Spacing * scale;
            }
        }
        private Vector2 GetStringSize(string s)
        {
            Vector2 size = Vector2.Zero;
            for (int i = 0; i < s.Length; i++)
            {
                // Sums unscaled width plus spacing per character; height is the first character's
                // only and zero for an empty string.
                size.X += CharCoordMap[s[i]].Width + sFont.Spacing;
            }
            if (s.Length > 0)
            {
                size.Y = CharCoordMap[s[0]].Height;
            }
            return size;
        }

        static void ParticleMoveUp(DefaultSpriteTextureCoordinatesParticle particle)
        {
            // Negative Y moves the particle toward the top of a screen whose Y grows downward, 80
            // units per second.
            particle.Velocity = new Vector3(0, -80.0f, 0.0f);
        }
    }
}
