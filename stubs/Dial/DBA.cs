// Stand-in for the outside Dial.Data.OleDatabases accessor. The catalogue is a SQLite database
// (schema: Catalogue.sql) read through Microsoft.Data.Sqlite; the cache settings are kept as set,
// no cache is rebuilt.

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Structure;
using File = Structure.File;
using Group = Structure.Group;

namespace Dial.Data.OleDatabases
{
    /// <summary>
    /// A named query parameter; the stand-in binds it by its position.
    /// </summary>
    public class OleDatabaseCommandParameter
    {
        public string Name { get; private set; }
        public OleDbType Type { get; private set; }
        public object Value { get; private set; }

        public OleDatabaseCommandParameter(string name, OleDbType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }
    }

    public class OleDatabaseCommandParameterCollection<T> : List<T> where T : OleDatabaseCommandParameter
    {
    }

    public class DBA
    {
        public enum CacheStrategy
        {
            LessUsed
        }

        private readonly string _path;
        private SqliteConnection _connection;

        public bool UseCatalogueCache { get; set; }
        public int ArticleCacheLimit { get; set; }
        public CacheStrategy ArticleCacheStrategy { get; set; }
        public int ItemCacheLimit { get; set; }
        public CacheStrategy ItemCacheStrategy { get; set; }

        public DBA(string path)
        {
            _path = path;
        }

        #region connection handling

        /// <summary>
        /// Opens the catalogue read-only, so a missing file fails here.
        /// </summary>
        public void OpenDBConnection()
        {
            _connection = Open();
        }

        public void CloseDBConnection()
        {
            if (_connection != null)
                _connection.Dispose();
            _connection = null;
        }

