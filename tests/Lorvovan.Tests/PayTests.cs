using Facebook.Unity;
using Facebook.Unity.Example;
using LanneBex.Global;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The Facebook Pay example: the product typed in its field and its "Call Pay" button open the canvas
    /// Pay dialog; the billing stand-in answers cancelled, and the example shows that answer.
    /// </summary>
    [Collection("Engine")]
    public class PayTests
    {
        [Fact]
        public void CallPayWithTheTypedProductEndsCancelledAndUnpaid()
        {
            EngineHost.Reset();
            // The example class is internal to the game assembly.
            MenuBase pay = (MenuBase)new GameObject("Pay").AddComponent(typeof(GlobalInstance).Assembly.GetType("Facebook.Unity.Example.Pay"));
            pay.TextFields["Product: "] = "https://example.invalid/og/coins.html";
            pay.PressButton = "Call Pay";

            pay.gameObject.SendMessage("OnGUI");
            Assert.Equal("https://example.invalid/og/coins.html", FB.Canvas.LastProduct);
            Assert.Null(pay.LastResponse);
            EngineHost.Frame();

            Assert.StartsWith("Cancelled Response: ", pay.LastResponse);
        }
    }
}
