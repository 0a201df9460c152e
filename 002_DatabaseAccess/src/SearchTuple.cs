/*
 * Serializable bundle of a product part, search category and category type, without behavior.
 */
using System;
using SearchTableWorks;

namespace DatabaseAccess
{
    [Serializable]
    public class SearchTuple
    {
        public ProductParts ProductPart { get; set; }
        public SearchCategories SearchCategory { get; set; }
        public CategoryType CategoryType { get; set; }
    }
}
