/*
 * Drains a radial sprite from full to empty over a cooldown, then reports the slot number through
 * a callback. StartCooltime resets the state, fills the sprite and activates the object; Update
 * then drains it each frame.
 */
using UnityEngine;
using System;
using LanneBex.Manager;

namespace LanneBex.Common
{
	public class Cooltime : MonoBehaviour
	{
		public	UISprite	m_Spr;
		public System.Action<int>	m_EndCooltimeAction;

		private float		fCoolTime = 0f;
		private float		fCurrentTime = 0f;
		private int			nSlotNum;
		private int			itemType;
		private bool		isStart = false;

		void Update()
		{
			if( isStart )
			{
				float standard = 1 / fCoolTime;

				// The cooldown is treated as milliseconds: each frame removes
				// deltaTime*1000/fCoolTime. For example, 2000 with a 0.02 s frame removes 0.01, so
				// the sprite empties in 100 frames (2 s).
				float fill = m_Spr.fillAmount - Time.deltaTime * 1000 * standard;

				fCurrentTime += Time.deltaTime;

				if( fill <= 0.0f )
				{
					fill = 0.0f;
					isStart = false;

					// Called without a null check, so StartCooltime must be given a non-null
					// action.
					m_EndCooltimeAction( nSlotNum );
				}

				m_Spr.fillAmount = fill;
			}
		}

		public	void StartCooltime( float cooltime, int slotNum, int type, System.Action<int> action )
		{
			Debug.Log("1.StartCooltime");
			Debug.Log("slot : " + slotNum + " / cooltime : " + cooltime );
			fCoolTime = cooltime;
			fCurrentTime = 0;
			nSlotNum = slotNum;
			itemType = type;
			m_EndCooltimeAction = action;
			m_Spr.fillAmount = 1.0f;
			isStart = true;
			gameObject.SetActive( true );
		}
	}
}
