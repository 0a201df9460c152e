/*
 * Tests DataAccess's catalogue-object lookups on a database built fresh for each test. Rows go in
 * by SQL and AddFile after the constructor has opened the DataAccess, so each read also shows that
 * later inserts are seen. The checks cover the objects found, the null, zero, empty or exception
 * results for absent data, which lookups cache their first result, and that Connections is back at
 * 0.
 */
using System;
using System.Linq;
using System.Text;
using Structure;
using Xunit;

namespace DatabaseAccess.Tests
{
    /// <summary>
    /// Catalogue objects, photometry and accessories, read through the stand-in DBA from a
    /// catalogue that the test writes.
    /// </summary>
    public class CatalogueObjectTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder. The field
        /// initializer runs before the constructor body, so Open already finds the schema.
        /// </summary>
        private readonly TestCatalogue _catalogue = new TestCatalogue();
        private readonly DataAccess _access;

        public CatalogueObjectTests()
        {
            _access = _catalogue.Open();
        }

        public void Dispose()
        {
            _catalogue.Dispose();
        }

        private static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        [Fact]
        public void ArticlesGroupsTextsAndFiles()
        {
            // Group 11 takes file 301 as its picture. Text 401 has entries for language 0 and
            // 1031, and the language-0 entry serves 1033, which has none.
            _catalogue.Execute("INSERT INTO Articles VALUES (201); INSERT INTO Groups VALUES (11, 301);" +
                "INSERT INTO LanguageTexts VALUES (401, 0, 'neutral'), (401, 1031, 'deutsch');");
            _catalogue.AddFile(301, 11, "group.png", "Picture", 1, 0, Bytes("group picture"));
            _catalogue.AddFile(302, 201, "sheet-en.pdf", "Datasheet", 28, 1033, Bytes("en"));
            _catalogue.AddFile(303, 201, "sheet-de.pdf", "Datasheet", 28, 1031, Bytes("de"));
            _catalogue.AddFile(304, 201, "sketch.pdf", "Datasheet", 27, 1031, Bytes("sketch"));

            // All three files come back in id order, whatever the language. Assert.Equal on
            // sequences also checks that order.
            Article article = _access.GetArticle(201, 1031);
            Assert.Equal(new[] { 302, 303, 304 }, article.Files.Select(file => file.ID));
            Assert.Null(_access.GetArticle(299, 1031));

            // The internal name matches in any case. For 1031 two files carry it, and 303 is the
            // one expected.
            Assert.Equal(303, _access.GetAdditionalFile(article, 1031, "DATASHEET").ID);
            Assert.Equal(302, _access.GetAdditionalFile(article, 1033, "datasheet").ID);
            // There is no file for 1036 and no fallback to another language, so the result is
            // null. The only Picture file belongs to group 11, not to the article.
            Assert.Null(_access.GetAdditionalFile(article, 1036, "Datasheet"));
            Assert.Null(_access.GetAdditionalFile(article, 1031, "Picture"));

            Assert.Equal("deutsch", _access.GetDescription(401, 1031));
            Assert.Equal("neutral", _access.GetDescription(401, 1033));
            // An unknown text id gives an empty string, not the null that the object lookups
            // return.
            Assert.Equal(string.Empty, _access.GetDescription(499, 1031));

            File picture = _access.GetFile(301);
            Assert.Equal("group.png", picture.FileName);
            Assert.Equal("group picture", Encoding.UTF8.GetString(picture.BinaryContent));
            Assert.Null(_access.GetFile(0));
            Assert.Null(_access.GetFile(399));
            // Each call released its connection.
            Assert.Equal(0, _access.Connections);
        }

        [Fact]
        public void GroupsAreCachedUntilClearCacheAndCachedNullsAreFetchedAgain()
        {
            _catalogue.Execute("INSERT INTO Groups VALUES (11, NULL);");

            Group group = _access.GetGroup(11, 1031);
            Assert.Null(group.Picture1);
            Assert.Same(group, _access.GetGroup(11, 1031));
            // ClearCache returns true and drops the cached group, so the next call builds a new
            // object.
            Assert.True(_access.ClearCache());
            Assert.NotSame(group, _access.GetGroup(11, 1031));

            // A missing group is not cached: once its row is inserted, it is found without
            // ClearCache, unlike GetModification below.
            Assert.Null(_access.GetGroup(12, 1031));
            _catalogue.Execute("INSERT INTO Groups VALUES (12, NULL);");
            Assert.Equal(12, _access.GetGroup(12, 1031).ID);
        }

