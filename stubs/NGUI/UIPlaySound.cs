// Stand-in for NGUI (Tasharen's UI kit): UIPlaySound; there is no audio, so Play only logs.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
    public void Play()
    {
        Debug.Log("UIPlaySound.Play on " + name);
    }
}
