/*
 * Forwards NGUI click and press events to otherComponent by SendMessage. Clicks call clickMethod
 * with this object's name, and presses call pressMethod with the pressed state.
 */
using UnityEngine;

namespace Lorvovan.Etc
{
    public class ClickObjectNotify : MonoBehaviour
    {
        public Component otherComponent;	//<- 실행시 참조
	    public string clickMethod;			//<- 조작시 호출 메소드 명

	    private void OnClick()		{
		    otherComponent.SendMessage( clickMethod, this.gameObject.name);
	    }

        public string pressMethod;
        private void OnPress(bool pressed)
        {
            if (pressMethod != null)
                otherComponent.SendMessage(pressMethod, pressed);
        }

    }

}
