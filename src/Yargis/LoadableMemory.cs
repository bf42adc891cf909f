/*
 * Keeps a level's contents as an in-memory string, so it can be read, streamed as UTF-8 bytes or
 * hashed without touching disk; the hash passed to the constructor stands until CalculateSHA
 * replaces it.
 */
using System.Text;
using System.IO;

namespace Yargis
{
    public class LoadableMemory : LoadableLevel
    {
        string data;


        public LoadableMemory(string fileName, string sha, string data)
            : base(fileName)
        {
            // The given hash is stored unchecked; LoadableLevel.Equals compares it directly
            // whenever both levels have one.
            SHASum = sha;
            RawData = data;
        }


        /// <summary>
        /// The in-memory data of this file.
        /// </summary>
        public string RawData
        {
            get { return data; }
            set { data = value; }
        }


        public override string GetData()
        {
            return RawData;
        }

        public override Stream GetDataStream()
        {
            // Each call encodes RawData into a new stream, so callers get independent positions.
            return new MemoryStream(Encoding.UTF8.GetBytes(RawData));
        }

        public override string CalculateSHA()
        {
            // Overwrites any hash passed to the constructor.
            SHASum = RawData.SHA1();
            return SHASum;
        }
    }
}
