/*
 * Extends a loadable file with play statistics, a last-modified timestamp and a preview, all held
 * as plain properties.
 */
using System;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;

namespace Yargis
{
    public class CachedLoadableFile : LoadableFile,IGameSerializable
    {
        private int plays;

        /// <summary>
        /// Plays starts at zero, and nothing in this type increments it.
        /// </summary>
        [DefaultValue(0)]
        public int Plays
        {
            get { return plays; }
            set { plays = value; }
        }

        private DateTime lastPlayed;

        public DateTime LastPlayed
        {
            get { return lastPlayed; }
            set { lastPlayed = value; }
        }

        private DateTime lastModified;

        public DateTime LastModified
        {
            get { return lastModified; }
            set { lastModified = value; }
        }

        GamePreview preview;
        public GamePreview Preview
        {
            get { return preview; }
            set { preview = value; }
        }

        public CachedLoadableFile()
            : base()
        {
            Plays = 0;
            // MinValue is the value held until a play is recorded.
            this.LastPlayed = DateTime.MinValue;
        }

        public void UpdateLastModified()
        {
            // Reads the file's last write time from disk in UTC; LastModified is not refreshed
            // again until this method runs.
            FileInfo info = new FileInfo(RawFileName);
            LastModified = info.GetSafeLastWriteTimeUtc();
        }

        #region IGameSerializable Members

        public void OnSerialize()
        {
        }

        public void OnDeserialize()
        {
        }

        #endregion
    }
}
