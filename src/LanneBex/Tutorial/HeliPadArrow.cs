/*
 * Bobs an object up and down within 0.05 of its starting local height while spinning it about its
 * local x axis on each physics step. Start picks the spin direction at random: the integer
 * Random.Range(1, 20) yields 1 to 19, and values above 10 give +1.5 degrees per step.
 */
using UnityEngine;

namespace LanneBex.Tutorial
{
    public class HeliPadArrow : MonoBehaviour
    {

        private Vector3 vPos;
        private float fUpY;
        private float fDownY;
        private float fAngle;
        private bool isUp;

        // Use this for initialization
        void Start()
        {
            isUp = false;

            vPos = transform.localPosition;
            fUpY = vPos.y + 0.05f;
            fDownY = vPos.y - 0.05f;

            int nRandom = Random.Range(1, 20);
            fAngle = (nRandom > 10) ? 1.5f : -1.5f;
        }

        // Update is called once per frame
        void FixedUpdate()
        {
            // 올라가고 있는 경우
            if (isUp == true)
            {
                if (vPos.y >= fUpY)
                    isUp = false;
                else
                {
                    // At 0.0005 per step, a full 0.1 sweep between the limits takes about 200
                    // fixed steps.
                    vPos.y += 0.0005f;
                }
            }
            // 내려가고 있는 경우
            else
            {
                if (vPos.y <= fDownY)
                    isUp = true;
                else
                {
                    vPos.y -= 0.0005f;
                }
            }
            transform.localPosition = vPos;
            transform.Rotate(Vector3.right, fAngle, Space.Self);
        }

        /// <summary>
        /// The limits set in Start are not recomputed, so a new y outside that band drifts back
        /// into it.
        /// </summary>
        public void SetPosition(Vector3 tVec)
        {
            vPos = tVec;
            transform.localPosition = tVec;
        }

    }
}
