/*
 * Holds articles keyed by an int id, each an ArticleSchema of SearchRow entries, and answers
 * queries over them. Callers fill Items through Add or the indexer. The Find and Filter methods
 * scan every article for rows whose ProductPart, Category and Value match a given SearchRow. They
 * return either cloned rows, deduplicated by ParentID or ArticleNodeID, or a narrowed SearchTable.
 * The Get methods look up one article by key and read a NodeID or text from a row of a fixed part
 * and category, falling back to 0 or an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using SearchTableWorks;
using System;

namespace DatabaseAccess
{
    [Serializable]
    public class SearchTable 
    {
        /// <summary>
        /// Keys are the article node ids that the Get methods look up; the field is public, so
        /// Count and every query read whatever dictionary is assigned here.
        /// </summary>
        public IDictionary<int, ArticleSchema> Items;   // the dictionary (the key must be a unique wert)

        public int Count
        {
            get
            {
                return Items.Count;
            }
        }

        /// <summary>
        /// Reading a missing key gives null instead of throwing; writing overwrites an existing key
        /// or adds a new pair, so assignment never fails on a duplicate key.
        /// </summary>
        public ArticleSchema this[int idx]
        {
            get { if (this.ContainsKey(idx))
                      return Items[idx];
                      return null;}
            set {
                if (this.ContainsKey(idx))
                    Items[idx] = value;
                else                                                                                // this[n] = ArticleSchema Objekt
                    Items.Add(new KeyValuePair<int, ArticleSchema>(idx, value));                    // --> means like the this[] = value but with a new key
            }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>  
        public SearchTable()
        {
            Items = new Dictionary<int, ArticleSchema>();
        }


        /// <summary>
        /// Scans every key/value pair rather than using a hashed lookup; the result matches
        /// Items.ContainsKey.
        /// </summary>
        public bool ContainsKey(int n)
        {
            return (Items.Any(x => x.Key == n));
        }

        /// <summary>
        /// Fügt einen neue Zeile zur Tabelle hinzu.
        /// </summary>
        /// <param name="key">Der Zeilenschlüssel</param>
        /// <param name="values">Werte der neuen Zeile.</param>
        public void Add(int key, ArticleSchema values)
        {
            // Goes through the indexer, so adding an existing key replaces its article.
            this[key] = values;
        }

        public void Add(KeyValuePair<int, ArticleSchema> article)
        {
            this[article.Key] = article.Value;
        }

        /// <summary>
        /// Collects rows matching the parent's ProductPart and Category whose Value contains the
        /// parent's Value; a null or empty parent Value matches every such row. Only the first
        /// match per ParentID is kept, as a clone, so two articles each holding a match with
        /// ParentID 7 yield one row.
        /// </summary>
        public ArticleSchema FindNextLevelElements(SearchRow parent)
        {
            var temp = new Dictionary<int, SearchRow>();
            foreach (var article in Items)
            {
                IEnumerable<SearchRow> searchRows = article.Value.Where(x => x.ProductPart == parent.ProductPart).Where(x => x.Category == parent.Category)
                                                    .Where(x => string.IsNullOrEmpty(parent.Value) || x.Value.Contains(parent.Value));
                foreach (var searchRow in searchRows)
                {
                    if (!temp.ContainsKey(searchRow.ParentID))
                        temp.Add(searchRow.ParentID, searchRow.Clone());
                }
            }
            var result = new ArticleSchema();
            foreach (var searchRow in temp)
                result.Add(searchRow.Value);
            return result;
        }

        /// <summary>
        /// Returns a new table holding each article with at least one row matching the given row,
        /// by the same rules as FindNextLevelElements; the ArticleSchema objects are shared with
        /// this table, not cloned.
        /// </summary>
        public SearchTable FilterSearchTable(SearchRow row)
        {
            var result = new SearchTable();
            foreach (var article in Items)
            {
                IEnumerable<SearchRow> searchRows = article.Value.Where(x => x.ProductPart == row.ProductPart).Where(x => x.Category == row.Category)
                                                    .Where(x => string.IsNullOrEmpty(row.Value) || x.Value.Contains(row.Value));
                foreach (var searchRow in searchRows)
                {
                    // An article with several matching rows is reached once per row, so this check
                    // keeps it from being added twice.
                    if (!result.Items.Contains(article))
                        result.Items.Add(article);
                }
            }

            return result;
        }

        /// <summary>
        /// Works in two passes: first gathers the articles with a row matching the parent, keyed by
        /// article key, then from those takes the FreeFormat Essentials rows, keeping one clone per
        /// ParentID.
        /// </summary>
        public ArticleSchema FindFamilies(SearchRow parent)
        {
            IDictionary<int, ArticleSchema> temp = new Dictionary<int, ArticleSchema>();
            var result = new Dictionary<int, SearchRow>();
            foreach (var article in Items)
            {
                IEnumerable<SearchRow> searchRows = article.Value.Where(x => x.ProductPart == parent.ProductPart).Where(x => x.Category == parent.Category)
                                                    .Where(x => string.IsNullOrEmpty(parent.Value) || x.Value.Contains(parent.Value));
                foreach (var searchRow in searchRows)
                {
                    if (!temp.ContainsKey(article.Key))
                        temp.Add(article);
                }
            }

            foreach (var article in temp)
            {
                IEnumerable<SearchRow> searchRows = article.Value.Where(x => x.ProductPart == ProductParts.FreeFormat).Where(x => x.Category == SearchCategories.Essentials);

                foreach (var searchRow in searchRows)
                {
                    if (!result.ContainsKey(searchRow.ParentID))
                        result.Add(searchRow.ParentID, searchRow.Clone());
                }
            }
            var resultArticle = new ArticleSchema();
            foreach (var searchRow in result)
                resultArticle.Add(searchRow.Value);
            return resultArticle;
        }

        /// <summary>
        /// Unlike the other searches, Value must equal the parent's Value, not merely contain it.
        /// The ArticleNodeIDs of matching rows are gathered in first-seen order, then all articles
        /// are searched again for Light Essentials rows carrying each id, and clones of those rows
        /// are returned.
        /// </summary>
        public ArticleSchema FindProductsInFamily(SearchRow parent)
        {
            var nodeIds = new List<int>();
            var temp = new Dictionary<int, SearchRow>();
            foreach (var article in Items)
            {
                IEnumerable<SearchRow> searchRows = article.Value.Where(x => x.ProductPart == parent.ProductPart).Where(x => x.Category == parent.Category)
                                                    .Where(x => string.IsNullOrEmpty(parent.Value) || x.Value.Equals(parent.Value));
                foreach (SearchRow searchRow in searchRows)
                {
                    if (!nodeIds.Contains(searchRow.ArticleNodeID))
                        nodeIds.Add(searchRow.ArticleNodeID);
                }
            }

            foreach (int nodeId in nodeIds)
            {
                foreach (var article in Items)
                {
                    IEnumerable<SearchRow> searchRows = article.Value.Where(x => x.ProductPart == ProductParts.Light).Where(x => x.Category == SearchCategories.Essentials)
                                                        .Where(x => x.ArticleNodeID == nodeId);
                    foreach (var searchRow in searchRows)
                    {
                        temp.Add(nodeId, searchRow.Clone());
                    }
                }
            }

            var result = new ArticleSchema();
            foreach (var searchRow in temp)
                result.Add(searchRow.Value);
            return result;
        }

        public int GetLdcId(int articleNodeId)
        {
            var result = 0;
            // An unknown article node id, or an article without a light distribution, returns 0.
            if (Items.ContainsKey(articleNodeId))
            {
                var article = Items[articleNodeId];
                // FirstOrDefault yields 0 when the article has no Light row in the light
                // distribution category, otherwise the NodeID of the first such row.
                result = article.Where(x => x.ProductPart == ProductParts.Light).Where(x => x.Category == SearchCategories.LightDistributionClassification).Select(x => x.NodeID).FirstOrDefault();
            }
            return result;
        }

        public string GetDescriptionText(int articleNodeId)
        {
            var article = Items[articleNodeId];
            try
            {
                // When no row has the FacetsProductData category, FirstOrDefault gives null and
                // reading Value throws, which the catch turns into an empty string.
                return article.Where(x => x.Category == SearchCategories.FacetsProductData).FirstOrDefault().Value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the NodeID of the first Light row in the ProductSheet category, or 0 for an
        /// unknown key or no such row; the two picture getters below follow the same pattern with
        /// their own category.
        /// </summary>
        public int GetAdditionalPdf(int articleNodeId)
        {
            var result = 0;
            if (Items.ContainsKey(articleNodeId))
            {
                var article = Items[articleNodeId];
                IEnumerable<int> resultIds = article.Where(x => x.ProductPart == ProductParts.Light).Where(x => x.Category == SearchCategories.ProductSheet).Select(x => x.NodeID);
                // Count() and First() each enumerate the query, so the filter runs twice when a
                // row exists.
                if (resultIds.Count() > 0)
                {
                    result = resultIds.First();
                }
            }
            return result;
        }

        public int GetProductPicture(int articleNodeId)
        {
            var result = 0;
            if (Items.ContainsKey(articleNodeId))
            {
                var article = Items[articleNodeId];
                IEnumerable<int> resultIds = article.Where(x => x.ProductPart == ProductParts.Light).Where(x => x.Category == SearchCategories.ProductPictures).Select(x => x.NodeID);
                if (resultIds.Count() > 0)
                {
                    result = resultIds.First();
                }
            }
            return result;
        }

        public int GetAdditionalPicture(int articleNodeId)
        {
            var result = 0;
            if (Items.ContainsKey(articleNodeId))
            {
                var article = Items[articleNodeId];
                IEnumerable<int> resultIds = article.Where(x => x.ProductPart == ProductParts.Light).Where(x => x.Category == SearchCategories.AdditionalPictures).Select(x => x.NodeID);
                if (resultIds.Count() > 0)
                {
                    result = resultIds.First();
                }
            }
            return result;
        }

        public string GetLampInfo(int articleNodeId)
        {
            var result = "";
            if (Items.ContainsKey(articleNodeId))
            {
                var article = Items[articleNodeId];
                // Only Text rows whose ArticleNodeID equals the lookup key count; DefaultIfEmpty
                // lets First return an empty string when none match instead of throwing.
                result = article.Where(x => x.ProductPart == ProductParts.Text).Where(x => x.Category == SearchCategories.TextString)
                                .Where(x => x.ArticleNodeID == articleNodeId).Select(x => x.GetStringValue()).DefaultIfEmpty(string.Empty).First();

            }
            return result;
        }
        
        /// <summary>
        /// Does not read Items; checks whether any row of the given article matches data on
        /// ProductPart, Category, Type and ParentID, ignoring Value. A null or empty article gives
        /// false.
        /// </summary>
        public bool MatchArticle(ArticleSchema values, SearchRow data)
        {
            if (values == null || values.Count == 0)
                return false;

            foreach (var row in values)
                if (row.ProductPart == data.ProductPart &&
                    row.Category == data.Category &&
                    row.Type == data.Type &&
                    row.ParentID == data.ParentID)
                        return true;

            return false;
        }
    }
}
