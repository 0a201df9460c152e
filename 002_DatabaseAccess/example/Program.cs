/*
 * Reads a catalogue file and, for one language id, prints each product type, its families and each
 * family's articles with what the product page shows of them. The database must be read, and the
 * search table checked and read for that language, before any search runs. Product types and
 * families are sorted by value. Families come from the whole search table, while articles are
 * looked up in the table filtered by the type.
 */
using System;
using System.Linq;
using DatabaseAccess;
using SearchTableWorks;

namespace DatabaseAccess.Example
{
    /// <summary>
    /// Walks a catalogue as the ElviZo pages do: product types, their families, the families'
    /// articles and what the product page shows of each.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Exit codes: 2 for a wrong argument count, 1 when the language has no search table, 0
            // after a full walk.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example CATALOGUE.dxb LCID");
                return 2;
            }
            int lcid = int.Parse(args[1]);
            var access = new DataAccess();
            access.ReadDatabase(args[0]);
            if (!access.IsStExists(lcid))
            {
                Console.Error.WriteLine("The catalogue has no search table for LCID {0}.", lcid);
                return 1;
            }
            access.ReadSearchTable(lcid);

            ArticleSchema productTypes = access.SearchTable.FindNextLevelElements(new SearchRow { ProductPart = ProductParts.Application, Category = SearchCategories.ProductNumber });
            foreach (SearchRow productType in productTypes.OrderBy(row => row.Value))
            {
                Console.WriteLine(productType.Value);
                var typeRow = new SearchRow { ProductPart = ProductParts.Application, Category = SearchCategories.ProductNumber, Value = productType.Value };
                // Filtered once per product type and reused for every family of that type.
                SearchTable filtered = access.SearchTable.FilterSearchTable(typeRow);

                foreach (SearchRow family in access.SearchTable.FindFamilies(typeRow).OrderBy(row => row.Value))
                {
                    Console.WriteLine("  " + family.Value);
                    // The family value is searched as an article node row, not as an application
                    // row like the type.
                    var familyRow = new SearchRow { ProductPart = ProductParts.ArticleNode, Category = SearchCategories.ProductNumber, Value = family.Value };

                    foreach (SearchRow article in filtered.FindProductsInFamily(familyRow))
                    {
                        int id = article.ArticleNodeID;
                        int ldcId = access.SearchTable.GetLdcId(id);
                        byte[] ldc = access.GetLightDist(ldcId, 138);
                        Structure.File groupPicture = access.GetGroup(article.ParentID, lcid).Picture1;
                        // Carriage returns in the description become " / " so each article stays
                        // on one output line.
                        Console.WriteLine("    {0} {1}: {2}", id, article.Value, access.SearchTable.GetDescriptionText(id).Replace("\r", " / "));
                        // A missing light distribution picture or group picture is printed as 0
                        // bytes instead of failing on null.
                        Console.WriteLine("      LDC {0} ({1} bytes picture), datasheet {2}, pictures {3} and {4}, group picture {5} bytes",
                            ldcId, ldc == null ? 0 : ldc.Length, access.SearchTable.GetAdditionalPdf(id),
                            access.SearchTable.GetProductPicture(id), access.SearchTable.GetAdditionalPicture(id),
                            groupPicture == null ? 0 : groupPicture.BinaryContent.Length);
                    }
                }
            }
            return 0;
        }
    }
}
