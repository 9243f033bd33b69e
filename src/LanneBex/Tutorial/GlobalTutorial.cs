/*
 * Holds the tutorial's shared state in one component reached through the static instance: step
 * number, helipad number, guide arrow type and flags for readiness, flight, tutorial control,
 * helipad-area checking and game end. Each property only stores and returns its field, with no
 * checks or side effects.
 */
using UnityEngine;
namespace LanneBex.Tutorial
{
	public class GlobalTutorial : MonoBehaviour
	{
		public static GlobalTutorial instance;

		int		m_nHeliPadNum;
		int		m_nGuideArrowType;
		int     m_nTutorialStep;

		bool	m_isReady = false;
		bool	m_isCheckHeliPadArea;
		bool	m_isTutorialControl;
		bool	m_isGameEnd = false;
		bool	m_isFlight = false;
		void Awake()
		{
			// Only the first instance to wake becomes the shared one; any later copy leaves it
			// unchanged.
			if (instance == null)
			{
				instance = this;
			}
		}
		void OnDestory(){
			instance = null;
		}
		public int GuideArrowType
		{
			set { m_nGuideArrowType = value; }
			get { return m_nGuideArrowType; }
		}
		public int HeliPadNum
		{
			set { m_nHeliPadNum = value; }
			get { return m_nHeliPadNum; }
		}
		public int TutorialStep
		{
			set { m_nTutorialStep = value; }
			get { return m_nTutorialStep; }
		}
		public bool CheckHeliPadArea
		{
			set { m_isCheckHeliPadArea = value; }
			get { return m_isCheckHeliPadArea; }
		}
		public bool IsFlight
		{
			set { m_isFlight = value; }
			get { return m_isFlight; }
		}
		public bool IsReady
		{
			set { m_isReady = value; }
			get { return m_isReady; }
		}
		public bool IsTutorialControl
		{
			set { m_isTutorialControl = value; }
			get { return m_isTutorialControl; }
		}
		public bool IsGameEnd
		{
			set { m_isGameEnd = value; }
			get { return m_isGameEnd; }
		}
	}
}
