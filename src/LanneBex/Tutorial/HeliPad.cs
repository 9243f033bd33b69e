/*
 * Places eight helipads from stored local positions, caches their world positions, toggles the
 * guide arrow over the current target pad and the collectible stars, and reports which pad the
 * drone is over. While flight is enabled and the tutorial is not in control, Update checks each
 * frame whether the drone is inside the target area of the pad indexed by
 * GlobalTutorial.instance.HeliPadNum. If it is inside, Update hides that pad's arrow and clears
 * CheckHeliPadArea; otherwise it shows the arrow and sets the flag. The drone transform must be
 * assigned and SetFlight(true) called before Update does anything.
 */
using UnityEngine;

namespace LanneBex.Tutorial
{
    public class HeliPad : MonoBehaviour
    {

        /// <summary>
        /// Sized for eight pads, and Start, EnableArrow and the step setters loop over indices 0 to
        /// 7, so every slot must be assigned.
        /// </summary>
        public GameObject[] helipadArrow = new GameObject[8];
        public GameObject[] helipadStar = new GameObject[8];
        public GameObject[] m_HeliPad = new GameObject[8];
        /// <summary>
        /// Local positions per pad, written by SetPosition and applied only when one of the
        /// Set...Position methods runs.
        /// </summary>
        public Vector3[] m_vHeliPadPos = new Vector3[8];
        public Transform m_trDrone;

        /// <summary>
        /// The drone position is sampled once per Update, so every axis test in a branch compares
        /// against the same value.
        /// </summary>
        private Vector3 m_vDrone;

        /// <summary>
        /// Filled right after each pad's local position is applied and read by GetWorldPosition; an
        /// entry stays at its default until a placement method has covered that index.
        /// </summary>
        private Vector3[] heliPadWorldPos = new Vector3[8];

        /// <summary>
        /// Target markers per pad; Update and GetLandingHeliPad test the drone against these
        /// transforms rather than the pad objects themselves.
        /// </summary>
        public Transform[] height;

        public AudioSource sndSfx;
        public AudioClip clipStar;
        /// <summary>
        /// Gates Update; false from Start until SetFlight(true) is called.
        /// </summary>
        private bool m_isFlight;



        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < 8; ++i)
            {
                // Arrows start hidden, and EnableArrow or Update later turns on the one for the
                // current pad.
                helipadArrow[i].SetActive(false);
                // Each star gets this transform as parent and GainStarAction as its callback, so
                // collecting any star plays the shared star sound.
                helipadStar[i].GetComponent<HeliPadStar>().SetParent(this.transform);
                helipadStar[i].GetComponent<HeliPadStar>().gainStarAction = GainStarAction;
            }

