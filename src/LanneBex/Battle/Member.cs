/*
 * Drives one participant's battle row: a name label, an HP bar and a background. Numeric stats are
 * stored as strings and parsed back on every property read. Init loads them from a BattlePlayer
 * with current HP set to max, UpdateEnergy redraws the HP fill and stores the new value, DisableUI
 * greys the row, and Clear resets everything to "0".
 */
using LanneBex.Global; 
using UnityEngine;

namespace LanneBex.Battle
{
	// 참여자 정보 표시 UI 담당 스크립트
	public class Member : MonoBehaviour {

		public UILabel m_NameLabel;
		public UISprite	m_HpSrite;
		public UISprite m_HpBGSprite;

		public UISprite m_BGSprite;
		
		
		/// <summary>
		/// Only the user index has a default; the other strings stay null until Init, Clear or a
		/// setter runs, and parsing null throws.
		/// </summary>
		private string m_sUserIndex = "0";
		private string m_sPlaceNum;
		private string m_sAttack;
		private string m_sDefense;
		
		private string m_sMaxHp;
		private string m_sCurrentHp;
		
		/// <summary>
		/// Grey level used for all three colour channels by DisableUI.
		/// </summary>
		private float disableColor = 0.6f;
		
		
		public uint UserIndex{
			get { return uint.Parse (m_sUserIndex); }
			set { m_sUserIndex = System.Convert.ToString (value); }
		}
		
		
		public int  PlaceNum{
			get { return int.Parse (m_sPlaceNum); }
			set { m_sPlaceNum = System.Convert.ToString (value);}
		}
		
		public string UserName {
			get { return m_NameLabel.text; }
			set { m_NameLabel.text = value; }
		}
		
		
		public uint Attack {
			get { return uint.Parse (m_sAttack); }
			set { m_sAttack = System.Convert.ToString (value); }
		}
		
		public uint Defense {
			get { return uint.Parse (m_sDefense); }
			set { m_sDefense = System.Convert.ToString (value); }
		}

		public uint MaxHP {
			get { return  uint.Parse (m_sMaxHp); }
			set { m_sMaxHp = System.Convert.ToString (value); }
		}
		
		/// <summary>
		/// No setter: current HP changes only through Init, Clear and UpdateEnergy.
		/// </summary>
		public uint CurrentHP {
			get { return  uint.Parse (m_sCurrentHp); }
		}
		
		
		public void DisableUI()
		{
			m_BGSprite.color	= new Color(disableColor, disableColor, disableColor);
			m_NameLabel.color	= new Color(disableColor, disableColor, disableColor);
			m_HpBGSprite.color= new Color(disableColor, disableColor, disableColor);
			m_HpSrite.color	= new Color(disableColor, disableColor, disableColor);
		}
		
		
		// 초기 값 대입
		public void	Init( BattlePlayer member )
		{
			m_sUserIndex = System.Convert.ToString (member.userIndex);
			m_sPlaceNum =System.Convert.ToString (member.placeNum);
			
			m_NameLabel.text = member.nickName;
			
			m_sAttack = System.Convert.ToString (member.attack);
			m_sDefense = System.Convert.ToString (member.defense);
			
			m_sMaxHp = System.Convert.ToString (member.hp);
			// A freshly initialised member starts at full health.
			m_sCurrentHp = m_sMaxHp;
		}
		
		
		// 전역 변수 비우기
		public void	Clear()
		{
			m_NameLabel.text = string.Empty;
			m_sUserIndex = "0";
			m_sPlaceNum = "0";
			UserName = string.Empty;
			m_sAttack = "0";
			m_sDefense = "0";
			m_sMaxHp = "0";
			m_sCurrentHp = "0";
		}
		
		
		// 변한 체력을 UI 에 반영
		public void	UpdateEnergy( uint nEnergy )
		{
			// Fill is nEnergy divided by max HP; with max 200 and nEnergy 50, 1/200 * 50 = 0.25.
			float fValue = 1.0f / (float) uint.Parse(m_sMaxHp);
			m_HpSrite.fillAmount = fValue * (float)nEnergy;
		
			m_sCurrentHp = System.Convert.ToString (nEnergy);

		}
	}

}
