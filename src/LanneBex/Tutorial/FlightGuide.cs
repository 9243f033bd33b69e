/*
 * Shows and hides one arrow object and plays named clips on its Animation component, with the
 * public direction strings holding clip names for callers to pass in. PlayArrow records the clip
 * name so that ChangePlayArrow can stop the Arrow_Enable clip and replay the recorded one.
 */
using UnityEngine;

namespace LanneBex.Tutorial
{
	public class FlightGuide : MonoBehaviour
	{

		public GameObject m_Arrow;

		public string arrowUP;
		public string arrowDown;
		public string arrowFront;
		public string arrowBack;
		public string arrowLeft;
		public string arrowRight;


		private string m_sAniName;

		enum FlightGuideType { GUIDE_NONE, GUIDE_HAND_TURN, GUIDE_TAKEOFF, GUIDE_UP_ONE, GUIDE_UP_TWO, GUIDE_DOWN, GUIDE_FRONT, GUIDE_BACK, GUIDE_LEFT, GUIDE_RIGHT, GUIDE_STOP, GUIDE_YAW, GUIDE_ETC };
		private FlightGuideType m_GuideType;

		enum FlightGuideText { READYONE, READYONE_SUB, READYTWO };



		private TextAsset m_Text;

		private string m_sArrowEnable = "Arrow_Enable";

		// Use this for initialization
		void Start()
		{
			m_GuideType = FlightGuideType.GUIDE_NONE;
		}



		public void PlayArrow(string sName)
		{
			m_sAniName = sName;

			m_Arrow.SetActive(true);
			m_Arrow.GetComponent<Animation>().Play(sName);
		}

		void ChangePlayArrow()
		{
			// Clears any pending Invoke of this method by name, so a scheduled switch does not
			// fire a second time.
			CancelInvoke("ChangePlayArrow");
			m_Arrow.GetComponent<Animation>().Stop(m_sArrowEnable);
			m_Arrow.GetComponent<Animation>().Play(m_sAniName);
		}


		public void StopArrow(string sName)
		{
			m_Arrow.GetComponent<Animation>().Stop(sName);
			m_Arrow.SetActive(false);
		}
	}
}
