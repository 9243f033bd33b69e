/*
 * Blocks input during startup. Awake limits the UI camera to the FadeScreen layer, and Start plays
 * the loading clip. The coroutine then polls every 0.1 s until the global init-script count equals
 * its maximum, and then plays the fade. EndFade restores the Default layer, hides this object, and
 * runs the start-scene callback once.
 */
using UnityEngine;
using System.Collections;
using LanneBex.Global;
using LanneBex.Manager;

namespace LanneBex.Common
{
	public class FadeScreen : MonoBehaviour
	{
		public System.Action	m_StartScene;
		public GameObject		m_LoadingText;
		public GameObject		m_LoadingScene;

		private UICamera		m_Camera;
		public bool				m_isPlay;

		void Awake()
		{
			// Needs a scene object named "Camera" that carries a UICamera, or Awake throws.
			m_Camera = GameObject.Find("Camera").GetComponent<UICamera>();

			//처음 시작에.. 모든 터치 이벤트 막기
			m_Camera.eventReceiverMask = ( 1 << LayerMask.NameToLayer( "FadeScreen" ) );
		}

		void Start()
		{
			m_isPlay = false;

			this.GetComponent<Animation>().Play("Loading_scene");

			StartCoroutine( CheckWaitLoading() );
		}

		System.Collections.IEnumerator CheckWaitLoading()
		{

			bool isEnd = false;

			while( isEnd == false )
			{
				yield return new WaitForSeconds(0.1f);

				// Only exact equality ends the wait, so the loop keeps polling until both counts
				// match.
				if( GlobalInstance.Instance.InitScriptCurrentCount == GlobalInstance.Instance.InitScriptMaxCount )
				{
					this.GetComponent<Animation>().Stop();
					m_LoadingScene.SetActive(false);

					this.GetComponent<Animation>().Play("FadeScreen");
					isEnd = true;
					break;
				}
			}
		}

		public void EndFade()
		{
			//다 닫아. .터치 이벤트 받아. 
			m_Camera.eventReceiverMask = ( 1 << LayerMask.NameToLayer( "Default" ) );
			this.gameObject.SetActive(false);

			if( m_StartScene != null )
			{
				m_StartScene();
				// Cleared after the call, so a second EndFade does not start the scene again.
				m_StartScene = null;
			}
		}
	}
}