        /// <summary>
        /// Article 201 offers equipment 1 (SortNo 0) and 2 (SortNo 1), each with a file; 202 has a
        /// lamp file but equipment without one; 203's surface allows no override; 204 has no
        /// surface.
        /// </summary>
        private void AddPhotometry()
        {
            _catalogue.Execute("INSERT INTO Articles VALUES (201), (202), (203), (204);" +
                "INSERT INTO LightEmittingSurfaces VALUES (1, 201, 1, 801), (2, 202, 1, 801), (3, 203, 0, 801);" +
                "INSERT INTO Lamps VALUES (1, 802), (2, NULL);" +
                "INSERT INTO Equipment VALUES (1, 0, 1, 803), (2, 1, 1, 804), (3, 0, 1, NULL);" +
                "INSERT INTO LampData VALUES (1, 1, 1, 0), (1, 2, 2, 0), (2, 1, 3, 1), (3, 1, 1, 1);");
            // Files 801 to 804 are the photometry of the surfaces, of lamp 1 and of equipment 1
            // and 2. Their contents are never read back.
            foreach (int id in new[] { 801, 802, 803, 804 })
                _catalogue.AddFile(id, 0, id + ".ldt", "", 0, 0, Bytes("ldt"));
        }

        [Fact]
        public void PhotometricFileComesFromEquipmentThenLampThenSurface()
        {
            AddPhotometry();

            // The file 803 of default equipment 1 wins over lamp file 802 and surface file 801.
            Assert.Equal(803, _access.GetPhotometricFile(_access.GetArticle(201, 0)).ID);
            // Equipment 3 has no file, so lamp 1's file 802 is used.
            Assert.Equal(802, _access.GetPhotometricFile(_access.GetArticle(202, 0)).ID);
            // Surface 3 forbids an override, so its own 801 wins even though lamp 1 and equipment
            // 1 have files.
            Assert.Equal(801, _access.GetPhotometricFile(_access.GetArticle(203, 0)).ID);
            // An article with no surface throws rather than returning null.
            Assert.Throws<NotSupportedException>(() => _access.GetPhotometricFile(_access.GetArticle(204, 0)));
            // An article that was not read from the catalogue has no data items.
            Assert.Null(_access.GetPhotometricFile(new Article()));
        }

        [Fact]
        public void EquipmentOfALampAndTheDefaultEquipment()
        {
            AddPhotometry();
            Article article = _access.GetArticle(201, 0);

            // Geometry id 2 finds equipment 2 among article 201's options; an id that matches none
            // gives null.
            Assert.Equal(2, _access.GetEquipmentFromLampGeometry(article, new LampGeometry { ID = 2 }).ID);
            Assert.Null(_access.GetEquipmentFromLampGeometry(article, new LampGeometry { ID = 9 }));

            LEO leo = article.LEOList.Single();
            _access.SetDefaultEquipment(article, 2);
            // Making equipment 2 the default moves it to the front, so the SortNos read 1, 0 and
            // its file 804 is used.
            Assert.Equal(new[] { 1, 0 }, leo.LampDataOptionals.Select(option => option.Equip.SortNo));
            Assert.Equal(804, _access.GetPhotometricFileInEquipment(leo).ID);

            // Equipment id 0 leaves the current default at SortNo 0.
            _access.SetDefaultEquipment(article, 0);
            Assert.Equal(804, _access.GetPhotometricFileInEquipment(leo).ID);
        }

