/*
 * Exposes a fixed GUID string as the product identifier through a read-only property.
 */
namespace Thunderbolt
{
    static class ProductId
    {
        private const string PRODUCT_ID = "1AA93FF8-C685-4E00-8682-7F2E5D8E8689";
        public static string Id
        {
            get { return ProductId.PRODUCT_ID; }
        }
    }

}
