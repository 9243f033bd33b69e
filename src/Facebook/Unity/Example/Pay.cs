/*
 * Draws a product text field and a Call Pay button; pressing the button sends the typed product to
 * FB.Canvas.Pay, with HandleResult as the result callback.
 */
using UnityEngine;

namespace Facebook.Unity.Example
{
    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        protected override void GetGui()
        {
            // Passing by ref lets each GUI pass write the edited text back into payProduct, which
            // starts empty.
            this.LabelAndTextField("Product: ", ref this.payProduct);
            if (this.Button("Call Pay"))
            {
                this.CallFBPay();
            }

            GUILayout.Space(10);
        }

        private void CallFBPay()
        {
            FB.Canvas.Pay(
                this.payProduct,                                // product
                "purchaseitem",                                 // action
                1,                                              // quantity
                null,                                           // quantityMin
                null,                                           // quantityMax
                null,                                           // requestId
                null,                                           // pricepointId
                null,                                           // testCurrency
                this.HandleResult);
        }
    }
}
