/*
 * Helpers for the working directory, path checks, DPSF camera matrices, small string and time
 * conversions, and bulk loading of every asset under a content folder. The two folder loaders
 * differ in key format and duplicate handling: one uses backslash keys and overwrites, the other
 * uses forward-slash keys and throws. Both load through LoadOrReadTexture, which falls back to raw
 * image files for Texture2D and returns default(T) when loading fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using DPSF;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XEL;

namespace Yargis
{
    public static class MiscUtils
    {
        public static void SetCurrentDirectory()
        {
            // Relative paths then resolve against the folder of the running executable.
            Directory.SetCurrentDirectory(new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName);
        }

        #region FilenameHandling
        public static void ThrowOnIllegalPath(string path)
        {
            // A plain substring test: a path containing "..", "#%" or "%/" anywhere throws
            // IOException, and a null path throws NullReferenceException.
            if (path.Contains("..") ||
                path.Contains("#%") ||
                path.Contains(@"%/"))
                throw new IOException("We don't support parent traversal in paths.");
        }
        #endregion

        #region DPSF
        public static void SetViewProjectionMatrices(this IDPSFParticleSystem ps, Matrix view, Matrix projection)
        {
            ps.View = view;
            ps.Projection = projection;
        }
        public static void SetViewProjectionMatricesForAllParticleSystems( this ParticleSystemManager psm, Matrix view, Matrix projection )
        {
            for (int i = 0; i < psm.ParticleSystems.Count; i++)
            {
                psm.ParticleSystems[i].SetViewProjectionMatrices(view, projection);
            }
        }
        #endregion

        #region MiscDataConversion
        public static string EncodeString(this MemoryStream ms)
        {
            // ToArray copies the whole stream regardless of Position, so the result does not
            // depend on earlier reads.
            return Encoding.UTF8.GetString(ms.ToArray());
        }
        public static string StringMinSec(this TimeSpan time)
        {
            // Minutes come from TotalMinutes, so hours are folded in: 1 h 2 min 5 s gives "62:05".
            return String.Format("{0:00}:{1:00}", Math.Floor(time.TotalMinutes), time.Seconds);
        }
        public static string StringMinSec(this TimeSpan? time)
        {
            // A null time gives an empty string.
            string s = string.Empty;
            if (time.HasValue)
                s = StringMinSec(time.Value);
            return s;
        }
        /// <summary>
        /// "5" gives 5 minutes, "5:07" gives 5 min 7 s, and ":30" gives 30 s. Non-numeric parts
        /// and more than one colon give null, and "1:90" carries over to 2:30.
        /// </summary>
        public static TimeSpan? ParseTimeSpanMMSS(string text)
        {
            if ( string.IsNullOrWhiteSpace( text ) )
                return null;

            string[] vals = text.Split(new char[] { ':' });

            // Check that we have MM or MM:SS
            if (vals.Length != 2 && vals.Length != 1)
                return null;

            int mm = 0; int ss = 0;

            // A blank or whitespace-only minutes part counts as 0, which is what lets ":30" parse.
            if (!String.IsNullOrEmpty(vals[0].Trim()) && !int.TryParse(vals[0], out mm))
                return null;

            // An empty seconds part, as in "5:", leaves the seconds at 0.
            if (vals.Length > 1 && vals[1].Length > 0 && !int.TryParse(vals[1], out ss))
                return null;

            return new TimeSpan( 0, mm, ss );
        }
        #endregion
        #region ContentExtensions
        public static Dictionary< string, T > LoadFileTreeUnpreservePath<T>( this ContentManager contentManager, Game game, string contentFolder)
        {
            Dictionary<string, T> files = new Dictionary<string, T>();
            DirectoryInfo dir = new DirectoryInfo( Path.Combine(contentManager.RootDirectory, contentFolder) );
            if (!dir.Exists)
                throw new DirectoryNotFoundException();
            recursiveLoadFilesUnpreservePath<T>(contentManager, game, files, dir, String.Empty, contentFolder);
            return files;
        }

        static void recursiveLoadFilesUnpreservePath<T>(this ContentManager content, Game game, Dictionary<string, T> files, DirectoryInfo dir, string keyPrefix, string contentPath)
        {
            foreach (FileInfo file in dir.GetFiles())
            {
                string baseName = Path.GetFileNameWithoutExtension(file.Name);
                T resource = LoadOrReadTexture<T>(content, game, file, contentPath + @"\" + baseName);
                // Files that fail to load are skipped. The indexer lets a later file with the same
                // base name, such as a.png and a.xnb, replace the earlier entry.
                if (resource != null)
                    files[keyPrefix + baseName] = resource;
            }

            foreach (DirectoryInfo subdir in dir.GetDirectories())
            {
                recursiveLoadFilesUnpreservePath<T>(content, game, files, subdir, keyPrefix + subdir.Name + @"\", contentPath + @"\" + subdir.Name);
            }
        }


        public static T LoadOrReadTexture<T>(this ContentManager contentManager, Game game, FileInfo file, string path)
        {
            try
            {
                // The asset name has no extension, so ContentManager.Load is tried first for every
                // file, and any exception falls through to the fallback.
                return contentManager.Load<T>(path);
            }
            catch
            {
                // Only Texture2D has a fallback, which decodes the file directly with
                // Texture2D.FromStream; other types, or a failed decode, return default(T).
                if (typeof(T) == typeof(Texture2D))
                {
                    try
                    {
                        using (FileStream fSt = file.OpenRead())
                        {
                            return (T)Convert.ChangeType(Texture2D.FromStream(game.GraphicsDevice, fSt), typeof(T));
                        }
                    }
                    catch { }
                }
            }

            return default(T);
        }

        public static Dictionary<string, T> LoadFileTreePreservePath<T>(this ContentManager content, Game game, string contentFolder)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(content.RootDirectory, contentFolder));
            if (!dir.Exists)
                throw new DirectoryNotFoundException();

            return recursiveLoadFilesPreservePath<T>(content, game, dir, contentFolder, string.Empty);
        }

        static Dictionary<string, T> recursiveLoadFilesPreservePath<T>(ContentManager content, Game game, DirectoryInfo dir, string contentPath, string keyPath)
        {
            Dictionary<string, T> result = new Dictionary<string, T>();
            FileInfo[] files = dir.GetFiles();
            DirectoryInfo[] subDirs = dir.GetDirectories();

            String
                basePath = contentPath + @"/",
                baseKeyPath = keyPath + (!String.IsNullOrEmpty(keyPath) ? @"/" : String.Empty);

            foreach (FileInfo file in files)
            {
                String
                    path = basePath + Path.GetFileNameWithoutExtension(file.Name),
                    key = baseKeyPath + Path.GetFileNameWithoutExtension(file.Name);

                path = ConvertFileNameSlashes(path);
                key = ConvertFileNameSlashes(key);

                var resource = LoadOrReadTexture<T>(content, game, file, path);
                if (resource != null)
                    result.Add(key, resource);
            }

            foreach (DirectoryInfo subdir in subDirs)
            {
                string
                    subContentPath = basePath + subdir.Name,
                    subKeyPath = baseKeyPath + subdir.Name;
                var dict = recursiveLoadFilesPreservePath<T>(content, game, subdir, subContentPath, subKeyPath);
                foreach (var newItem in dict)
                {
                    // Add throws ArgumentException if two files map to the same key, for example
                    // a.png and a.xnb in one folder.
                    result.Add(newItem.Key, newItem.Value);
                }
            }
            return result;
        }

        public static string ConvertFileNameSlashes(string s)
        {
            return s.Replace('\\', '/');
        }
        #endregion
        #region OtherCrap
        /// <summary>
        /// Wraps a single value as a lazy one-item sequence.
        /// </summary>
        public static IEnumerable<T> ObjectAsEnumerable<T>( T o ) { yield return o; }
        #endregion
    }
}