            m_isFlight = false;
        }

        // Update is called once per frame
        void Update()
        {
            // While the tutorial drives the drone or flight is off, no check runs and
            // CheckHeliPadArea keeps its last value.
            if (GlobalTutorial.instance.IsTutorialControl == true || m_isFlight == false)
                return;

            // Inside means x and z are each strictly within 0.15 of the marker and y is below
            // marker y plus 0.30, with no lower y bound. Example: with the marker at (1, 0.5, 2),
            // a drone at (1.1, 0.7, 1.9) is inside, since 0.7 < 0.8.
            float height_value = 0.15f;
            float height_gapF = 0.30f;

            m_vDrone = m_trDrone.position;

            // Each branch below repeats the same test for a different pad index, so a change to
            // the rule has to be made in every branch.
            if (GlobalTutorial.instance.HeliPadNum == 0)
            {
                if ((m_vDrone.x > height[0].position.x - height_value) && (m_vDrone.x < height[0].position.x + height_value))
                {
                    if (m_vDrone.y < height[0].position.y + height_gapF)
                    {
                        if ((m_vDrone.z > height[0].position.z - height_value) && (m_vDrone.z < height[0].position.z + height_value))
                        {
                            // Inside the area: hide this pad's arrow and clear the flag, then
                            // return so the code below that shows the arrow is skipped.
                            if (helipadArrow[0].activeSelf == true)
                                helipadArrow[0].SetActive(false);
                            GlobalTutorial.instance.CheckHeliPadArea = false;
                            return;

                        }
                    }
                }
                // Reached when any one of the three axis tests fails; the arrow is shown to guide
                // the drone back, and the drone is reported as outside.
                if (helipadArrow[0].activeSelf == false)
                    helipadArrow[0].SetActive(true);
                GlobalTutorial.instance.CheckHeliPadArea = true;
            }
            else if (GlobalTutorial.instance.HeliPadNum == 1)
            {
                if (m_vDrone.x > height[1].position.x - height_value && m_vDrone.x < height[1].position.x + height_value)
                {
                    if (m_vDrone.y < height[1].position.y + height_gapF)
                    {
                        if (m_vDrone.z > height[1].position.z - height_value && m_vDrone.z < height[1].position.z + height_value)
                        {
                            if (helipadArrow[1].activeSelf == true)
                                helipadArrow[1].SetActive(false);

                            GlobalTutorial.instance.CheckHeliPadArea = false;
                            return;
                        }
                    }
                }
                if (helipadArrow[1].activeSelf == false)
                    helipadArrow[1].SetActive(true);
                GlobalTutorial.instance.CheckHeliPadArea = true;
            }
            else if (GlobalTutorial.instance.HeliPadNum == 2)
            {
                if ((m_vDrone.x > height[2].position.x - height_value) && (m_vDrone.x < height[2].position.x + height_value))
                {
                    if (m_vDrone.y < height[2].position.y + height_gapF)
                    {
                        if ((m_vDrone.z > height[2].position.z - height_value) && (m_vDrone.z < height[2].position.z + height_value))
                        {

                            if (helipadArrow[2].activeSelf == true)
                                helipadArrow[2].SetActive(false);
                            GlobalTutorial.instance.CheckHeliPadArea = false;
                            return;
                        }
                    }
                }
                if (helipadArrow[2].activeSelf == false)
                    helipadArrow[2].SetActive(true);
                GlobalTutorial.instance.CheckHeliPadArea = true;
            }
            else if (GlobalTutorial.instance.HeliPadNum == 3)
            {
                if ((m_vDrone.x > height[3].position.x - height_value) && (m_vDrone.x < height[3].position.x + height_value))
                {
                    if (m_vDrone.y < height[3].position.y + height_gapF)
                    {
                        if ((m_vDrone.z > height[3].position.z - height_value) && (m_vDrone.z < height[3].position.z + height_value))
                        {
                            if (helipadArrow[3].activeSelf == true)
                                helipadArrow[3].SetActive(false);
                            GlobalTutorial.instance.CheckHeliPadArea = false;
                            return;

                        }
                    }
                }
                if (helipadArrow[3].activeSelf == false)
                    helipadArrow[3].SetActive(true);
                GlobalTutorial.instance.CheckHeliPadArea = true;
            }
            else if (GlobalTutorial.instance.HeliPadNum == 4)
            {
                if ((m_vDrone.x > height[4].position.x - height_value) && (m_vDrone.x < height[4].position.x + height_value))
                {
                    if (m_vDrone.y < height[4].position.y + height_gapF)
                    {
                        if ((m_vDrone.z > height[4].position.z - height_value) && (m_vDrone.z < height[4].position.z + height_value))
                        {
                            if (helipadArrow[4].activeSelf == true)
                                helipadArrow[4].SetActive(false);
                            GlobalTutorial.instance.CheckHeliPadArea = false;
                            return;
                        }
                    }
                }
                if (helipadArrow[4].activeSelf == false)
                    helipadArrow[4].SetActive(true);
                GlobalTutorial.instance.CheckHeliPadArea = true;
            }
            else if (GlobalTutorial.instance.HeliPadNum == 5)
            {
                if ((m_vDrone.x > height[5].position.x - height_value) && (m_vDrone.x < height[5].position.x + height_value))
                {
                    if (m_vDrone.y < height[5].position.y + height_gapF)
                    {
                        if ((m_vDrone.z > height[5].position.z - height_value) && (m_vDrone.z < height[5].position.z + height_value))
                        {
                            if (helipadArrow[5].activeSelf == true)
                                helipadArrow[5].SetActive(false);

                            GlobalTutorial.instance.CheckHeliPadArea = false;
                            return;
                        }
                    }
                }
                if (helipadArrow[5].activeSelf == false)
                    helipadArrow[5].SetActive(true);
                GlobalTutorial.instance.CheckHeliPadArea = true;
            }
            else if (GlobalTutorial.instance.HeliPadNum == 6)
            {
                if ((m_vDrone.x > height[6].position.x - height_value) && (m_vDrone.x < height[6].position.x + height_value))
                {
                    if (m_vDrone.y < height[6].position.y + height_gapF)
                    {
                        if ((m_vDrone.z > height[6].position.z - height_value) && (m_vDrone.z < height[6].position.z + height_value))
                        {
                            if (helipadArrow[6].activeSelf == true)
                                helipadArrow[6].SetActive(false);

                            GlobalTutorial.instance.CheckHeliPadArea = false;
                            return;
                        }
                    }
                }
                if (helipadArrow[6].activeSelf == false)
                    helipadArrow[6].SetActive(true);
                GlobalTutorial.instance.CheckHeliPadArea = true;
            }
            else if (GlobalTutorial.instance.HeliPadNum == 7)
            {
                if ((m_vDrone.x > height[7].position.x - height_value) && (m_vDrone.x < height[7].position.x + height_value))
                {
                    if (m_vDrone.y < height[7].position.y + height_gapF)
                    {
                        if ((m_vDrone.z > height[7].position.z - height_value) && (m_vDrone.z < height[7].position.z + height_value))
                        {
                            if (helipadArrow[7].activeSelf == true)
                                helipadArrow[7].SetActive(false);

                            GlobalTutorial.instance.CheckHeliPadArea = false;
                            return;
                        }
                    }
                }
                if (helipadArrow[7].activeSelf == false)
                    helipadArrow[7].SetActive(true);
                GlobalTutorial.instance.CheckHeliPadArea = true;
            }
            else if (GlobalTutorial.instance.HeliPadNum == 8)
            {
                if ((m_vDrone.x > height[8].position.x - height_value) && (m_vDrone.x < height[8].position.x + height_value))
                {
                    if (m_vDrone.y < height[8].position.y + height_gapF)
                    {
                        if ((m_vDrone.z > height[8].position.z - height_value) && (m_vDrone.z < height[8].position.z + height_value))
                        {
                            if (helipadArrow[8].activeSelf == true)
                                helipadArrow[8].SetActive(false);

                            GlobalTutorial.instance.CheckHeliPadArea = false;
                            return;
                        }
                    }
                }
                if (helipadArrow[8].activeSelf == false)
                    helipadArrow[8].SetActive(true);
                GlobalTutorial.instance.CheckHeliPadArea = true;
            }
        }



        /// <summary>
        /// Hides only the current pad's arrow; HeliPadNum must be a valid index into helipadArrow.
        /// </summary>
        public void DisableArrow()
        {
            this.helipadArrow[GlobalTutorial.instance.HeliPadNum].SetActive(false);
        }

        /// <summary>
        /// Runs as each star's gainStarAction. It swaps in the star clip and restarts sndSfx, so
        /// anything else playing on that source stops.
        /// </summary>
        void GainStarAction()
        {
            sndSfx.clip = clipStar;
            sndSfx.Play();
        }

        /// <summary>
        /// Returns the first pad index whose marker lies strictly within 0.5 of the drone in both x
        /// and z, which is wider than Update's 0.15, and ignores height; returns -1 if no marker
        /// matches. Example: a drone at (3.2, 1, 0.1) with marker 2 at (3, 0, 0), and markers 0 and
        /// 1 farther away, returns 2.
        /// </summary>
        public int GetLandingHeliPad()
        {
            Vector3 A = m_trDrone.position;

            // The loop bound comes from heliPadWorldPos, which has eight entries, while the test
            // reads height, so height needs at least that many transforms.
            for (int i = 0; i < heliPadWorldPos.Length; i++)
            {
                if (A.x > height[i].position.x - 0.5f && A.x < height[i].position.x + 0.5f)
                {
                    if (A.z > height[i].position.z - 0.5f && A.z < height[i].position.z + 0.5f)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Deactivates every star in the array, whereas EnableStar turns on only the first three.
        /// </summary>
        public void DisableStar()
        {
            for (int i = 0; i < this.helipadStar.Length; i++)
            {
                this.helipadStar[i].SetActive(false);
            }


        }

        /// <summary>
        /// Returns the position cached at the last placement call covering this index, not the
        /// pad's current position; index must be 0 to 7.
        /// </summary>
        public Vector3 GetWorldPosition(int index)
        {
            return heliPadWorldPos[index];
        }

        /// <summary>
        /// Activates the current pad's arrow and deactivates the other seven; if HeliPadNum is
        /// outside 0 to 7, all arrows end up hidden.
        /// </summary>
        public void EnableArrow()
        {
            for (int i = 0; i < 8; i++)
            {
                if (i == GlobalTutorial.instance.HeliPadNum)
                {
                    helipadArrow[i].SetActive(true);
                }
                else
                    helipadArrow[i].SetActive(false);
            }
        }

        /// <summary>
        /// Enables only stars 0 to 2, which matches the three pads left active by
        /// SetStepOnePosition.
        /// </summary>
        public void EnableStar()
        {
            for (int i = 0; i < 3; i++)
            {
                helipadStar[i].SetActive(true);
            }
        }


        /// <summary>
        /// Places all eight pads and caches their world positions, then hides pads 3 to 7 so that
        /// only pads 0 to 2 remain for the first step. World positions are read before hiding, so
        /// the cache holds values for hidden pads too.
        /// </summary>
        public void SetStepOnePosition()
        {
            for (int i = 0; i < 8; i++)
            {
                m_HeliPad[i].transform.localPosition = m_vHeliPadPos[i];
                heliPadWorldPos[i] = m_HeliPad[i].transform.position;

                if (i > 2)
                {
                    m_HeliPad[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Uses the same placement as SetStepOnePosition, then reactivates pads 3 to 7. Pads 0 to 2
        /// are not passed to SetActive, so they keep whatever active state they already had.
        /// </summary>
        public void SetStepTwoPosition()
        {
            for (int i = 0; i < 8; i++)
            {
                m_HeliPad[i].transform.localPosition = m_vHeliPadPos[i];
                heliPadWorldPos[i] = m_HeliPad[i].transform.position;
            }

            for (int i = 3; i < 8; i++)
            {
                m_HeliPad[i].SetActive(true);
            }
        }

        /// <summary>
        /// Places only the first len pads, and len must not exceed the array lengths. Entries from
        /// len upward keep their previous local and cached world positions; for example, len 5
        /// updates pads 0 to 4 only.
        /// </summary>
        public void SetLandingGamePosition(int len)
        {
            for (int i = 0; i < len; ++i)
            {
                m_HeliPad[i].transform.localPosition = m_vHeliPadPos[i];
                heliPadWorldPos[i] = m_HeliPad[i].transform.position;
            }
        }

        /// <summary>
        /// Only stores the local position; the pad moves at the next placement call that covers
        /// nIndex.
        /// </summary>
        public void SetPosition(int nIndex, Vector3 tVec)
        {
            m_vHeliPadPos[nIndex] = tVec;
        }

        public void SetDrone(Transform trDrone)
        {
            m_trDrone = trDrone;
        }

        /// <summary>
        /// True lets Update run the area check each frame.
        /// </summary>
        public void SetFlight(bool isEnable)
        {
            m_isFlight = isEnable;
        }

    }
}
