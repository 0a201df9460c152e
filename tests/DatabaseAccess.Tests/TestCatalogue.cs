using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using DatabaseAccess;
using Microsoft.Data.Sqlite;

namespace DatabaseAccess.Tests
{
    /// <summary>
    /// A catalogue folder of the test's own: Catalogue.dxb made from Catalogue.sql and the rows the
    /// test adds, and the search-table archives beside it.
    /// </summary>
    sealed class TestCatalogue : IDisposable
    {
        public string Folder { get; private set; }
        public string DatabasePath { get; private set; }

        public TestCatalogue()
        {
            Folder = Path.Combine(Path.GetTempPath(), "catalogue-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            DatabasePath = Path.Combine(Folder, "Catalogue.dxb");
            Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Catalogue.sql")));
        }

        /// <summary>
        /// Runs SQL on the catalogue with the values bound to @p0, @p1, ...
        /// </summary>
        public void Execute(string sql, params object[] values)
        {
            using (var connection = new SqliteConnection("Data Source=" + DatabasePath + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        public void AddFile(int id, int parentNodeId, string fileName, string internalName, int nodeSubType, int languageId, byte[] content)
        {
            Execute("INSERT INTO Files VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6);", id, parentNodeId, fileName, internalName, nodeSubType, languageId, content);
        }

        /// <summary>
        /// Writes SearchTable(lcid).zip holding SearchTable(lcid).xml with the given rows.
        /// </summary>
        public void AddSearchTableZip(int lcid, string rows)
        {
            using (ZipArchive archive = ZipFile.Open(Path.Combine(Folder, "SearchTable(" + lcid + ").zip"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("SearchTable(" + lcid + ").xml").Open(), Encoding.UTF8))
                writer.Write("<?xml version=\"1.0\" standalone=\"yes\"?><DocumentElement>" + rows + "</DocumentElement>");
        }

        /// <summary>
        /// One search row; element is Value, NumericValue or Id.
        /// </summary>
        public static string Row(int article, string part, string category, string element, object value, int parentId)
        {
            return string.Format("<SearchTable><ArticleNodeId>{0}</ArticleNodeId><ProductPart>{1}</ProductPart><Category>{2}</Category><{3}>{4}</{3}><ParentId>{5}</ParentId></SearchTable>",
                article, part, category, element, value, parentId);
        }

        public DataAccess Open()
        {
            var access = new DataAccess();
            access.ReadDatabase(DatabasePath);
            return access;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
