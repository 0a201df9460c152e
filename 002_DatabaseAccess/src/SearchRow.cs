/*
 * Holds one search-table entry of an article: the product part and category it describes, plus a
 * single value stored as text, number or node ID depending on Type. The XML parser builds these
 * rows, and ReadSearchTable groups them per article.
 */
using System;
using SearchTableWorks;

namespace DatabaseAccess
{
    /// <summary>
    /// einzelnes ergebnis-feld der SearchTable ohne informations-verlust aber mit unnötigem overhead *g*
    /// </summary>
    [Serializable]
    public class SearchRow : IComparable
    {
        public int ArticleNodeID { get; set; }
        public ProductParts ProductPart { get; set; }
        public SearchCategories Category { get; set; }
        public SearchTableWorks.CategoryType Type { get; set; }
        public string Value { get; set; }
        public double Numeric { get; set; }
        public int NodeID { get; set; }
        public int ParentID { get; set; }

        /// <summary>
        /// -1 marks article and node IDs that were never set. A parsed row replaces them only when
        /// the matching element is present.
        /// </summary>
        public SearchRow()
        {
            ArticleNodeID = -1;
            NodeID = -1;
        }

        /// <summary>
        /// Returns the field that Type marks as in use; an unknown type gives null. Numeric values
        /// are formatted with the current culture.
        /// </summary>
        public string GetStringValue()
        {
            switch (Type)
            {
                case SearchTableWorks.CategoryType.String:
                    return Value;
                case SearchTableWorks.CategoryType.Numeric:
                    return Numeric.ToString();
                case SearchTableWorks.CategoryType.Id:
                    return NodeID.ToString();
                default:
                    return null;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}_{1}", ProductPart, Category);
        }

        #region IComparable Members

        /// <summary>
        /// Only tells equal (0) from different (1) for two rows, and gives -1 for an argument that
        /// is not a SearchRow. ArticleNodeID and ParentID are not compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            SearchRow row = obj as SearchRow;
            if (row == null) return -1;
            if (ProductPart != row.ProductPart) return 1;
            if (Category != row.Category) return 1;
            if (Type != row.Type) return 1;
            if (Value != row.Value) return 1;
            if (Numeric != row.Numeric) return 1;
            if (NodeID != row.NodeID) return 1;
            return 0;
        }
        #endregion

        public SearchRow Clone()
        {
            return new SearchRow
            {
                ArticleNodeID = this.ArticleNodeID,
                ProductPart = this.ProductPart,
                Category = this.Category,
                Type = this.Type,
                Value = this.Value,
                Numeric = this.Numeric,
                NodeID = this.NodeID,
                ParentID = this.ParentID,
            };
        }
    }
}
