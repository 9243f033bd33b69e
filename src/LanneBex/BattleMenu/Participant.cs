/*
 * Shows one battle-room member in the room list. UpdateInfo copies a BattlePlayer's stats and four
 * item counts into private fields. It then sets the nickname label, the Lorvovan icon, the leader
 * icon, the ready marker and the kick-out button from the shared room and login state. Item counts
 * come from the flight slots or the drive slots, depending on the global battle mode. The info
 * button reports the cached user index and team through a callback, and the getters return the
 * cached values.
 */
using UnityEngine;
using System;
using System.Text;
using LanneBex;
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Etc;

namespace LanneBex.BattleMenu
{
	public class Participant : MonoBehaviour
	{
		/// <summary>
		/// ButtonInfo calls this with the cached user index and team; while it is null, the button
		/// does nothing.
		/// </summary>
		public System.Action<uint, byte>	m_CheckStatusAction;
		public System.Action<uint>			m_KickOutAction;
		public GameObject		m_LeaderIcon;
		public GameObject		m_Ready;
		public GameObject		m_AllSet;
		public GameObject		m_ButtonOut;
		public UISprite 		m_LorvovanIconSpr;
		public UILabel			m_NameLabel;

		private string			sNick;
		private uint			nHp;
		private uint			nTp;
		private uint			nATK;
		private uint			nDEF;
		private uint			nLevel;
		private uint			nUserIndex;
		private byte			bTeam;
		private byte			bLorvovanType;
		private byte			bReady;
		/// <summary>
		/// Four slot counts at indexes 0 to 3, filled by UpdateInfo; GetItemNum and IsItemExists
		/// index into it directly, so any other index throws.
		/// </summary>
		private uint[]			nItemNum = new uint[4];

		private bool			isKickOut;

		public void	ButtonInfo()
		{
			if( m_CheckStatusAction != null )
				m_CheckStatusAction( nUserIndex, bTeam );
		}

		/// <summary>
		/// Only sets isKickOut; once it is set, any later press returns at once.
		/// </summary>
		public void	ButtonOut()
		{
			Debug.Log ("1.ButtonOut");
			if( isKickOut )
				return;

			isKickOut = true;
		}
		
		/// <summary>
		/// Ready and AllSet are always switched as a pair, so exactly one of them is visible
		/// afterwards.
		/// </summary>
		public void	DisableAllSet()
		{
			m_Ready.SetActive( true );
			m_AllSet.SetActive( false );
		}
		
		public void	DisableButtonOut()
		{
			m_ButtonOut.SetActive( false );
		}
		
		public void	DisableLeaderIcon()
		{
			m_LeaderIcon.SetActive( false );
		}
		
		public void	EnableAllSet()
		{
			m_Ready.SetActive( false );
			m_AllSet.SetActive( true );
		}
		
		public void	EnableButtonOut()
		{
			m_ButtonOut.SetActive( true );
		}
		
		public void	EnableLeaderIcon()
		{
			m_LeaderIcon.SetActive( true );
		}
		
		public uint GetATK()
		{
			return nATK;
		}
		
		public uint GetDEF()
		{
			return nDEF;
		}
		
		public uint GetHP()
		{
			return nHp;
		}
		
		public uint GetItemNum( int index )
		{
			return nItemNum[ index ];
		}
		
		public uint GetLevel()
		{
			return nLevel;
		}
		
		public string GetNick()
		{
			return sNick;
		}
		
		public uint GetTP()
		{
			return nTp;
		}
		
		/// <summary>
		/// True only for a positive count, so an empty slot (count 0) reports false.
		/// </summary>
		public bool IsItemExists( int slotNum )
		{
			if( nItemNum[slotNum] > 0 )
				return true;

			return false;
		}
		
		/// <summary>
		/// Tiger and rhino get their own sprites; any other byte, including an unknown one, falls
		/// back to the wolf icon.
		/// </summary>
		public void SetLorvovanIcon( byte bLorvovan )
		{
			if( bLorvovan == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_TIGER )
				m_LorvovanIconSpr.spriteName = "Icon_tiger";
			else if( bLorvovan == (byte)Network.DorreniaPacket.TYPE_DRON_CHARTERS.TYPE_DRON_CHARTERS_RHINO )
				m_LorvovanIconSpr.spriteName = "Icon_rhino";
			else
				m_LorvovanIconSpr.spriteName = "Icon_wolf";
		}
		
		public void SetUserIndex(uint nUser)
		{
			nUserIndex = nUser;
		}
		
		/// <summary>
		/// sNick keeps the full name, but the label shows at most 7 characters plus "..."; for
		/// example, "Commander" (9 characters) is shown as "Command...". A null name throws at
		/// Length.
		/// </summary>
		public void SetUserNickName(string sName)
		{
			StringBuilder sb = new StringBuilder();
			
			sNick = sName;
			
			if( sName.Length > 7 )
			{
				sb.Append( sName.Substring(0,7) );
				sb.Append( "..." );
				
				m_NameLabel.text = sb.ToString();
			}
			else
			{
				m_NameLabel.text = sName;
			}
		}

		public void	UpdateInfo( LanneBex.Global.BattlePlayer member )
		{
			nUserIndex			= member.userIndex;
			sNick				= member.nickName;
			bTeam				= member.team;
			bLorvovanType		= member.droneType;
			bReady				= member.ready;
			nATK				= member.attack;
			nDEF				= member.defense;
			nTp					= member.tp;
			nHp					= member.hp;
		
			// Only the Normal mode reads the flight slots; every other mode reads the drive slots.
			if( GlobalBattle.instance.battleMode == (int)BattleType.Normal )
			{
				nItemNum[0] = member.flightSlotOne;
				nItemNum[1] = member.flightSlotTwo;
				nItemNum[2] = member.flightSlotThree;
				nItemNum[3] = member.flightSlotFour;
			}
			else
			{
				nItemNum[0] = member.driveSlotOne;
				nItemNum[1] = member.driveSlotTwo;
				nItemNum[2] = member.driveSlotThree;
				nItemNum[3] = member.driveSlotFour;
			}

			SetUserNickName( sNick );
			SetLorvovanIcon( bLorvovanType );

			// The leader's row shows the leader icon and never shows AllSet; any other row shows
			// AllSet only when ready equals 1.
			if( GlobalBattle.instance.m_Room.leaderIndex == member.userIndex )
			{
				EnableLeaderIcon();
				DisableAllSet();
			}
			else
			{
				DisableLeaderIcon();

				if( bReady == 1 )
					EnableAllSet();
				else
					DisableAllSet();
			}

			// The kick button appears only when the local player is the room leader and this row
			// belongs to someone else; all other cases hide it.
			if( GlobalInstance.Instance.m_Login.UserIndex != GlobalBattle.instance.m_Room.leaderIndex )
				DisableButtonOut();
			else
			{
				if( member.userIndex != GlobalInstance.Instance.m_Login.UserIndex )
					EnableButtonOut();
				else
					DisableButtonOut();
			}
		}
	}
}
