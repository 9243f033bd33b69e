/*
 * Shows a damage or heal number as up to three digit sprites and then plays a matching animation;
 * EndEffect destroys the whole object. The value is split into hundreds, tens and ones, leading
 * zero digits are hidden, and sprite names are a prefix plus one digit.
 */
using UnityEngine;

namespace LanneBex.Battle
{
	public class ValueEffect : MonoBehaviour {

		public UISprite		m_Hundred;
		public UISprite		m_Ten;
		public UISprite		m_One;

		public void	StartEffect(int value,ValueType type)
		{
			// For 457: nHundred 4, value becomes 57, nTen 5, nOne 7.
			int nHundred = value / 100;
			value %= 100;

			int nTen = value / 10;
			int nOne = value % 10;

			if(type == ValueType.Damage_Value)
			{
				// The damage branch reads each position and writes it back unchanged, so damage
				// digits stay where they are placed.
				Vector3	hundredPos = m_Hundred.transform.localPosition;
				m_Hundred.transform.localPosition = hundredPos;

				Vector3 tenPos = m_Ten.transform.localPosition;
				m_Ten.transform.localPosition = tenPos;

				Vector3 onePos = m_One.transform.localPosition;
				m_One.transform.localPosition = onePos;


				if(nHundred > 0)
				{
					m_Hundred.spriteName	= "DamageNum_" + nHundred.ToString();
					m_Ten.spriteName		= "DamageNum_" + nTen.ToString();
					m_One.spriteName		= "DamageNum_" + nOne.ToString();	
				}
				else if(nTen > 0)
				{
					// Two-digit case: for 42 the hundreds sprite is hidden, m_Ten shows 4 and
					// m_One shows 2.
					m_Hundred.gameObject.SetActive(false);
					m_Ten.spriteName	= "DamageNum_" + nTen.ToString();
					m_One.spriteName	= "DamageNum_" + nOne.ToString();
					
				}
				else
				{
					// Single-digit case: the ones value is drawn on m_Ten and m_One is hidden, so
					// 7 shows "DamageNum_7" on the middle sprite.
					m_Hundred.gameObject.SetActive(false);
					m_One.gameObject.SetActive(false);
					m_Ten.spriteName	= "DamageNum_" + nOne.ToString();
				}

				GetComponent<Animation>().Play("DamageValue");
			}
			else// Heal
			{
				Vector3	hundredPos = m_Hundred.transform.localPosition;
				// Heal digits are moved 50 units right in local space, and each call adds another
				// 50.
				hundredPos.x += 50.0f;
				m_Hundred.transform.localPosition = hundredPos;
				
				Vector3 tenPos = m_Ten.transform.localPosition;
				tenPos.x += 50.0f;
				m_Ten.transform.localPosition = tenPos;
				
				Vector3 onePos = m_One.transform.localPosition;
				onePos.x += 50.0f;
				m_One.transform.localPosition = onePos;


				if(nHundred > 0)
				{
					m_Hundred.spriteName	= "HealNum_" + nHundred.ToString();
					m_Ten.spriteName		= "HealNum_" + nTen.ToString();
					m_One.spriteName		= "HealNum_" + nOne.ToString();	
				}
				else if(nTen > 0)
				{
					m_Hundred.gameObject.SetActive(false);
					m_Ten.spriteName	= "HealNum_" + nTen.ToString();
					m_One.spriteName	= "HealNum_" + nOne.ToString();
					
				}
				else
				{
					m_Hundred.gameObject.SetActive(false);
					m_One.gameObject.SetActive(false);
					m_Ten.spriteName	= "HealNum_" + nOne.ToString();
				}
				
				// The clip name must exist on this object's Animation component for anything to
				// play.
				GetComponent<Animation>().Play("HealValue");

			 
			}
		} 

		/// <summary>
		/// Removes the whole effect object, not just this component.
		/// </summary>
		public void		EndEffect()
		{
			Destroy(gameObject);
		}
	}
}
