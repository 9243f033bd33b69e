/*
 * Shows a frame count on the attached UILabel about once a second. CheckFPS counts every Update.
 * Once at least one second of Time.time has passed since the last reset, it writes the count and
 * starts a new window.
 */
using UnityEngine;

namespace LanneBex.Etc
{
    public class CheckFrame : MonoBehaviour
    {

        UILabel lbl_Frame;

        float m_FpsStartTime;
        int m_FrameCount;

        void Start()
        {
            lbl_Frame = GetComponent<UILabel>();
            m_FrameCount = 0;
            m_FpsStartTime = Time.time;
        }

        void Update()
        {
            CheckFPS();
        }

        void CheckFPS()
        {
            m_FrameCount++;

            // Time.time follows Time.timeScale, so slowed time lengthens the window.
            if (Time.time - m_FpsStartTime >= 1.0f)
            {
                lbl_Frame.text = "Frame : " + m_FrameCount.ToString();
                m_FrameCount = 0;
                m_FpsStartTime = Time.time;
            }
        }
    }
}
