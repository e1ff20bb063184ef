using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace zaltanix.inapp
{
    #region Structs

    /// <summary>
    /// Store product data as loaded on the device; price is the display string, and priceValue is
    /// the number sent to analytics and the server.
    /// </summary>
    public class NativeInApp
    {
        public string sku { get; private set; }       // "Absolute" id of the product,
        public string title { get; private set; }       // Display name of the product
        public string description { get; private set; } // Description of the product
        public string price { get; private set; }       // "true" price of the product
        public string currencySymbol { get; private set; }  // Symbol of currency used
        public string currencyCode { get; private set; }        // ISO code for currency used - USD, EUR, etc.
        public float priceValue { get; private set; }

        public NativeInApp()
        {

        }

        /// <summary>
        /// Fields can be set only through this constructor or SetData, which always replace all
        /// seven together.
        /// </summary>
        public NativeInApp(string newId, string newTitle, string newDescription, string newPrice, string newCurrencySimbol, string newCurrencyCode, float newPriceValue)
        {
            SetData(newId, newTitle, newDescription, newPrice, newCurrencySimbol, newCurrencyCode, newPriceValue);
        }

        public void SetData(string newId, string newTitle, string newDescription, string newPrice, string newCurrencySimbol, string newCurrencyCode, float newPriceValue)
        {
            sku = newId;
            title = newTitle;
            description = newDescription;
            price = newPrice;
            currencySymbol = newCurrencySimbol;
            currencyCode = newCurrencyCode;
            priceValue = newPriceValue;
        }
    }
    #endregion
}
