/// <summary>
/// Holds one store product's identifier, title, description, price and currency code as strings.
/// The constructor sets them once and the setters are private, so callers can read them but not
/// change them. ToString prints the id, title, price and description and leaves out the currency
/// code.
/// </summary>
public class StoreProduct
{
    public StoreProduct(	string productID,
                            string productTitle,
                            string productDescription,
                            string productPrice,
                            string productCurrencyCode )
    {
        productIdentifier = productID;

        title = productTitle;
        description = productDescription;

        price = productPrice;
        priceCurrencyCode = productCurrencyCode;
    }

    public string productIdentifier
    {
        get;
        private set;
    }

    public string title
    {
        get;
        private set;
    }

    public string description
    {
        get;
        private set;
    }

    public string price
    {
        get;
        private set;
    }

    public string priceCurrencyCode
    {
        get;
        private set;
    }

    public override string ToString()
    {
        return string.Format("[StoreProduct[: productId: {0}, title: {1}, price: {2}, description: {3}]", productIdentifier, title,
            price, description);
    }
}