        /// <summary>
        /// Combination 1 holds accessory 901 alone, combination 2 holds 901 and 902. Article 201
        /// has both with modifications 51 and 52; article 202 has combination 2 without one.
        /// </summary>
        private void AddAccessories()
        {
            _catalogue.Execute("INSERT INTO AccessoryCombinations VALUES (1, 901), (2, 901), (2, 902);" +
                "INSERT INTO ArticleAccessoryModifications VALUES (201, 1, 51), (201, 2, 52), (202, 2, NULL);" +
                "INSERT INTO Modifications VALUES (51, 0), (52, 1);" +
                "INSERT INTO Accessories VALUES (901), (902); INSERT INTO ModificationCombis VALUES (1);");
        }

        [Fact]
        public void AccessoriesCombinationsAndModifications()
        {
            AddAccessories();

            // Accessory 901 is in both combinations yet is listed once; the order is not asserted.
            Assert.Equal(new[] { 901, 902 }, _access.GetAccessoriesFromArticle(201).OrderBy(id => id));
            Assert.Equal(new[] { 51, 52 }, _access.GetAccessoryModificationIds(201, 901).OrderBy(id => id));
            // Article 202's NULL modification gives an empty list here and 0 in the single lookup
            // below.
            Assert.Empty(_access.GetAccessoryModificationIds(202, 901));
            Assert.Equal(52, _access.GetModificationId(201, 901, 2));
            Assert.Equal(0, _access.GetModificationId(202, 902, 2));
            Assert.Equal(new[] { 1, 2 }, _access.GetAccessoryCombiIds(201, 901).OrderBy(id => id));
            Assert.Equal(new[] { 901, 902 }, _access.GetAccessoriesInCombi(201, 2).OrderBy(id => id));
            // For article 201, modification 52 belongs to combination 2 and gives both
            // accessories, while 51 belongs to combination 1 and gives 901. Article 202 has no
            // modification 52.
            Assert.Equal(new[] { 901, 902 }, _access.GetAccessoriesFromModification(201, 52).OrderBy(id => id));
            Assert.Equal(new[] { 901 }, _access.GetAccessoriesFromModification(201, 51));
            Assert.Empty(_access.GetAccessoriesFromModification(202, 52));

            int modification;
            // Accessory 901 alone forms combination 1, so it is single, with modification 51.
            // Accessory 902 only comes together with 901, giving false and -1.
            Assert.True(_access.IsAccessorySingle(201, 901, out modification));
            Assert.Equal(51, modification);
            Assert.False(_access.IsAccessorySingle(201, 902, out modification));
            Assert.Equal(-1, modification);

            // Modification 51 is stored with 0 and counts as measured; 52 is stored with 1 and
            // does not. The flag argument selects the cache, as the next test shows.
            Assert.True(_access.IsModificationMeasured(51, true));
            Assert.False(_access.IsModificationMeasured(52, false));
            Assert.Equal(902, _access.GetAccessory(902, false).ID);
            Assert.Null(_access.GetAccessory(903, false));
            // Combination 2 has no ModificationCombis row, so the result is null.
            Assert.Equal(1, _access.GetModificationCombi(1, false).ID);
            Assert.Null(_access.GetModificationCombi(2, false));
            Assert.Equal(0, _access.Connections);
        }

        [Fact]
        public void CachedLookupsKeepTheirFirstResultUntilClearCache()
        {
            AddAccessories();

            Modification modification = _access.GetModification(51, true);
            Assert.Same(modification, _access.GetModification(51, true));
            // True returns the cached object, while false reads a new one.
            Assert.NotSame(modification, _access.GetModification(51, false));

            // A null is cached as well, while an uncached call sees the new row.
            Assert.Null(_access.GetModification(53, true));
            _catalogue.Execute("INSERT INTO Modifications VALUES (53, 0);");
            Assert.Null(_access.GetModification(53, true));
            Assert.NotNull(_access.GetModification(53, false));
            // After ClearCache, the cached lookup reaches row 53.
            _access.ClearCache();
            Assert.NotNull(_access.GetModification(53, true));

            // Accessories and modification combinations are cached the same way.
            Assert.Same(_access.GetAccessory(901, true), _access.GetAccessory(901, true));
            Assert.Same(_access.GetModificationCombi(1, true), _access.GetModificationCombi(1, true));
        }
    }
}
