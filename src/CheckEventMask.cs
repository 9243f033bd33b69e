/*
 * Each frame, writes to the label the layer name for the UI camera's current event mask and a
 * count, both looked up through GlobalInstance.
 */
using UnityEngine;

public class CheckEventMask : MonoBehaviour {

    public UILabel eventMaskLabel;
    UICamera uiCamera;
    
	void Start () 
    {
        uiCamera = GameObject.Find("Camera").GetComponent<UICamera>();
	}
	
	void Update () 
    {
        eventMaskLabel.text = "layer : " + LanneBex.Global.GlobalInstance.Instance.GetEventMaskLayerName((int)uiCamera.eventReceiverMask) + ",  " + LanneBex.Global.GlobalInstance.Instance.GetPrevEventMaskCount();
	}
}
