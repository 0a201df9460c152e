// Stand-in for the outside Structure library: the catalogue objects that DBA reads from the
// SQLite catalogue (Catalogue.sql), with the members that DatabaseAccess and ElviZo use.

using System;
using System.Collections.Generic;

namespace Structure
{
    /// <summary>
    /// A file stored in the catalogue, such as a picture, a datasheet or an LDT file.
    /// </summary>
    public class File
    {
        public int ID { get; set; }
        public string FileName { get; set; }
        public string InternalName { get; set; }
        public int NodeSubType { get; set; }
        public int LanguageID { get; set; }
        public byte[] BinaryContent { get; set; }
    }

    /// <summary>
    /// A catalogue node with the files stored below it.
    /// </summary>
    public class BasicFilesObject
    {
        public int ID { get; set; }
        public List<File> Files { get; set; }

        public BasicFilesObject()
        {
            Files = new List<File>();
        }
    }

    public class Article : BasicFilesObject
    {
        /// <summary>
        /// Light emitting surfaces; null until the article is read from a catalogue.
        /// </summary>
        public List<LEO> LEOList { get; internal set; }
    }

    public class Group
    {
        public int ID { get; set; }
        public File Picture1 { get; set; }
    }

    /// <summary>
    /// Light emitting object: a surface with its lamp data.
    /// </summary>
    public class LEO
    {
        public LightEmittingSurface LightEmittingSurface { get; set; }
        public List<LampData> LampDataOptionals { get; set; }
        public LampData LampData { get; set; }
    }

    public class LightEmittingSurface
    {
        public int ID { get; set; }
        public bool LampCanOverridePhotometry { get; set; }
        public File LDC { get; set; }
    }

    /// <summary>
    /// One lamp and equipment option of a surface; sorts by the equipment's SortNo.
    /// </summary>
    public class LampData : IComparable<LampData>
    {
        public Lamp Lamp { get; set; }
        public Equipment Equip { get; set; }
        public object Module { get; set; }

        public int CompareTo(LampData other)
        {
            return Equip.SortNo.CompareTo(other.Equip.SortNo);
        }
    }

    public class Lamp
    {
        public int ID { get; set; }
        public File PhotometryFile { get; set; }
    }

    public class Equipment
    {
        public int ID { get; set; }
        public int SortNo { get; set; }
        public bool LampCanOverridePhotometry { get; set; }
        public File PhotometryFile { get; set; }
    }

    public class LampGeometry
    {
        public int ID { get; set; }
    }

    public class Accessory
    {
        public int ID { get; set; }
    }

    public class Modification
    {
        public int ID { get; set; }
        public bool PhotometryIncomplete { get; set; }
    }

    public class ModificationCombi
    {
        public int ID { get; set; }
    }

    /// <summary>
    /// The texts of one node, one per language.
    /// </summary>
    public class LanguageDependentInformation
    {
        private readonly Dictionary<int, string> _contents = new Dictionary<int, string>();

        internal void SetContent(int languageId, string content)
        {
            _contents[languageId] = content;
        }

        /// <summary>
        /// The text of that language, or null.
        /// </summary>
        public string GetContent(int languageId)
        {
            string content;
            return _contents.TryGetValue(languageId, out content) ? content : null;
        }
    }
    public static class Helper
    {
        /// <summary>
        /// Writes the bytes to the path, replacing an existing file.
        /// </summary>
        public static void Bytes2File(byte[] bytes, string path)
        {
            System.IO.File.WriteAllBytes(path, bytes);
        }
    }
}
