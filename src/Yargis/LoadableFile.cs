using System.IO;

namespace Yargis
{
    /// <summary>
    /// Level data read from a file whose root directory is chosen by Location.
    /// </summary>
    public class LoadableFile : LoadableLevel
    {
        DataLocation loc;

        public LoadableFile()
            : base()
        {
        }

        public LoadableFile(LoadableFile toCopy)
            : base(toCopy)
        {
            Location = toCopy.Location;
        }

        /// <summary>
        /// Without a location, the file is taken to be relative to the content level path.
        /// </summary>
        public LoadableFile(string fileName)
            : this(fileName, DataLocation.Content)
        {
        }

        public LoadableFile(string fileName, DataLocation location)
            : base(fileName)
        {
            Location = location;
        }


        /// <summary>
        /// The DataLocation of this levelfile.
        /// </summary>
        public DataLocation Location
        {
            get { return loc; }
            set { loc = value; }
        }

        /// <summary>
        /// The file name of the level.
        /// If it's not fully qualified, it's relative to the target path.
        /// </summary>
        public string RawFileName
        {
            get
            {
                // FileName is checked on every read of this property, before any root is combined
                // with it.
                MiscUtils.ThrowOnIllegalPath(FileName);
                // This is a file with a specified location, so we need to append the root.
                if (Location == DataLocation.Storage)
                {
                    // Path.Combine returns FileName alone when it is already rooted, so an
                    // absolute FileName ignores the chosen root.
                    return Path.Combine(FileNames.StorageContainerPath, FileName);
                }
                else if (Location == DataLocation.Content)
                {
                    return Path.Combine(XEL.Xel.Assets.Content.RootDirectory,
                        FileNames.ContentLevelPath, FileName);
                }
                else if (Location == DataLocation.Cache)
                {
                    return Path.Combine(FileNames.LevelCachePath, FileName);
                }
                // This is a standalone file, so just return FileName.
                else
                {
                    // Any other Location uses FileName as given; a relative name is resolved
                    // against the process working directory.
                    return FileName;
                }
            }
        }

        /// <summary>
        /// The target file exists and is usable.
        /// </summary>
        public bool Exists
        {
            get
            {
                FileInfo info = new FileInfo(RawFileName);
                return info.Exists;
            }
        }

        public override string GetData()
        {
            // Disposing the reader also closes the stream from GetDataStream.
            using (StreamReader reader = new StreamReader(GetDataStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public override Stream GetDataStream()
        {
            // The caller owns the returned stream and must dispose it. FileShare.Read lets other
            // readers open the file while it is held.
            return new FileStream(RawFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public override string CalculateSHA()
        {
            using (Stream s = GetDataStream())
            {
                // The hash is cached in SHASum, so later equality tests use it even if the file
                // changes on disk.
                SHASum = s.SHA1();
                return SHASum;
            }
        }
    }
}
