/*
 * Tests DataAccess's connection counting and its search-table reading and finders. The constructor
 * stores search-table rows for languages 1031 and 1033 but builds an archive, from Family and Row,
 * only for 1031. Each test can then read the 1031 table and query articles, families and details
 * through SearchTable. The finder tests pass probe rows made by Search, and the existence tests
 * add or drop data to reach each case.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SearchTableWorks;
using Xunit;
using static DatabaseAccess.Tests.TestCatalogue;

namespace DatabaseAccess.Tests
{
    /// <summary>
    /// Connection handling and the search-table jobs, on a catalogue with two product types:
    /// "10-Downlights" (group 1, family Alpha: articles 101 and 102) and "20-Spots" (group 2,
    /// family Beta: article 103).
    /// </summary>
    public class SearchTableTests : IDisposable
    {
        private readonly TestCatalogue _catalogue = new TestCatalogue();
        private readonly DataAccess _access;

        public SearchTableTests()
        {
            // Language 1033 has a row but no archive, which the existence test relies on.
            _catalogue.Execute("INSERT INTO SearchTable VALUES (101, 1031), (102, 1031), (103, 1031), (101, 1033);");
            _catalogue.AddSearchTableZip(1031,
                Family(101, "10-Downlights", 1, "Alpha", 11, "Alpha 1") +
                Row(101, "Light", "LightDistributionClassification", "Id", 501, 0) +
                Row(101, "Light", "ProductSheet", "Id", 601, 0) +
                Row(101, "Light", "ProductPictures", "Id", 701, 0) +
                Row(101, "Light", "AdditionalPictures", "Id", 702, 0) +
                Row(101, "Text", "TextString", "Value", "LED 10 W", 0) +
                Row(101, "Light", "FacetsProductData", "Value", "Power: 10 W", 0) +
                Row(101, "FreeFormat", "TextString", "NumericValue", 25, 0) +
                Family(102, "10-Downlights", 1, "Alpha", 11, "Alpha 2") +
                Row(102, "Text", "TextString", "Value", "", 0) +
                Row(102, "FreeFormat", "TextString", "NumericValue", "2.5", 0) +
                Family(103, "20-Spots", 2, "Beta", 12, "Beta 1"));
            _access = _catalogue.Open();
        }

        private static string Family(int article, string productType, int typeGroup, string family, int familyGroup, string name)
        {
            // Each article gets four rows. The product type goes under Application with the type
            // group as parent, and the family name goes under FreeFormat/Essentials and
            // ArticleNode/ProductNumber with the family group as parent. The article name goes
            // under Light/Essentials.
            return Row(article, "Application", "ProductNumber", "Value", productType, typeGroup) +
                Row(article, "FreeFormat", "Essentials", "Value", family, familyGroup) +
                Row(article, "ArticleNode", "ProductNumber", "Value", family, familyGroup) +
                Row(article, "Light", "Essentials", "Value", name, familyGroup);
        }

        private static SearchRow Search(ProductParts part, SearchCategories category, string value)
        {
            // Type and ParentID stay at their defaults.
            return new SearchRow { ProductPart = part, Category = category, Value = value };
        }

        public void Dispose()
        {
            _catalogue.Dispose();
        }

        [Fact]
        public void OnlyTheOuterOpenAndCloseReachTheCatalogue()
        {
            _access.OpenConnection();
            // Moving the file away shows whether the later calls open it again.
            File.Move(_catalogue.DatabasePath, _catalogue.DatabasePath + ".moved");

            // Nested opens and closes keep working on the connection that the outer open made.
            Assert.True(_access.IsStTableExists(1031));
            Assert.True(_access.IsStTableExists(1031));
            // Two nested calls still leave the count at 1.
            Assert.Equal(1, _access.Connections);

            // The last close released the file, so the next open reaches the missing file.
            _access.CloseConnection();
            // Unlike a failing query, a failed open comes out as an exception, and the count still
            // returns to 0.
            Assert.ThrowsAny<Exception>(() => _access.IsStTableExists(1031));
            Assert.Equal(0, _access.Connections);
        }

        [Fact]
        public void SearchTableExistsOnlyWithArchiveAndRows()
        {
            // This archive holds no rows, and language 1036 has no SearchTable rows either.
            _catalogue.AddSearchTableZip(1036, "");

            // The archive and the table rows are checked separately: 1033 has rows but no archive,
            // and 1036 has an archive but no rows.
            Assert.True(_access.IsStZipExists(1031));
            Assert.False(_access.IsStZipExists(1033));
            Assert.True(_access.IsStTableExists(1033));
            Assert.False(_access.IsStTableExists(1036));

            // IsStExists needs both, so only 1031 passes.
            Assert.True(_access.IsStExists(1031));
            Assert.False(_access.IsStExists(1033));
            Assert.False(_access.IsStExists(1036));
        }

        [Fact]
        public void IsStTableExistsIsFalseWhenTheQueryFails()
        {
            _catalogue.Execute("DROP TABLE SearchTable;");

            // A query on the dropped table yields false instead of throwing, and the connection is
            // released.
            Assert.False(_access.IsStTableExists(1031));
            Assert.Equal(0, _access.Connections);
        }

        [Fact]
        public void ReadSearchTableKeysTypedRowsByArticleAndRemovesTheXml()
        {
            // The file's numbers have a decimal point, whatever the culture that reads them.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // In de-DE a comma is the decimal separator, so the check on article 102's 2.5 only
            // passes if reading ignores the culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The finally block restores the culture even if reading fails.
            try
            {
                _access.ReadSearchTable(1031);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // The three articles of the 1031 archive become the keys.
            Assert.Equal(3, _access.SearchTable.Count);
            ArticleSchema article = _access.SearchTable[101];
            // Article 101 has its four Family rows plus seven of its own: 4 + 7 = 11.
            Assert.Equal(11, article.Count);
            Assert.All(article, row => Assert.Equal(101, row.ArticleNodeID));

            // The element name sets the type: Value gives String, Id gives Id with the number in
            // NodeID, and NumericValue gives Numeric.
            SearchRow text = article.Single(row => row.ProductPart == ProductParts.Text);
            Assert.Equal(CategoryType.String, text.Type);
            Assert.Equal("LED 10 W", text.GetStringValue());
            SearchRow ldc = article.Single(row => row.Category == SearchCategories.LightDistributionClassification);
            Assert.Equal(CategoryType.Id, ldc.Type);
            Assert.Equal(501, ldc.NodeID);
            SearchRow numeric = article.Single(row => row.ProductPart == ProductParts.FreeFormat && row.Category == SearchCategories.TextString);
            Assert.Equal(CategoryType.Numeric, numeric.Type);
            Assert.Equal(25, numeric.Numeric);
            // ParentId becomes ParentID, here type group 1 of the Application row.
            Assert.Equal(1, article.Single(row => row.ProductPart == ProductParts.Application).ParentID);
            Assert.Equal(2.5, _access.SearchTable[102].Single(row => row.Type == CategoryType.Numeric).Numeric);
            // An empty Value element is read as an empty string, not null.
            Assert.Equal(string.Empty, _access.SearchTable[102].Single(row => row.ProductPart == ProductParts.Text).Value);

            // The XML extracted for reading is deleted afterwards, while the archive stays.
            Assert.False(File.Exists(Path.Combine(_catalogue.Folder, "SearchTable(1031).xml")));
            Assert.True(File.Exists(Path.Combine(_catalogue.Folder, "SearchTable(1031).zip")));
        }

        [Fact]
        public void FindersWalkProductTypesFamiliesAndArticles()
        {
            _access.ReadSearchTable(1031);
            SearchTable table = _access.SearchTable;

            // Level 1: one entry per product type group.
            ArticleSchema types = table.FindNextLevelElements(Search(ProductParts.Application, SearchCategories.ProductNumber, null));
            Assert.Equal(new[] { "10-Downlights", "20-Spots" }, types.Select(row => row.Value).OrderBy(value => value));
            Assert.Equal(new[] { 1, 2 }, types.Select(row => row.ParentID).OrderBy(id => id));
            // Part of the type name, "Spots", is enough at this level, unlike the exact family
            // match below.
            Assert.Single(table.FindNextLevelElements(Search(ProductParts.Application, SearchCategories.ProductNumber, "Spots")));

            // Level 2: the articles of a product type, and their families once each.
            SearchRow downlights = Search(ProductParts.Application, SearchCategories.ProductNumber, "10-Downlights");
            // Filtering keeps the articles of that type and shares their ArticleSchema instances
            // instead of copying them.
            SearchTable filtered = table.FilterSearchTable(downlights);
            Assert.Equal(new[] { 101, 102 }, filtered.Items.Keys.OrderBy(id => id));
            Assert.Same(table[101], filtered[101]);
            // Articles 101 and 102 share family Alpha, which is returned once with family group 11
            // as its parent.
            SearchRow family = Assert.Single(table.FindFamilies(downlights));
            Assert.Equal("Alpha", family.Value);
            Assert.Equal(11, family.ParentID);

            // Product page: the articles of the family, matched by the exact family name.
            ArticleSchema articles = filtered.FindProductsInFamily(Search(ProductParts.ArticleNode, SearchCategories.ProductNumber, "Alpha"));
            // The returned rows hold each article's name from its Light/Essentials row.
            Assert.Equal(new[] { "101 Alpha 1", "102 Alpha 2" }, articles.Select(row => row.ArticleNodeID + " " + row.Value).OrderBy(text => text));
            Assert.Empty(filtered.FindProductsInFamily(Search(ProductParts.ArticleNode, SearchCategories.ProductNumber, "Alph")));
        }

        [Fact]
        public void MatchArticleComparesPartCategoryTypeAndParent()
        {
            _access.ReadSearchTable(1031);
            ArticleSchema article = _access.SearchTable[103];
            // The value "other" differs from the article's "Beta", yet the row still matches,
            // because part, category, type and parent are what count.
            SearchRow family = new SearchRow { ProductPart = ProductParts.FreeFormat, Category = SearchCategories.Essentials, Type = CategoryType.String, ParentID = 12, Value = "other" };

            Assert.True(_access.SearchTable.MatchArticle(article, family));
            // Family group 11 is not article 103's group 12.
            family.ParentID = 11;
            Assert.False(_access.SearchTable.MatchArticle(article, family));
            // An empty schema and null both give false rather than throwing.
            Assert.False(_access.SearchTable.MatchArticle(new ArticleSchema(), family));
            Assert.False(_access.SearchTable.MatchArticle(null, family));
        }

        [Fact]
        public void ArticleDetailsAndTheirAbsentCases()
        {
            _access.ReadSearchTable(1031);
            SearchTable table = _access.SearchTable;

            // Absent data gives 0 for ids and an empty string for texts, whether the article is
            // unknown (999) or lacks that row (102, 103).
            Assert.Equal(501, table.GetLdcId(101));
            Assert.Equal(0, table.GetLdcId(999));
            Assert.Equal(0, table.GetLdcId(102));
            // The description is the FacetsProductData value.
            Assert.Equal("Power: 10 W", table.GetDescriptionText(101));
            Assert.Equal(string.Empty, table.GetDescriptionText(102));
            // The ProductSheet, ProductPictures and AdditionalPictures rows supply these ids.
            Assert.Equal(601, table.GetAdditionalPdf(101));
            Assert.Equal(0, table.GetAdditionalPdf(102));
            Assert.Equal(0, table.GetAdditionalPdf(999));
            Assert.Equal(701, table.GetProductPicture(101));
            Assert.Equal(0, table.GetProductPicture(102));
            Assert.Equal(702, table.GetAdditionalPicture(101));
            Assert.Equal(0, table.GetAdditionalPicture(102));
            // The lamp info is the Text/TextString value.
            Assert.Equal("LED 10 W", table.GetLampInfo(101));
            Assert.Equal(string.Empty, table.GetLampInfo(999));
            Assert.Equal(string.Empty, table.GetLampInfo(103));
        }
    }
}
