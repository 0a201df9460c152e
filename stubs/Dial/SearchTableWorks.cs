// Stand-in for the outside SearchTableWorks library: only the enum members that DatabaseAccess and
// ElviZo use. XmlParser parses the search-table XML by these names.

namespace SearchTableWorks
{
    /// <summary>
    /// Part of the product that a search row describes.
    /// </summary>
    public enum ProductParts
    {
        Application,
        ArticleNode,
        FreeFormat,
        Light,
        Text
    }

    /// <summary>
    /// Category of a search row within its product part.
    /// </summary>
    public enum SearchCategories
    {
        ProductNumber,
        Essentials,
        LightDistributionClassification,
        FacetsProductData,
        ProductSheet,
        ProductPictures,
        AdditionalPictures,
        TextString
    }

    /// <summary>
    /// Which field of a search row holds its value: Value, NumericValue or Id.
    /// </summary>
    public enum CategoryType
    {
        String,
        Numeric,
        Id
    }
}
