/*
 * Controls the help popup. It fills every page once HelpInfo finishes loading and scrolls between
 * pages. It also shows or hides a button with animations while switching the UI camera's event
 * mask between "Popup" and its earlier state.
 */
using UnityEngine;
using System;

namespace LanneBex.Help
{
    public class HelpMain : MonoBehaviour 
    {
        public Action destroyAction;
        public GameObject[] page;
        public GameObject button;
        public UIScrollView scrollView;
        public UIScrollBar scrollBar;
        
        private HelpInfo helpInfo;
        /// <summary>
        /// Set from outside through SetUICamera and passed as given to every event-mask call.
        /// </summary>
        private UICamera uiCamera;
        private bool isDrag;
        private bool isEnableButton;

        private void Start()
        {
            helpInfo = GetComponent<HelpInfo>();
        }

        public void ButtonClose()
        {
            LanneBex.Global.GlobalInstance.Instance.RollBackEventMask(uiCamera);
            if (destroyAction != null)
                destroyAction();
        }

        public void ButtonTop()
        {
            scrollBar.value = 0.0f;
        }

        /// <summary>
        /// Marks the current touch as a drag and closes the button if it is open, so the release
        /// that follows does not open it.
        /// </summary>
        public void DragPage()
        {
            isDrag = true;

            if (isEnableButton)
                PressDisableButton();
        }

        public void InitHelp()
        {
            Debug.Log("1.InitHelp");

            for (int i = 0; i < page.Length; i++)
            {
                page[i].GetComponent<HelpPage>().SetText(helpInfo);
            }
        }

        public void PressDisableButton()
        {
            isEnableButton = false;
            button.GetComponent<Animation>().Play("Help_button_close");
            Global.GlobalInstance.Instance.RollBackEventMask(uiCamera);
        }

        /// <summary>
        /// Opens the button only on a release with no drag since the last release, and switches the
        /// camera's event mask to "Popup". The drag flag is then cleared. While the button is open,
        /// this returns at once and leaves the flag as it is.
        /// </summary>
        public void ReleaseEnableButton()
        {
            if (isEnableButton)
                return;

            if (!isDrag)
            {
                isEnableButton = true;
                button.GetComponent<Animation>().Play("Help_button_open");
                Global.GlobalInstance.Instance.ChangeEventMask(uiCamera, "Popup");
            }

            isDrag = false;
        }

        public void SetViewPage(int _pageNum)
        {

            float maxvalue = (float)(page.Length - 1) * 720.0f;
            float bar = 1.0f / maxvalue;
            // Page n sits at y = (n - 1) * 720; for example, page 3 moves the scroll view to y =
            // 1440 and page 1 to y = 0.
            scrollView.transform.localPosition = new Vector3(0.0f, (_pageNum - 1) * 720.0f, 0.0f);
        }

        public void SetUICamera(UICamera camera)
        {
            uiCamera = camera;
        }
    }
}
