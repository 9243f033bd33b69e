/*
 * Animation hooks: an open drag loops loopAniName, disabling plays closeAniName, and a close drag
 * hides the object.
 */
using UnityEngine;

public class DragButton : MonoBehaviour {

	public string loopAniName;
	public string openAniName;
	public string closeAniName;
	public DragButton() { }

	public void EndDragClose()
	{
	  gameObject.SetActive(false);
	}

	public void EndDragOpen()
	{
	  GetComponent<Animation>().Play(loopAniName);
	}

	public void DisabledDrag()
	{
	  GetComponent<Animation>().Play(closeAniName);
	}
}
