// Stand-in for Unity IAP's Product and ProductMetadata (store billing, not available here): a product the store never priced.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public readonly ProductMetadata metadata = new ProductMetadata();
    }

    public class ProductMetadata
    {
        public readonly string localizedPriceString = "";
    }
}
