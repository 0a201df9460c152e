namespace ElviZo.Data
{
    /// <summary>
    /// One article of the product page's article list
    /// </summary>
    public class Product
    {
        public Product( string articleName, int articleNodeId, string lampInfo )
        {
            ArticleName = articleName;
            ArticleNodeId = articleNodeId;
            LampInfo = lampInfo;
        }

        public string ArticleName { get; private set; }
        public int ArticleNodeId { get; private set; }
        public string LampInfo { get; private set; }
    }
}
