/*
 * Gives the plugin one shared gateway to a luminaire catalogue database and to the per-language
 * search tables stored beside it. GetInstance builds that instance once, and ReadDatabase must run
 * before any query because every database call goes through the DBA object it creates. Query
 * methods wrap their work in OpenConnection and CloseConnection, which share a counter so that
 * nested calls use a single open connection. Groups, accessories, modifications and modification
 * combinations are cached by ID until ClearCache. Photometric lookups walk an article's data items
 * and try the equipment file first, then the lamp file, then the surface's own file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Data.OleDb;
using Dial.Data.OleDatabases;
using Structure;
using ZipDeCompressor;
using Dial.Dialux.LuminaireData.LuminaireDataTools;
using File = Structure.File;

namespace DatabaseAccess
{
    public partial class DataAccess
    {
        #region singleton

        /// <summary>
        /// Stays null until the first GetInstance call; after that, every call returns this same
        /// object.
        /// </summary>
        private static DataAccess _instance;

        public static DataAccess GetInstance()
        {
            if (_instance != null) return _instance;

            // FilePath is later set to this path, so the search-table zips are looked up in this
            // same folder.
            string readFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DIALux Plugins\ElviZo\Catalogue.dxb");
            _instance = new DataAccess();
            // ReadDatabase runs right after construction, so the returned instance already has its
            // DBA set up. No connection is opened yet.
            _instance.ReadDatabase(readFile);

            return _instance;
        }

        #endregion

        #region SearchTable stuff

        /// <summary>
        /// Format patterns filled with a language ID. For example, 1031 gives SearchTable(1031).zip
        /// and SearchTable(1031).xml, both in the catalogue's directory.
        /// </summary>
        private const string SearchZipFile = "SearchTable({0}).zip";
        private const string SearchXmlFile = "SearchTable({0}).xml";

        /// <summary>
        /// Search rows grouped by article node ID, with each key holding an ArticleSchema list. It
        /// starts empty and is filled by ReadSearchTable.
        /// </summary>
        public SearchTable SearchTable { get; set; }

        #endregion

        #region connection handling

        /// <summary>
        /// Number of callers currently holding the connection open. The database connection is
        /// opened when this count rises from zero or below, and closed when it falls back to zero
        /// or below.
        /// </summary>
        public int Connections { get; private set; }

        public DBA DBA { get; private set; }
        public string FilePath { get; private set; }

        /// <summary>
        /// DBA and FilePath stay null until ReadDatabase is called, so that call has to come before
        /// any query or file check.
        /// </summary>
        public DataAccess()
        {
            SearchTable = new SearchTable();
        }

        /// <summary>
        /// Creates a new DBA for the given file and sets its caches: up to 100 articles and 1000
        /// items, both with the LessUsed strategy. Calling it again replaces the DBA; Connections
        /// is not reset.
        /// </summary>
        public void ReadDatabase(string path)
        {
            DBA = new DBA(path);
            DBA.UseCatalogueCache = true;
            DBA.ArticleCacheLimit = 100;
            DBA.ArticleCacheStrategy = DBA.CacheStrategy.LessUsed;
            DBA.ItemCacheLimit = 1000;
            DBA.ItemCacheStrategy = DBA.CacheStrategy.LessUsed;
            FilePath = path;
        }

        #region open/close

        /// <summary>
        /// Example of nesting: a caller opens (0→1) and the database connection opens. GetGroup
        /// then opens (1→2) and closes (2→1) without touching the connection, and it stays open
        /// until the caller's own close.
        /// </summary>
        public void OpenConnection()
        {
            if (Connections <= 0)
            {
                DBA.OpenDBConnection();
            }
            Connections++;
        }

        /// <summary>
        /// Each call must pair with an earlier OpenConnection. Because both tests use &lt;= 0, a
        /// counter pushed below zero still reopens the connection on the next OpenConnection.
        /// </summary>
        public void CloseConnection()
        {
            Connections--;
            if (Connections <= 0)
            {
                DBA.CloseDBConnection();
            }
        }
        #endregion

        #endregion

        #region File Handling

        /// <summary>
        /// Checks only that the zip exists next to the catalogue file. If FilePath is null or has
        /// no directory part, the answer is false.
        /// </summary>
        public bool IsStZipExists(int lcid)
        {
            string directoryName = Path.GetDirectoryName(FilePath);
            if (string.IsNullOrEmpty(directoryName)) return false;

            return System.IO.File.Exists(Path.Combine(directoryName, string.Format(SearchZipFile, lcid)));
        }

        public bool IsStTableExists(int lcid)
        {
            bool isExisting = false;
            OpenConnection();
            try
            {
                // Asks for at most one SearchTable row in the requested language; any row means
                // the table has data for that language.
                string query = "SELECT TOP 1 ArticleNodeId FROM SearchTable WHERE LanguageId = [LCID:];";
                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                // The language ID is passed as an integer parameter instead of being written into
                // the SQL text.
                parameters.Add(new OleDatabaseCommandParameter("LCID", OleDbType.Integer, lcid));
                DataTable table = DBA.ExecuteDBQuery(query, parameters, false);
                if (table != null && table.Rows != null && table.Rows.Count > 0)
                    isExisting = true;
            }
            catch
            {
                // Any exception from the query counts as "not existing". Because the catch
                // swallows it, the connection is still closed below.
                isExisting = false;
            }
            CloseConnection();
            return isExisting;
        }

        /// <summary>
        /// True only when both the zip file and database rows exist for the language. The zip is
        /// checked first, so no connection is opened when it is missing.
        /// </summary>
        public bool IsStExists(int lcid)
        {
            if (IsStZipExists(lcid) == false)
                return false;

            if (IsStTableExists(lcid) == false)
                return false;

            return true;
        }

        /// <summary>
        /// decompressiert die Zip-Datei mit dem angegebenen LCID
        /// importiert anschließend die entpackte xml-Datei
        /// </summary>
        /// <param name="lcid">LCID des SearchTables</param>
        public void ReadSearchTable(int lcid)
        {
            string dirName = Path.GetDirectoryName(FilePath);
            // Without a directory part in FilePath, nothing is read and the search table stays
            // unchanged.
            if (string.IsNullOrEmpty(dirName)) return;

            string readZipFile = Path.Combine(dirName, string.Format(SearchZipFile, lcid));
            string readXmlFile = Path.Combine(dirName, string.Format(SearchXmlFile, lcid));
                
            List<string> deCompressedFiles;
            // Extracts into the catalogue folder. The list of extracted files is kept so that they
            // can be removed once parsing is done.
            DeCompressor.DecompressToDirectory(readZipFile, dirName, out deCompressedFiles);

            // The XML is read from the same folder under the XML name pattern for this language.
            List<SearchRow> searchRows = XmlParser.ParseDocument(readXmlFile);

            // A new ArticleSchema is created the first time an ID appears. Rows are appended to
            // any existing list, so reading the same language twice, or several languages, adds to
            // what is already there.
            foreach (SearchRow row in searchRows)
            {
                if (!SearchTable.ContainsKey(row.ArticleNodeID))
                    SearchTable.Add(row.ArticleNodeID, new ArticleSchema());

                SearchTable[row.ArticleNodeID].Add(row);
            }

            // A file that cannot be deleted is left in place without raising an error.
            foreach (string fileName in deCompressedFiles)
            {
                try
                {
                    System.IO.File.Delete(fileName);
                }
                catch
                {
                }
            }
                
        }

        #endregion
        #region Caching

        /// <summary>
        /// Per-instance caches keyed by node ID. They have no size limit; only ClearCache empties
        /// them, by swapping in new dictionaries.
        /// </summary>
        Dictionary<int, Group> _groupCache = new Dictionary<int, Group>();
        Dictionary<int, Accessory> _accessoryCache = new Dictionary<int, Accessory>();
        Dictionary<int, Modification> _modificationCache = new Dictionary<int, Modification>();
        Dictionary<int, ModificationCombi> _modificationCombiCache = new Dictionary<int, ModificationCombi>();

        /// <summary>
        /// Cache löschen
        /// </summary>
        /// <returns>true wenn erfolgreich</returns>
        public bool ClearCache()
        {
            try
            {
                // Assigning fresh dictionaries empties all four caches at once. Objects already
                // handed out stay with their callers.
                _groupCache = new Dictionary<int, Group>();
                _accessoryCache = new Dictionary<int, Accessory>();
                _modificationCache = new Dictionary<int, Modification>();
                _modificationCombiCache = new Dictionary<int, ModificationCombi>();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        public Article GetArticle(int id, int langId)
        {
            // Goes straight to the DBA's file-cached luminaire lookup, without opening or closing
            // a connection here.
            return DBA.GetLuminaireUsingFileCache(id, langId);
        }

        /// <summary>
        /// Only the first successful fetch for an ID uses lang; later calls return the cached group
        /// whatever language is asked for. A cached null counts as a miss, so an ID that yields
        /// null is queried again on every call.
        /// </summary>
        public Group GetGroup(int id, int lang)
        {
            OpenConnection();
            if (!_groupCache.ContainsKey(id) || _groupCache[id] == null)
            {
                Group group = DBA.GetGroupUsingFileCache(id, lang, false);
                // Indexer assignment overwrites a cached null instead of throwing on an existing
                // key, unlike the Add calls in the other caches.
                _groupCache[id] = group;
            }
            CloseConnection();
            return _groupCache[id];
        }

        /// <summary>
        /// Reads the node's language-dependent record (second argument 0) and returns its content
        /// in lang. If that content is null or empty, it falls back to language 0. A missing record
        /// gives an empty string, and the connection is closed on both return paths.
        /// </summary>
        public string GetDescription(int id, int lang)
        {
            OpenConnection();
            LanguageDependentInformation description = DBA.GetLanguageDependentInformation(id, 0, false);

            if (description == null)
            {
                CloseConnection();
                return string.Empty;
            }
            string content = description.GetContent(lang);

            if (string.IsNullOrEmpty(content))
                content = description.GetContent(0);
            CloseConnection();
            return content;
        }

        /// <summary>
        /// Gibt die Datei mit dem entsprechenden internen Namen und der angegebenen Sprache aus
        /// </summary>
        /// <param name="art">Artikelknoten in dem Datei enthalten sein kann</param>
        /// <param name="langId">Sprache der Datei</param>
        /// <param name="internalName">Interner Name zur Identifizierung der Datei</param>
        /// <returns></returns>
        public Structure.File GetAdditionalFile(Structure.BasicFilesObject art, int langId, string internalName)
        {
            // Returns the first file whose NodeSubType is 28, whose LanguageID equals langId and
            // whose internal name matches ignoring case. Returns null when none matches.
            foreach (Structure.File file in art.Files)
            {
                if (file.NodeSubType == 28 && file.LanguageID == langId && file.InternalName.ToLower() == internalName.ToLower())
                {
                    return file;
                }
            }
            return null;
        }

        public File GetFile(int id)
        {
            // ID 0 returns null without opening a connection. The GetLightDist overloads pass that
            // null on as their own result.
            if (id == 0) return null;
            OpenConnection();
            File file = DBA.GetFile(id, true, false);
            CloseConnection();
            return file;
        }

        /// <summary>
        /// Loads the file by ID and renders it at the given size. A null file from GetFile gives
        /// null.
        /// </summary>
        public byte[] GetLightDist(int id, int size)
        {
            File file = GetFile(id);

            if (file == null) return null;

            return GetLightDist(file, size);
        }

        /// <summary>
        /// Same lookup as the overload above, but rendering uses the caller's settings object as
        /// given.
        /// </summary>
        public byte[] GetLightDist(int id, int size, PolarLdcSettings settings)
        {
            File file = GetFile(id);

            if (file == null) return null;

            return GetLightDist(file, settings);
        }

        public byte[] GetLightDist(File file, int size)
        {
            // Only Size is set; every other setting keeps its default.
            var settings = new PolarLdcSettings { Size = size };

            return GetLightDist(file, settings);
        }

        /// <summary>
        /// Loads the file's binary content into an Eulumdat reader, then hands the reader and
        /// settings to the graphics creator, which produces the returned bytes. file must not be
        /// null here.
        /// </summary>
        public byte[] GetLightDist(File file, PolarLdcSettings settings)
        {
            // Load eulumdat file
            var fileReader = new Eulumdat2Impl();
            LuminaireFileReader.LoadLuminaireStream(file.BinaryContent, fileReader);

            // Create LightDistribution
            return LuminaireGraphicsCreator.LoadPolarLdc(fileReader, settings);
        }

        /// <summary>
        /// Any exception from ULDEngine leaves an empty list, so the method returns null. If the
        /// article has exactly one data item and it holds no LEO, NotSupportedException is thrown.
        /// For each LEO, the equipment file is tried, then the lamp file, then the surface's own
        /// LDC.
        /// </summary>
        public File GetPhotometricFile(Article article)
        {
            List<DataItem> content;
            File file = null;
            try
            {
                //throws "Initialize information into ULDLuminaireDataGetterUsingDB instance using ReadLuminaire"
                content = ULDEngine.GetDataItems(article);
            }
            catch (Exception)
            {
                content = new List<DataItem>();
            }

            foreach (DataItem item in content)
            {
                if (content.Count == 1 && item.LEOList.Count == 0)
                {
                    throw new NotSupportedException("No light emitting surface found.");
                }
                foreach (Structure.LEO leo in item.LEOList)
                {
                    if (file == null)
                        file = GetPhotometricFileInEquipment(leo);

                    if (file == null)
                        file = GetPhotometricFileInLamp(leo);

                    if (file == null)
                        file = GetPhotometricFileLeo(leo);

                    // break ends only the LEO loop. Later data items still run, but every lookup
                    // is skipped because file is already set, so the first hit is kept.
                    if (file != null) break;

                }
            }
            return file;
        }

        /// <summary>
        /// Works only when the surface lets the lamp override photometry. The first entry of the
        /// sorted optional lamp data supplies the equipment, but a set LampData replaces that
        /// choice. That equipment must itself allow overriding and carry a photometry file;
        /// otherwise the result is null.
        /// </summary>
        public File GetPhotometricFileInEquipment(LEO leo)
        {
            File file = null;

            if (leo.LightEmittingSurface.LampCanOverridePhotometry)
            {
                Equipment equip = null;
                if (leo.LampDataOptionals != null)
                {
                    // Sort reorders the LEO's own list, so anyone reading LampDataOptionals later
                    // sees the new order.
                    leo.LampDataOptionals.Sort();
                    if (leo.LampDataOptionals.Count > 0)
                    {
                        equip = leo.LampDataOptionals[0].Equip;
                    }
                }

                if (leo.LampData != null)
                {
                    // Checked after the optionals, so an assigned LampData always wins over the
                    // first sorted option.
                    equip = leo.LampData.Equip;
                }

                if (equip != null && equip.LampCanOverridePhotometry && equip.PhotometryFile != null)
                {
                    file = equip.PhotometryFile;
                }
            }

            return file;
        }

        /// <summary>
        /// Chooses lamp data the same way as GetPhotometricFileInEquipment but returns the lamp's
        /// photometry file. The chosen entry's equipment must still allow overriding, and the lamp
        /// must exist and carry a file.
        /// </summary>
        public File GetPhotometricFileInLamp(LEO leo)
        {
            File file = null;

            if (leo.LightEmittingSurface.LampCanOverridePhotometry)
            {
                LampData lampData = null;
                if (leo.LampDataOptionals != null)
                {
                    leo.LampDataOptionals.Sort();
                    if (leo.LampDataOptionals.Count > 0)
                    {
                        lampData = leo.LampDataOptionals[0];
                    }
                }

                if (leo.LampData != null)
                {
                    lampData = leo.LampData;
                }

                if (lampData != null && lampData.Equip.LampCanOverridePhotometry && lampData.Lamp != null && lampData.Lamp.PhotometryFile != null)
                {
                    file = lampData.Lamp.PhotometryFile;
                }
            }

            return file;
        }

        /// <summary>
        /// Never returns a file. It throws NotSupportedException when the surface allows overriding
        /// and the lamp data has a module; otherwise it returns null.
        /// </summary>
        public File GetPhotometricFileInModule(LEO leo)
        {
            File file = null;

            if (leo.LightEmittingSurface.LampCanOverridePhotometry && leo.LampData != null && leo.LampData.Module != null)
            {
                throw new NotSupportedException();
            }

            return file;
        }

        /// <summary>
        /// Falls back to the light distribution file stored on the surface itself, giving null when
        /// there is none.
        /// </summary>
        public File GetPhotometricFileLeo(LEO leo)
        {
            File file = null;

            if (leo.LightEmittingSurface.LDC != null)
            {
                file = leo.LightEmittingSurface.LDC;
            }

            return file;
        }

        /// <summary>
        /// Scans every LEO whose surface allows overriding and keeps the equipment of lamp data
        /// whose lamp ID equals lampGeo.ID. A later match replaces an earlier one, and within one
        /// LEO a matching LampData beats the optionals because it is checked last. Returns null
        /// when nothing matches; data items that fail to load behave like an empty list.
        /// </summary>
        public Equipment GetEquipmentFromLampGeometry(Structure.Article article, LampGeometry lampGeo)
        {
            List<DataItem> content;
            Equipment equipment = null;
            try
            {
                //throws "Initialize information into ULDLuminaireDataGetterUsingDB instance using ReadLuminaire"
                content = ULDEngine.GetDataItems(article);
            }
            catch (Exception)
            {
                content = new List<DataItem>();
            }

            foreach (DataItem item in content)
            {
                if (content.Count == 1 && item.LEOList.Count == 0)
                {
                    throw new NotSupportedException("No light emitting surface found.");
                }
                foreach (Structure.LEO leo in item.LEOList)
                {
                    if (leo.LightEmittingSurface.LampCanOverridePhotometry)
                    {
                        if (leo.LampDataOptionals != null)
                        {
                            foreach (Structure.LampData lampData in leo.LampDataOptionals)
                            {
                                if (lampData.Lamp.ID == lampGeo.ID)
                                {
                                    equipment = lampData.Equip;
                                }
                            }
                        }

                        if (leo.LampData != null && (leo.LampData.Lamp.ID == lampGeo.ID)
                            )
                        {
                            equipment = leo.LampData.Equip;
                        }

                    }
                }
            }

            return equipment;
        }

        /// <summary>
        /// Makes one equipment the default by giving it SortNo 0 and every other equipment in the
        /// optional lamp data SortNo 1. Example: equipments 5 (SortNo 0) and 7 (SortNo 2) with
        /// equipmentId 7 end as 5→1 and 7→0. The changes are made on the objects ULDEngine returns.
        /// </summary>
        public void SetDefaultEquipment(Article article, int equipmentId)
        {
            List<DataItem> content;
            try
            {
                //throws "Initialize information into ULDLuminaireDataGetterUsingDB instance using ReadLuminaire"
                content = ULDEngine.GetDataItems(article);
            }
            catch (Exception)
            {
                content = new List<DataItem>();
            }

            foreach (DataItem item in content)
            {
                if (content.Count == 1 && item.LEOList.Count == 0)
                {
                    throw new NotSupportedException("No light emitting surface found.");
                }
                foreach (Structure.LEO leo in item.LEOList)
                {
                    foreach (Structure.LampData lampData in leo.LampDataOptionals)
                    {
                        // With equipmentId 0, entries already at SortNo 0 stay untouched. The rest
                        // get 1 unless their own ID is 0.
                        if (equipmentId == 0 && lampData.Equip.SortNo == 0)
                            continue;

                        if (lampData.Equip.ID == equipmentId)
                        {
                            lampData.Equip.SortNo = 0;
                        }
                        else
                        {
                            lampData.Equip.SortNo = 1;
                        }
                    }
                }
            }
        }

        #region Accessory/Modification Support

        /// <summary>
        /// With useCache, the first result for an ID is stored, even a null one, and later calls
        /// return it without a query. Without useCache, the DBA is asked every time and the cache
        /// is neither read nor written.
        /// </summary>
        public Modification GetModification(int modificationId, bool useCache)
        {
            OpenConnection();
            Modification modification;
            if (useCache)
            {
                if (!_modificationCache.ContainsKey(modificationId))
                {
                    Modification mod = DBA.GetModification(modificationId, false);
                    // Add cannot hit an existing key, because the ID was just found absent.
                    _modificationCache.Add(modificationId, mod);
                }
                modification = _modificationCache[modificationId];
            }
            else
            {
                modification = DBA.GetModification(modificationId, false);
            }
            CloseConnection();
            return modification;
        }

        /// <summary>
        /// Follows the same caching rule as GetModification, using the combination cache.
        /// </summary>
        public ModificationCombi GetModificationCombi(int combiId, bool useCache)
        {
            OpenConnection();
            ModificationCombi modificationCombi;

            if (useCache)
            {
                if (!_modificationCombiCache.ContainsKey(combiId))
                {
                    ModificationCombi combi = DBA.GetModificationCombi(combiId, false);
                    _modificationCombiCache.Add(combiId, combi);
                }
                modificationCombi = _modificationCombiCache[combiId];
            }
            else
            {
                modificationCombi = DBA.GetModificationCombi(combiId, false);
            }

            CloseConnection();
            return modificationCombi;
        }

        /// <summary>
        /// Follows the same caching rule as GetModification, using the accessory cache.
        /// </summary>
        public Accessory GetAccessory(int accessoryId, bool useCache)
        {
            OpenConnection();
            Accessory accessory;

            if (useCache)
            {
                if (!_accessoryCache.ContainsKey(accessoryId))
                {
                    Accessory acc = DBA.GetAccessory(accessoryId, false);
                    _accessoryCache.Add(accessoryId, acc);
                }
                accessory = _accessoryCache[accessoryId];
            }
            else
            {
                accessory = DBA.GetAccessory(accessoryId, false);
            }
            CloseConnection();

            return accessory;
        }

        /// <summary>
        /// Returns the distinct accessory node IDs linked to the article through any accessory
        /// combination.
        /// </summary>
        public List<int> GetAccessoriesFromArticle(int articleNodeId)
        {
            OpenConnection();

            const string query = "SELECT DISTINCT ArticleAccessoryModifications.ArticleNodeId, AccessoryCombinations.AccessoryNodeId " +
                        "FROM ArticleAccessoryModifications INNER JOIN AccessoryCombinations ON ArticleAccessoryModifications.AccessoryCombinationId = AccessoryCombinations.ID " +
                        "WHERE (((ArticleAccessoryModifications.ArticleNodeId)=[articleNodeId:]));";
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ArticleNodeId", OleDbType.Integer, articleNodeId));
            DataTable table = DBA.ExecuteDBQuery(query, parameters, false);
            var accessoryIds = new List<int>();
            // A null table and a table with no rows both give an empty list.
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    accessoryIds.Add(Convert.ToInt32(row["AccessoryNodeId"]));
                }
            }
            CloseConnection();
            return accessoryIds;
        }

        /// <summary>
        /// Lists the modification IDs recorded for this article on combinations that contain the
        /// accessory, leaving out rows with no modification. Duplicates stay, since the query has
        /// no DISTINCT.
        /// </summary>
        public List<int> GetAccessoryModificationIds(int articleNodeId, int accessoryNodeId)
        {
            OpenConnection();

            const string query = "SELECT ArticleAccessoryModifications.ModificationId FROM ArticleAccessoryModifications " +
                "INNER JOIN AccessoryCombinations ON ArticleAccessoryModifications.AccessoryCombinationId = AccessoryCombinations.ID " +
                "WHERE (((ArticleAccessoryModifications.ArticleNodeId)=[article]) AND ((AccessoryCombinations.AccessoryNodeId)=[accessory:]) AND ((ArticleAccessoryModifications.ModificationId) Is Not Null));";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("article", OleDbType.Integer, articleNodeId));
            parameters.Add(new OleDatabaseCommandParameter("accessory", OleDbType.Integer, accessoryNodeId));
            DataTable table = DBA.ExecuteDBQuery(query, parameters, false);
            var modIds = new List<int>();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    modIds.Add(Convert.ToInt32(row["ModificationId"]));
                }
            }
            CloseConnection();


            return modIds;
        }

        /// <summary>
        /// Looks up the modification for one exact article, accessory and combination triple. If
        /// several rows match, the first one is used; if none match, the result is 0.
        /// </summary>
        public int GetModificationId(int articleNodeId, int accessoryNodeId, int accessoryCombiId)
        {
            OpenConnection();

            const string query =
                "SELECT ArticleAccessoryModifications.ArticleNodeId, ArticleAccessoryModifications.ModificationId, AccessoryCombinations.AccessoryNodeId, ArticleAccessoryModifications.AccessoryCombinationId " +
                "FROM AccessoryCombinations INNER JOIN ArticleAccessoryModifications ON AccessoryCombinations.ID = ArticleAccessoryModifications.AccessoryCombinationId " +
                "WHERE (((ArticleAccessoryModifications.ArticleNodeId)=[article:]) AND ((ArticleAccessoryModifications.ModificationId) Is Not Null) AND ((AccessoryCombinations.AccessoryNodeId)=[accessory:]) AND ((ArticleAccessoryModifications.AccessoryCombinationId)=[combi:]));";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("article", OleDbType.Integer, articleNodeId));
            parameters.Add(new OleDatabaseCommandParameter("accessory", OleDbType.Integer, accessoryNodeId));
            parameters.Add(new OleDatabaseCommandParameter("combi", OleDbType.Integer, accessoryCombiId));
            DataTable table = DBA.ExecuteDBQuery(query, parameters, false);
            // Closing before the rows are read works because the results are already held in the
            // DataTable.
            CloseConnection();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                return Convert.ToInt32(table.Rows[0]["ModificationId"]);
            }

            return 0;
        }

        /// <summary>
        /// Works the other way round from the accessory lookups: it returns the distinct accessory
        /// node IDs whose combinations lead to the given modification on this article.
        /// </summary>
        public List<int> GetAccessoriesFromModification(int articleNodeId, int modificationNodeId)
        {
            OpenConnection();

            const string query = "SELECT DISTINCT AccessoryCombinations.AccessoryNodeId FROM ArticleAccessoryModifications " +
                "INNER JOIN AccessoryCombinations ON ArticleAccessoryModifications.AccessoryCombinationId = AccessoryCombinations.ID " +
                "WHERE (((ArticleAccessoryModifications.ArticleNodeId)=[article:]) AND ((ArticleAccessoryModifications.ModificationId)=[modification:]));";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("article", OleDbType.Integer, articleNodeId));
            parameters.Add(new OleDatabaseCommandParameter("modification", OleDbType.Integer, modificationNodeId));
            DataTable table = DBA.ExecuteDBQuery(query, parameters, false);
            var accessoryNodeIds = new List<int>();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    accessoryNodeIds.Add(Convert.ToInt32(row["AccessoryNodeId"]));
                }
            }
            CloseConnection();
            return accessoryNodeIds;
        }

        /// <summary>
        /// The subquery counts rows per combination ID and keeps only combinations with exactly one
        /// row, that is, a single accessory. If the article uses the accessory in such a
        /// combination, the result is true and the out value is the first matching row's
        /// ModificationId.
        /// </summary>
        public bool IsAccessorySingle(int articleNodeId, int accessoryNodeId, out int modificationNodeId)
        {
            OpenConnection();

            const string query = "SELECT Combis.CountAccessories, ArticleAccessoryModifications.ArticleNodeId, AccessoryCombinations.ID AS CombiID, AccessoryCombinations.AccessoryNodeId, ArticleAccessoryModifications.ModificationId " +
                "FROM (SELECT Count(ID) AS CountAccessories, ID FROM AccessoryCombinations GROUP BY ID)  AS Combis INNER JOIN (ArticleAccessoryModifications " +
                "INNER JOIN AccessoryCombinations ON ArticleAccessoryModifications.AccessoryCombinationId = AccessoryCombinations.ID) " +
                "ON Combis.ID = AccessoryCombinations.ID WHERE (((Combis.CountAccessories)=1) AND ((ArticleAccessoryModifications.ArticleNodeId)=[article:]) AND ((AccessoryCombinations.AccessoryNodeId)=[accessory]));";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("article", OleDbType.Integer, articleNodeId));
            parameters.Add(new OleDatabaseCommandParameter("accessory", OleDbType.Integer, accessoryNodeId));
            DataTable table = DBA.ExecuteDBQuery(query, parameters, false);
            bool isSingle = false;
            // Set before the result is checked, so the out parameter always has a value; -1 means
            // no single-accessory combination was found.
            modificationNodeId = -1;
            if (table != null && table.Rows != null && table.Rows.Count >= 1)
            {
                isSingle = true;
                modificationNodeId = Convert.ToInt32(table.Rows[0]["ModificationId"]);
            }
            CloseConnection();
            return isSingle;
        }

        /// <summary>
        /// True when the modification is not flagged as having incomplete photometry. It goes
        /// through GetModification, so the same cache rule applies.
        /// </summary>
        public bool IsModificationMeasured(int modificationId, bool useCache)
        {
            Modification modification = GetModification(modificationId, useCache);
            return !modification.PhotometryIncomplete;
        }

        /// <summary>
        /// Returns every combination ID on this article that includes the accessory, one entry per
        /// matching row.
        /// </summary>
        public List<int> GetAccessoryCombiIds(int articleNodeId, int accessoryNodeId)
        {
            OpenConnection();

            const string query = "SELECT ArticleAccessoryModifications.AccessoryCombinationId FROM ArticleAccessoryModifications INNER JOIN AccessoryCombinations ON ArticleAccessoryModifications.AccessoryCombinationId = AccessoryCombinations.ID " +
                                 "WHERE (((ArticleAccessoryModifications.ArticleNodeId)=[article:]) AND ((AccessoryCombinations.AccessoryNodeId)=[accessory:]));";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("article", OleDbType.Integer, articleNodeId));
            parameters.Add(new OleDatabaseCommandParameter("accessory", OleDbType.Integer, accessoryNodeId));
            DataTable table = DBA.ExecuteDBQuery(query, parameters, false);
            var combiIds = new List<int>();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    combiIds.Add(Convert.ToInt32(row["AccessoryCombinationId"]));
                }
            }
            CloseConnection();
            return combiIds;
        }
        /// <summary>
        /// Returns the accessory node IDs of one combination as used by this article; duplicates
        /// are kept.
        /// </summary>
        public List<int> GetAccessoriesInCombi(int articleNodeId, int combiId)
        {
            OpenConnection();

            const string query = "SELECT AccessoryCombinations.AccessoryNodeId FROM ArticleAccessoryModifications " +
                "INNER JOIN AccessoryCombinations ON ArticleAccessoryModifications.AccessoryCombinationId = AccessoryCombinations.ID " +
                "WHERE (((ArticleAccessoryModifications.ArticleNodeId)=[article:]) AND ((ArticleAccessoryModifications.AccessoryCombinationId)=[combi:]));";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("article", OleDbType.Integer, articleNodeId));
            parameters.Add(new OleDatabaseCommandParameter("combi", OleDbType.Integer, combiId));
            DataTable table = DBA.ExecuteDBQuery(query, parameters, false);
            var accessoryIds = new List<int>();
            if (table != null && table.Rows != null && table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    accessoryIds.Add(Convert.ToInt32(row["AccessoryNodeId"]));
                }
            }
            CloseConnection();
            return accessoryIds;
        }

        #endregion

        /// <summary>
        /// int.MinValue marks "not counted yet". Any real count, 0 included, is at least 0 and so
        /// is kept.
        /// </summary>
        private static int _articleCount = int.MinValue;

        /// <summary>
        /// Counts the distinct article node IDs in the shared instance's search table, and may
        /// create that instance through GetInstance. The count is taken once; calling this before
        /// ReadSearchTable keeps that earlier count, for example 0, for the rest of the run.
        /// </summary>
        public static int GetCountOfArticles()
        {
            if (_articleCount < 0)
            {
                _articleCount = GetInstance().SearchTable.Count;
            }
            return _articleCount;
        }
    }
}
