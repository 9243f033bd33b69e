/*
 * Animates a loading sprite each frame: it fills by 0.01 up to 1, drains back to 0 and repeats,
 * while rotating by -7 degrees about the forward axis. From 0, one fill takes about 100 frames.
 */
using UnityEngine;

public class LoadingProgress : MonoBehaviour
{
    public UISprite spriteLoading;

    bool isFill = false;

    void Start()
    {
       
    }

	// Update is called once per frame
    void Update()
    {
        if (isFill == false)
        {
            if (spriteLoading.fillAmount < 1f)
                spriteLoading.fillAmount += 0.01f;
            else
                isFill = true;
        }
        else
        {
            if (spriteLoading.fillAmount > 0f)
                spriteLoading.fillAmount -= 0.01f;
            else
                isFill = false;
        }

        spriteLoading.transform.localRotation = Quaternion.AngleAxis(-7f, Vector3.forward) * spriteLoading.transform.localRotation;
    }
}
