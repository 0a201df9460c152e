/*
 * A serializable list that holds the search rows of one article, as grouped by ReadSearchTable.
 */
using System.Collections.Generic;

namespace DatabaseAccess
{
    [System.Serializable]
    public class ArticleSchema : List<SearchRow>
    {
    }
}