        private SqliteConnection Open()
        {
            // Without pooling, a close really releases the file and every open really reaches it.
            var builder = new SqliteConnectionStringBuilder { DataSource = _path, Mode = SqliteOpenMode.ReadOnly, Pooling = false };
            var connection = new SqliteConnection(builder.ToString());
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Runs the query on the open connection, or on one opened for this call only. Values are
        /// bound to @p0, @p1, ... by position.
        /// </summary>
        private DataTable Query(string sql, params object[] values)
        {
            SqliteConnection connection = _connection ?? Open();
            try
            {
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                        command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);

                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        var table = new DataTable();
                        for (int i = 0; i < reader.FieldCount; i++)
                            table.Columns.Add(reader.GetName(i), typeof(object));
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            table.Rows.Add(row);
                        }
                        return table;
                    }
                }
            }
            finally
            {
                if (connection != _connection)
                    connection.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Runs the SQL as written, except that each [...] placeholder becomes a parameter bound by
        /// position from the collection, and SELECT TOP n becomes LIMIT n.
        /// </summary>
        public DataTable ExecuteDBQuery(string query, OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters, bool useCache)
        {
            int index = 0;
            string sql = Regex.Replace(query, @"\[[^\]]*\]", match => "@p" + index++);
            Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = "SELECT " + sql.Substring(top.Length).TrimEnd(' ', ';') + " LIMIT " + top.Groups[1].Value + ";";

            return Query(sql, parameters.Select(parameter => parameter.Value).ToArray());
        }

        #region catalogue objects

        // The flags of the original readers choose its caches and whether file content is loaded;
        // this stand-in has no cache and always reads the rows with their content.

        public File GetFile(int id, bool loadContent, bool useCache)
        {
            DataTable table = Query("SELECT * FROM Files WHERE ID = @p0;", id);
            return table.Rows.Count == 0 ? null : ReadFile(table.Rows[0]);
        }

        private static File ReadFile(DataRow row)
        {
            return new File
            {
                ID = Convert.ToInt32(row["ID"]),
                FileName = row["FileName"] as string,
                InternalName = row["InternalName"] as string,
                NodeSubType = Convert.ToInt32(row["NodeSubType"]),
                LanguageID = Convert.ToInt32(row["LanguageId"]),
                BinaryContent = row["Content"] as byte[]
            };
        }

        /// <summary>
        /// The file that a nullable file id column points at, or null.
        /// </summary>
        private File GetFile(object id)
        {
            return id == DBNull.Value ? null : GetFile(Convert.ToInt32(id), true, false);
        }

        public Group GetGroupUsingFileCache(int id, int languageId, bool useCache)
        {
            DataTable table = Query("SELECT Picture1FileId FROM Groups WHERE ID = @p0;", id);
            if (table.Rows.Count == 0) return null;

            return new Group { ID = id, Picture1 = GetFile(table.Rows[0]["Picture1FileId"]) };
        }

        /// <summary>
        /// The texts of the node in every language, or in that language only when it is not 0;
        /// null when there is none.
        /// </summary>
        public LanguageDependentInformation GetLanguageDependentInformation(int id, int languageId, bool useCache)
        {
            DataTable table = Query("SELECT LanguageId, Text FROM LanguageTexts WHERE ID = @p0 AND (@p1 = 0 OR LanguageId = @p1);", id, languageId);
            if (table.Rows.Count == 0) return null;

            var information = new LanguageDependentInformation();
            foreach (DataRow row in table.Rows)
                information.SetContent(Convert.ToInt32(row["LanguageId"]), row["Text"] as string);
            return information;
        }

        /// <summary>
        /// The article with its files and light emitting surfaces, each with its lamp data options
        /// and selected lamp data; lamps and equipment are shared within the article. Needs no
        /// open connection; the texts of the language are not part of it here.
        /// </summary>
        public Article GetLuminaireUsingFileCache(int id, int languageId)
        {
            if (Query("SELECT ID FROM Articles WHERE ID = @p0;", id).Rows.Count == 0) return null;

            var article = new Article { ID = id, LEOList = new List<LEO>() };
            foreach (DataRow row in Query("SELECT * FROM Files WHERE ParentNodeId = @p0 ORDER BY ID;", id).Rows)
                article.Files.Add(ReadFile(row));

            var lamps = new Dictionary<int, Lamp>();
            var equipments = new Dictionary<int, Equipment>();
            foreach (DataRow surfaceRow in Query("SELECT * FROM LightEmittingSurfaces WHERE ArticleNodeId = @p0 ORDER BY ID;", id).Rows)
            {
                var leo = new LEO
                {
                    LightEmittingSurface = new LightEmittingSurface
                    {
                        ID = Convert.ToInt32(surfaceRow["ID"]),
                        LampCanOverridePhotometry = Convert.ToBoolean(surfaceRow["LampCanOverridePhotometry"]),
                        LDC = GetFile(surfaceRow["LdcFileId"])
                    },
                    LampDataOptionals = new List<LampData>()
                };
                foreach (DataRow row in Query("SELECT * FROM LampData WHERE SurfaceId = @p0 ORDER BY rowid;", leo.LightEmittingSurface.ID).Rows)
                {
                    var lampData = new LampData
                    {
                        Lamp = GetLamp(Convert.ToInt32(row["LampId"]), lamps),
                        Equip = GetEquipment(Convert.ToInt32(row["EquipmentId"]), equipments)
                    };
                    leo.LampDataOptionals.Add(lampData);
                    if (Convert.ToBoolean(row["Selected"]))
                        leo.LampData = lampData;
                }
                article.LEOList.Add(leo);
            }
            return article;
        }

        private Lamp GetLamp(int id, Dictionary<int, Lamp> lamps)
        {
            if (!lamps.ContainsKey(id))
            {
                DataTable table = Query("SELECT PhotometryFileId FROM Lamps WHERE ID = @p0;", id);
                lamps[id] = table.Rows.Count == 0 ? null : new Lamp { ID = id, PhotometryFile = GetFile(table.Rows[0]["PhotometryFileId"]) };
            }
            return lamps[id];
        }

        private Equipment GetEquipment(int id, Dictionary<int, Equipment> equipments)
        {
            if (!equipments.ContainsKey(id))
            {
                DataTable table = Query("SELECT * FROM Equipment WHERE ID = @p0;", id);
                equipments[id] = table.Rows.Count == 0 ? null : new Equipment
                {
                    ID = id,
                    SortNo = Convert.ToInt32(table.Rows[0]["SortNo"]),
                    LampCanOverridePhotometry = Convert.ToBoolean(table.Rows[0]["LampCanOverridePhotometry"]),
                    PhotometryFile = GetFile(table.Rows[0]["PhotometryFileId"])
                };
            }
            return equipments[id];
        }

        public Modification GetModification(int id, bool useCache)
        {
            DataTable table = Query("SELECT PhotometryIncomplete FROM Modifications WHERE ID = @p0;", id);
            if (table.Rows.Count == 0) return null;

            return new Modification { ID = id, PhotometryIncomplete = Convert.ToBoolean(table.Rows[0]["PhotometryIncomplete"]) };
        }

        public ModificationCombi GetModificationCombi(int id, bool useCache)
        {
            return Query("SELECT ID FROM ModificationCombis WHERE ID = @p0;", id).Rows.Count == 0 ? null : new ModificationCombi { ID = id };
        }

        public Accessory GetAccessory(int id, bool useCache)
        {
            return Query("SELECT ID FROM Accessories WHERE ID = @p0;", id).Rows.Count == 0 ? null : new Accessory { ID = id };
        }

        #endregion
    }
}
