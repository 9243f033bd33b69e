/*
 * Keeps tutorial state, made up of a helipad number, a guide arrow type and several on/off flags,
 * on one shared component that other code reaches through a static reference. Callers read and
 * write each value through plain properties that store exactly what they are given.
 */
using UnityEngine;




using System;


using LanneBex.Global;
using Random = UnityEngine.Random;
using LanneBex.Manager;


namespace LanneBex.Global
{
    public class GlobalTutorial : MonoBehaviour
    {
        /// <summary>
        /// Stays null until the first of these components runs Awake, so code reading it earlier
        /// gets null.
        /// </summary>
        public static GlobalTutorial instance = null;

        // variables

        private int m_nHeliPadNum = 0;
        private int m_nGuideArrowType = 0;
        private bool m_isButtonEnabled = false;
        private bool m_isCheckHeliPadArea = false;
        private bool m_isTutorialRotation = false;
        private bool m_isFlightRotate = false;
        private bool m_isTutorialControl = false;
        private bool m_isGameEnd = false;
        private bool isFlight = false;

        void Awake()
        {
            // Only the first component to wake claims the reference; any later one leaves it
            // pointing at the first.
            if (instance == null)
            {
                instance = this;
            }
        }

        void OnDestory()
        {
            instance = null;
        }

        #region properties

        /// <summary>
        /// No range check is done here, so any int, including negatives, is stored as given.
        /// </summary>
        public int GuideArrowType
        {
            get { return m_nGuideArrowType; }
            set { m_nGuideArrowType = value; }
        }

        public int HeliPadNum
        {
            get { return m_nHeliPadNum; }
            set { m_nHeliPadNum = value; }
        }

        public bool CheckHeliPadArea
        {
            get { return m_isCheckHeliPadArea; }
            set { m_isCheckHeliPadArea = value; }
        }

        public bool IsButton
        {
            get { return m_isButtonEnabled; }
            set { m_isButtonEnabled = value; }
        }

        public bool IsFlight
        {
            get { return isFlight; }
            set { isFlight = value; }
        }

        public bool IsTutorialRotation
        {
            get { return m_isTutorialRotation; }
            set { m_isTutorialRotation = value; }
        }

        public bool IsFlightRotate
        {
            get { return m_isFlightRotate; }
            set { m_isFlightRotate = value; }
        }

        public bool IsTutorialControl
        {
            get { return m_isTutorialControl; }
            set { m_isTutorialControl = value; }
        }

        /// <summary>
        /// Starts false and changes only when some caller sets it.
        /// </summary>
        public bool IsGameEnd
        {
            get { return m_isGameEnd; }
            set { m_isGameEnd = value; }
        }
        #endregion
    }
}
