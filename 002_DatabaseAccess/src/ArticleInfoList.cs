/*
 * Keeps an ordered list of product part and search category pairs, in which the same pair may
 * appear more than once.
 */
using System.Collections.Generic;
using SearchTableWorks;

namespace DatabaseAccess
{
    public class ArticleInfoList : List<KeyValuePair<ProductParts, SearchTableWorks.SearchCategories>>
    {
        public ArticleInfoList()
        {
        }
        /// <summary>
        /// Wraps the two values in a pair and appends it to the list.
        /// </summary>
        public void Add(ProductParts part, SearchTableWorks.SearchCategories category)
        {
            Add(new KeyValuePair<ProductParts, SearchTableWorks.SearchCategories>(part, category));
        }
    }
}
