using System;
using Microsoft.Xna.Framework;

namespace Yargis
{
    /// <summary>
    /// Used to signal a property to an editor to allow it to export.
    /// </summary>
    public class EditorExport
    {
        /// <summary>
        /// Creates a filter-less editor export.
        /// </summary>
        /// <param name="base64"></param>
        public EditorExport(string base64)
        {
            // Empty filter and extension mean the editor offers no file filter and no default
            // extension.
            DataBase64 = base64;
            Filter = string.Empty;
            DefaultExt = string.Empty;
        }

        /// <summary>
        /// Creates a new exporter.
        /// </summary>
        /// <param name="base64">Base64 string to export (use String.ToBase64)</param>
        /// <param name="filter">Filter to use. (*.xml for xml files)</param>
        /// <param name="defaultExt">Extension to use by default. (xml instead of .xml)</param>
        /// <exception cref="ArgumentNullException">If filter or defaultExt is null</exception>
        public EditorExport(string base64, string filter, string defaultExt)
        {
            // Only filter and extension are checked; a null base64 is allowed and makes HasData
            // false.
            if (filter == null)
                throw new ArgumentNullException("filter");
            if (defaultExt == null)
                throw new ArgumentNullException("defaultExt");
            DataBase64 = base64;
            Filter = filter;
            DefaultExt = defaultExt;
        }

        public string Filter { get; private set; }
        public string DefaultExt { get; private set; }
        public string DataBase64 { get; private set; }
        /// <summary>
        /// Decoded on every read, so each call returns a new array and throws if the string is not
        /// valid base64.
        /// </summary>
        public byte[] Data { get { return Convert.FromBase64String(DataBase64); } }
        public bool HasData { get { return DataBase64 != null; } }

        public override string ToString()
        {
            // With no data the editor is shown an empty string rather than the export label.
            if (!HasData)
                return string.Empty;

            return "Yargis.DataExport";
        }
    }
}
