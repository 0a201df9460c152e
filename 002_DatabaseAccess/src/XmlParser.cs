using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DatabaseAccess
{
    /// <summary>
    /// Reads the search-table export: a root element named DocumentElement with one child element
    /// per row.
    /// </summary>
    static class XmlParser
    {
        /// <summary>
        /// parst ein xml-dokument und gibt eine liste von geparsten werte-zeilen (SearchRow) zurück.
        /// </summary>
        /// <param name="filename">dateiname des xml-files</param>
        /// <returns>list von geparsten werten</returns>
        public static List<SearchRow> ParseDocument(string filename)
        {
            var doc = new XmlDocument();
            // With no resolver, DTDs and external entities referenced by the file are not fetched.
            doc.XmlResolver = null;
            doc.Load(filename);
            var rows = new List<SearchRow>();
            // Only a top-level element named DocumentElement is read. Any other root gives an
            // empty list.
            foreach (XmlNode child in doc.ChildNodes)
            {
                if (child.Name.Equals("DocumentElement"))
                {
                    rows.AddRange(child.ChildNodes.Cast<XmlNode>().Select(ParseNode));
                }
            }
            return rows;
        }

        /// <summary>
        /// parst einen xml-node und gibt eine geparste werte-zeile (SearchRow) zurück.
        /// </summary>
        /// <param name="node">xmlnode</param>
        /// <returns>geparster werte</returns>
        /// <see cref="SearchRow"/>
        public static SearchRow ParseNode(XmlNode node)
        {
            var row = new SearchRow();
            string val;
            foreach (XmlNode child in node.ChildNodes)
            {
                // An empty field element reads as an empty string.
                val = child.InnerText;
                switch (child.Name)
                {
                    case @"ArticleNodeId":
                        int articleNode;
                        // Unparseable numbers become 0 instead of raising an error. The double
                        // below is written with a decimal point, whatever the current culture.
                        int.TryParse(val, out articleNode);
                        row.ArticleNodeID = articleNode;
                        break;
                    case @"ProductPart":
                        // Enum.Parse throws on names missing from the enum, so one unknown value
                        // aborts the whole file.
                        row.ProductPart = (SearchTableWorks.ProductParts)System.Enum.Parse(typeof(SearchTableWorks.ProductParts), val);
                        break;
                    case @"Category":
                        row.Category = (SearchTableWorks.SearchCategories)System.Enum.Parse(typeof(SearchTableWorks.SearchCategories), val);
                        break;
                    case @"Value":
                        row.Value = val;
                        // Type follows whichever of Value, NumericValue or Id comes last in the
                        // row. Unknown element names are ignored.
                        row.Type = SearchTableWorks.CategoryType.String;
                        break;
                    case @"NumericValue":
                        double numeric;
                        double.TryParse(val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out numeric);
                        row.Numeric = numeric;
                        row.Type = SearchTableWorks.CategoryType.Numeric;
                        break;
                    case @"Id":
                        int id;
                        int.TryParse(val, out id);
                        row.NodeID = id;
                        row.Type = SearchTableWorks.CategoryType.Id;
                        break;
                    case @"ParentId":
                        int parentId;
                        int.TryParse(val, out parentId);
                        row.ParentID = parentId;
                        break;
                }
            }
            return row;
        }
    }
}
