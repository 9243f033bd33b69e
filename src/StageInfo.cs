/*
 * Holds one stage's number, name and lock state behind a stage icon, passing the stage number to
 * clickAction when the unlocked icon is clicked. Init sets these values, the sprite and the lock
 * overlay; the lock methods show or hide the overlay together with the icon's collider.
 */
using UnityEngine;
using System;
public class StageInfo : MonoBehaviour
{
    public Action<int> clickAction;
    #region  info
    public UnityEngine.GameObject iconLock;
    public UISprite iconStage;
    private string stageName;
    private int stageNum;
    private bool isLock;
    #endregion
    public void ButtonIcon()
    {
        // isLock is set only by Init, so the lock methods below do not change whether clicks pass.
        if(!isLock)
        {
            if(clickAction != null)
            {
                clickAction(stageNum);
            }
        }
    }
    public void DisableIconLock()
    {

        iconLock.SetActive(false);
        // Enabling the collider lets the icon receive clicks again.
        iconStage.gameObject.GetComponent<BoxCollider2D>().enabled = true;
    }
    public void EnableIconLock()
    {
        iconLock.SetActive(true);
        iconStage.gameObject.GetComponent<BoxCollider2D>().enabled = false;
    }
    public int GetStageNum()
    {
        return stageNum;
    }
    public string GetStageName()
    {
        return stageName;
    }
    public void Init(int num,string name, string iconName ,int nLock)
    {
        stageNum = num;
        stageName = name;
        // An nLock of 1 means unlocked; any other value, such as 0 or 2, locks the stage.
        isLock = (nLock == 1) ? false : true;
        iconStage.spriteName = iconName;
        if (isLock)
        {
            iconLock.SetActive(true);
            iconStage.gameObject.GetComponent<BoxCollider2D>().enabled = false;
        }
        else
        {
            // This branch leaves the collider's enabled state as it was.
            iconLock.SetActive(false);
        }
    }
    public bool IsLock()
    {
        return isLock;
    }
    public void SetPosition(Vector3 vec)
    {
        this.transform.localPosition = vec;
    }
    public void SetScale(Vector3 scale)
    {
        this.transform.localScale = scale;
    }
}
