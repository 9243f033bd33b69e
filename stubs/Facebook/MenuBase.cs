// Stands in for MenuBase of the Facebook SDK's example scenes: the immediate-mode menu the Pay example derives from.
// The engine runs no OnGUI by itself; the host sends "OnGUI", after filling TextFields and PressButton.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : MonoBehaviour
    {
        // Text the user typed per field label, and the label of the button pressed for the next OnGUI.
        public Dictionary<string, string> TextFields = new Dictionary<string, string>();
        public string PressButton;
        // What the last SDK answer was, as the example shows it.
        public string LastResponse;

        protected abstract void GetGui();

        void OnGUI()
        {
            GetGui();
        }

        protected void LabelAndTextField(string label, ref string text)
        {
            string typed;
            if (TextFields.TryGetValue(label, out typed))
            {
                text = typed;
            }
        }

        protected bool Button(string label)
        {
            if (PressButton != label)
            {
                return false;
            }
            PressButton = null;
            return true;
        }

        protected void HandleResult(IResult result)
        {
            if (result == null)
            {
                LastResponse = "Null Response";
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                LastResponse = "Error Response: " + result.Error;
            }
            else if (result.Cancelled)
            {
                LastResponse = "Cancelled Response: " + result.RawResult;
            }
            else
            {
                LastResponse = "Success Response: " + result.RawResult;
            }
            Debug.Log(LastResponse);
        }
    }
}
