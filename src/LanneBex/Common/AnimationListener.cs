/*
 * Relays the end of four animation stages to assignable event delegates. Each End_ method runs its
 * own delegate only when one is assigned.
 */
using UnityEngine;

namespace LanneBex.Common
{
	public class AnimationListener : MonoBehaviour
	{
		public EventDelegate	m_Open;
		public EventDelegate	m_Close;
		public EventDelegate	m_FirstEtc;
		public EventDelegate	m_SecondEtc;

		public void End_Open()
		{
			if( m_Open != null )
				m_Open.Execute();
		}

		public void End_Close()
		{
			if( m_Close != null )
				m_Close.Execute();
		}

		public void End_FirstEtc()
		{
			if( m_FirstEtc != null )
				m_FirstEtc.Execute();
		}

		public void End_SecondEtc()
		{
			if( m_SecondEtc != null )
				m_SecondEtc.Execute();
		}
	}
}
