using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Yargis
{
    /// <summary>
    /// Holds data about the current game
    /// </summary>
    public class GamePreview : IGameSerializable
    {
        /// <summary>
        /// The level preview image, stored as base64-encoded JPEG data.
        /// </summary>
        public string LevelPreviewData;

        private int version;
        private bool autoInc;
        private DateTime lastMod;
        private string description;
        private Texture2D levelPreview;
        private bool autoPreview;

        /// <summary>
        /// Initializes a new instance of the <see cref="GamePreview"/> class.
        /// </summary>
        public GamePreview()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GamePreview"/> class. Copies the specified game preview.
        /// </summary>
        public GamePreview(GamePreview toCopy)
        {
            // The texture reference is shared, not duplicated; SetLevelPreview on either copy
            // disposes the texture both use.
            this.Version = toCopy.Version;
            this.AutoIncrementVersion = toCopy.AutoIncrementVersion;
            this.LastModified = toCopy.LastModified;
            this.Description = toCopy.Description;
            this.LevelPreview = toCopy.LevelPreview;
            this.LevelPreviewData = toCopy.LevelPreviewData;
            this.needsToReserializeLevelPreview = toCopy.needsToReserializeLevelPreview;
            this.AutoGenerateLevelPreview = toCopy.AutoGenerateLevelPreview;
        }

        /// <summary>
        /// Set whenever the texture changes, so OnSerialize only re-encodes the JPEG when needed.
        /// </summary>
        private bool needsToReserializeLevelPreview = false; // whether level preview needs to be serialized, i.e. it has changed since last serialization

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [System.ComponentModel.DefaultValue(1)]
        public int Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to increment the version automatically when the game is saved.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool AutoIncrementVersion
        {
            get { return autoInc; }
            set { autoInc = value; }
        }

        /// <summary>
        /// Gets or sets the last modified date.
        /// </summary>
        [System.ComponentModel.Description("Used to determine which version of a level is newer.")]
        public DateTime LastModified
        {
            get { return lastMod; }
            set { lastMod = value; }
        }

        /// <summary>
        /// Gets or sets the description of the game to be shown to the user.
        /// </summary>
        [EditorMultiLineString]
        [System.ComponentModel.Description("Description shown to the user")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Gets or sets the level preview.
        /// </summary>
        [IgnoreDataMember]
        public Texture2D LevelPreview
        {
            get { return levelPreview; }
            internal set { levelPreview = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [automatically generate level preview].
        /// </summary>
        public bool AutoGenerateLevelPreview
        {
            get { return autoPreview; }
            set { autoPreview = value; }
        }

        public void SetLevelPreview(Texture2D t)
        {
            // The previous texture is disposed unless it is the same object, so this instance owns
            // the textures given to it.
            if (LevelPreview != null && LevelPreview != t) LevelPreview.Dispose();
            LevelPreview = t;
            needsToReserializeLevelPreview = true;
        }

        /// <summary>
        /// Called when deserialized, for further initialization.
        /// </summary>
        public void OnDeserialize()
        {
            // Without graphics, LevelPreviewData stays encoded and no texture is made.
            if (Global.NoGraphics) return;
            if (!string.IsNullOrEmpty(LevelPreviewData))
            {
                using(MemoryStream data = new MemoryStream(Convert.FromBase64String(LevelPreviewData)))
                {
                    SetLevelPreview(Texture2D.FromStream(Global.Game.GraphicsDevice, data));
                }
                // The texture was just built from the stored data, so that data is current and
                // needs no re-encoding.
                needsToReserializeLevelPreview = false;
            }
        }

        /// <summary>
        /// Called when serialized, for serializing non-JSON types.
        /// </summary>
        public void OnSerialize()
        {
            if (needsToReserializeLevelPreview)
            {
                // Cleared first, so a missing or disposed texture serializes as no preview.
                LevelPreviewData = null;
                if (LevelPreview != null && !LevelPreview.IsDisposed)
                {
                    using(MemoryStream imgData = new MemoryStream())
                    {
                        // Encoded at full size as JPEG, so each save that re-encodes loses some
                        // image quality.
                        LevelPreview.SaveAsJpeg(imgData, LevelPreview.Width, LevelPreview.Height);
                        LevelPreviewData = Convert.ToBase64String(imgData.ToArray());
                    }
                }
                needsToReserializeLevelPreview = false;
            }
        }

        public override string ToString()
        {
            return "GamePreview: " + Version.ToString();
        }
    }
}
