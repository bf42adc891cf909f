/*
 * Shows strings as 3D billboard particles, one per character, each textured with a rectangle cut
 * from a bitmap font texture. Once AutoInitialize has loaded the texture,
 * CreateCharacterCoordinatesArray scans it for glyph blocks and maps them, in order, to the
 * characters of the SpriteFont. DisplayString drops unmapped characters, centres the rest
 * horizontally on the given point and adds one particle per character through AddCharacter.
 * Automatic emission is off, so particles appear only through DisplayString; each fades in and out
 * over its lifetime and may rise at a fixed speed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Particle system that displays text, one particle per character,
    /// using character regions cut from a bitmap font texture.
    /// 
    /// Call Update each frame and Render to render them.
    /// </summary>
    [Serializable]
    public class TextPS : DefaultSprite3DBillboardTextureCoordinatesParticleSystem
    {
        /// <summary>
        /// Glyph rectangle for each character, in texture pixels; filled by
        /// CreateCharacterCoordinatesArray and read for texture coordinates, particle sizes and
        /// advances.
        /// </summary>
        public Dictionary<char, Rectangle> CharCoordMap;
        SpriteFont sFont;
        string fontTex;

        public TextPS(Game cGame, SpriteFont sf) 
            : this(cGame, sf, "Yargis_BitFontTex") { }

        /// <summary>
        /// Carries the character from AddCharacter to InitializeTextParticle, whose particle-only
        /// signature cannot take it; .Value throws if it is still null when a particle is
        /// initialized.
        /// </summary>
        public char? cLetter = null;

        /// <summary>
        /// Size multiplier from the last DisplayString call; it stays in effect for particles
        /// created later.
        /// </summary>
        float scale = 1;

        public TextPS(Game cGame, SpriteFont sf, string tex) : base(cGame) 
        {
            fontTex = tex;
            sFont = sf;
        }

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // The texture must be loaded here before the glyph scan below reads its pixels.
            this.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, fontTex);

            CreateCharacterCoordinatesArray();
            Name = "TextPS";
            InitParticleProperties();
        }

        private void CreateCharacterCoordinatesArray()
        {
            CharCoordMap = new Dictionary<char, Rectangle>();
            // Pixels are stored row-major, so pixel (x, y) is at index y * Width + x.
            var texData = new Color[Texture.Width * Texture.Height];
            Color spaceColor = Color.Black;
            Texture.GetData<Color>(texData);

            int CharNum = 0;
            int x = 0;
            int y = 0;
            int lastY = 0;
            
            for (y = 0; y < Texture.Height; y++)
            {
                for (x = 0; x < Texture.Width; x++)
                {
                    int cX, cY;
                    Color c = texData[(y) * Texture.Width + x];
                    // Any pixel that is not exactly black starts a glyph block. Example: a block
                    // spanning columns 10 to 14 and rows 3 to 8 stops the width scan at x = 15
                    // and, after stepping back to column 14, the height scan at y = 9; x returns
                    // to 15 and the stored rectangle is (10, 3, 4, 5).
                    if (c != spaceColor)
                    {
                        cX = x;                        
                        cY = y;

                        // Width
                        for (; (y) * Texture.Width + x < texData.Length && texData[(y) * Texture.Width + x] != spaceColor; x++) ;
                        // Height
                        x--;
                        for (; (y) * Texture.Width + x < texData.Length && texData[(y) * Texture.Width + x] != spaceColor; y++) ;
                        // Revert x to original position
                        x++;

                        // Blocks are matched to sFont.Characters in discovery order, left to right
                        // and then down; blocks beyond the font's character count are counted but
                        // not mapped, and Add throws if a character repeats.
                        if (CharNum < sFont.Characters.Count)
                        {
                            CharCoordMap.Add(sFont.Characters[CharNum], new Rectangle(cX, cY, x - 1 - cX, y - 1 - cY));
                        }

                        // The scan resumes on the glyph's top row just past its right edge, while
                        // lastY keeps the glyph's bottom for the row skip below.
                        lastY = y;
                        y = cY;
                        CharNum++;
                    }                    
                }
                // Moves the row scan below the last glyph found, so rows inside that glyph are not
                // searched for new blocks.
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
            // Particles come only from DisplayString, so rate-based and automatic emission are
            // both off.
            this.Emitter.EmitParticlesAutomatically = false;
            this.MaxNumberOfParticlesAllowed = 1000;
        }

        private void InitializeTextParticle(DefaultSprite3DBillboardTextureCoordinatesParticle particle)
        {
            // Add the coordinates to the particle
            var r = CharCoordMap[cLetter.Value];
            particle.SetTextureCoordinates(r);
            particle.Visible = true;
            particle.Width = r.Width * scale;
            particle.Height = r.Height * scale;

            // Set the particle's lifetime
            particle.Lifetime = 40f / 12f;

            particle.Rotation = 0f;

            // AddCharacter overwrites this with the character's own position.
            particle.Position = Emitter.PositionData.Position;
        }

        private void AddCharacter(char c, Vector3 pos, textEffect fx, Color col)
        {
            cLetter = c;

            // Create a new particle
            var particle = new DefaultSprite3DBillboardTextureCoordinatesParticle();

            // Call our delegate to initialize particle
            this.InitializeTextParticle(particle);

            particle.Position = pos;
            particle.Color = col;
            // floatUp sets a constant upward velocity that UpdateParticlePositionUsingVelocity
            // applies each update.
            if (fx == textEffect.floatUp) ParticleMoveUp(particle);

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
            this.scale = scale;

            Emitter.PositionData.Position = new Vector3(x, y, 0);

            //add letters
            // get rid of unnecessary characters
            for (int i = 0; i < s.Length; i++)
            {
                // Removing at i and stepping back rechecks the character that shifted into slot i;
                // for example "A?B" with no '?' glyph becomes "AB".
                if (!CharCoordMap.ContainsKey(s[i]))
                {
                    s = s.Remove(i, 1);
                    i -= 1;
                }
            }

            float xOffset = 0;
            //for every letter in the string
            var stringSize = GetStringSize(s) * scale;
            // Starting half the scaled width to the left centres the string on x. Example with
            // widths 4 and 6, spacing 1 and scale 2: the size is (4+1+6+1)*2 = 24, A goes at x -
            // 12 and B at x - 3.
            xOffset -= stringSize.X / 2;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];

                AddCharacter(c, new Vector3(x + xOffset, y, 0), fx, textColor);
                // Each advance is the scaled glyph width plus one unit.
                xOffset += CharCoordMap[c].Width * scale + 1;
            }
        }
        private Vector2 GetStringSize(string s)
        {
            Vector2 size = Vector2.Zero;
            for (int i = 0; i < s.Length; i++)
            {
                // Width sums unscaled glyph widths plus font spacing for every character; height
                // comes from the first character only and stays zero for an empty string.
                size.X += CharCoordMap[s[i]].Width + sFont.Spacing;
            }
            if (s.Length > 0)
            {
                size.Y = CharCoordMap[s[0]].Height;
            }
            return size;
        }

        static void ParticleMoveUp(DefaultSprite3DBillboardTextureCoordinatesParticle particle)
        {
            // Moves the particle 80 units along +Y, upward in the 3D world.
            particle.Velocity = new Vector3(0, 80f, 0f);
        }
    }
}
