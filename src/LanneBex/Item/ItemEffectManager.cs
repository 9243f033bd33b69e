/*
 * Applies and expires item effects on the local player's battle state by writing fields of
 * GlobalBattle.instance.m_BuffPlayer.itemEffect, with m_OriginalPlayer as the baseline for limits
 * and restores. Opponent items arrive through ProcessEnermyAttack and ApplyControlItem, and
 * self-used items through ProcessInstantly. Each timed effect is recorded in buffItem or
 * deBuffItem, and its Remove method is scheduled by name with Invoke after DurationTime seconds.
 * Each Remove method resets its fields through the RollBack helpers, deletes its key and raises
 * removeDebuffAction. Rage and Protect have no timer and end only when CheckHpBuffItem finds hp
 * outside their band.
 */
using UnityEngine;
using System.Collections.Generic;
using LanneBex.Global;
using Network;
using System;

namespace LanneBex.Item
{
	public class ItemEffectManager : MonoBehaviour
	{
		/// <summary>
		/// Raised at the end of every Remove method, for buffs as well as debuffs, and called
		/// without a null check, so a handler must be assigned before any effect ends.
		/// </summary>
		public Action removeDebuffAction;
		/// <summary>
		/// Set true whenever a debuff is recorded; no removal clears it, so it returns to false
		/// only through SetDebuffApplyState.
		/// </summary>
		private bool isApplyDebuffItem = false;

		/// <summary>
		/// Active self-buffs keyed by item number. Shield and Turn apply only while it is empty,
		/// while Rage and Protect only refuse a second copy of themselves.
		/// </summary>
		private Dictionary<Item_Number, ItemStatus> buffItem = new Dictionary<Item_Number, ItemStatus>();
		/// <summary>
		/// Active debuffs. Nearly every Apply method refuses while it holds any entry, which
		/// normally keeps one debuff at a time and keeps Dictionary.Add from throwing on a
		/// duplicate key.
		/// </summary>
		private	Dictionary<Item_Number, ItemStatus> deBuffItem = new Dictionary<Item_Number, ItemStatus>();

		/// <summary>
		/// Disables attacking for DurationTime unless a debuff is already active; RemoveWaterBomb
		/// copies the original player's flag back.
		/// </summary>
		public void ApplyWaterBomb( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )return;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.DisabledAttack = item.itemEffect.DisabledAttack;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_WaterBomb, item);
			// Unity finds the method by this name string, so renaming the Remove method stops the
			// timer from firing with no compile error; the same holds for every Invoke and
			// CancelInvoke here.
			Invoke("RemoveWaterBomb",item.DurationTime);
		}

		/// <summary>
		/// Routes a control debuff to its Apply method by item number; numbers not listed do
		/// nothing, and TeamKill is not among them.
		/// </summary>
		public void ApplyControlItem( ItemStatus item )
		{
			// Only a timed item is refused here while a debuff is active; one with DurationTime of
			// zero or less passes on, though most Apply methods then refuse it themselves, and
			// online Emp replaces the active debuff.
			if( item.DurationTime > 0 && deBuffItem.Count > 0 )return;
			switch((Item_Number)item.ItemNum)
			{
			case Item_Number.ItemNum_Demon: ApplyDemon( item );	break;
			case Item_Number.ItemNum_Emp: ApplyEmp( item ); break;
			case Item_Number.ItemNum_HeadingLock: ApplyHeadingLock( item ); break;
			case Item_Number.ItemNum_Gravity: ApplyGravity( item ); break;
			case Item_Number.ItemNum_Magnet: ApplyMagnet( item ); break;
			case Item_Number.ItemNum_Oil: ApplyOil( item ); break;
			case Item_Number.ItemNum_Slow: ApplySlow( item ); break;
			case Item_Number.ItemNum_H_Beam: ApplyHBeam( item ); break;
			case Item_Number.ItemNum_V_Beam: ApplyVBeam( item ); break;
			case Item_Number.ItemNum_Tornado: ApplyTornado( item ); break;
			default: break;
			}
			// Runs even when this item was refused, so the flag is re-set whenever any earlier
			// debuff is still held.
			if( deBuffItem.Count > 0 )
				isApplyDebuffItem = true;
		}

		/// <summary>
		/// Heals hp up to the original player's hp, which serves as the maximum, and adds TpUpDown
		/// to the original player's tp. Returns false with nothing changed when hp is already at
		/// that maximum.
		/// </summary>
		private bool ApplyCure(  ItemStatus item )
		{
			uint hp = 0;
			uint tp = 0;
			if( GlobalBattle.instance.m_BuffPlayer.hp >= GlobalBattle.instance.m_OriginalPlayer.hp )
				return false;
			
			// Online, the healed value is written to the player's own row in the team list, found
			// by userIndex, and mirrored to m_BuffPlayer.
			if( GlobalInstance.Instance.IsBattleOnline == true )
			{
				if( GlobalBattle.instance.m_OriginalPlayer.team == (byte)DorreniaPacket.TYPE_TEAM.TYPE_TEAM_RED )
				{
					for( int i = 0 ; i < GlobalBattle.instance.m_RedTeam.Count ; i++)
					{
						if( GlobalBattle.instance.m_RedTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex )
						{
							// The sum is formed in long and then capped; e.g. row hp 700, HpUpDown
							// 500, original hp 1000: 1200 is above the maximum, so the row, hp and
							// m_BuffPlayer all get 1000.
							hp = (uint)((long)GlobalBattle.instance.m_RedTeam[i].hp+item.HpUpDown);
							GlobalBattle.instance.m_RedTeam[i].hp = hp = hp> GlobalBattle.instance.m_OriginalPlayer.hp ? GlobalBattle.instance.m_OriginalPlayer.hp : hp ;
							GlobalBattle.instance.m_BuffPlayer.hp = GlobalBattle.instance.m_RedTeam[i].hp;
							break;
						}
					}
				}
				else
				{
					for( int i = 0 ; i < GlobalBattle.instance.m_BlueTeam.Count ; i++)
					{
						if( GlobalBattle.instance.m_BlueTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex )
						{
							hp = (uint)((long)GlobalBattle.instance.m_BlueTeam[i].hp+item.HpUpDown);
							GlobalBattle.instance.m_BlueTeam[i].hp = hp = hp> GlobalBattle.instance.m_OriginalPlayer.hp ? GlobalBattle.instance.m_OriginalPlayer.hp : hp ;
							GlobalBattle.instance.m_BuffPlayer.hp = GlobalBattle.instance.m_BlueTeam[i].hp;
							break;
						}
					}
				}
				// tp goes to m_OriginalPlayer, not m_BuffPlayer, and is not capped.
				tp = (uint)((long)GlobalBattle.instance.m_OriginalPlayer.tp+item.TpUpDown);
				GlobalBattle.instance.m_OriginalPlayer.tp = tp;
				// The healed hp, clamped as kept above, goes to the server. If the player is not
				// found in its team list, hp is still 0 when it is sent.
				NetworkManager.instance.KeepConnect( new object[]{ DorreniaPacket.CS_Packet.PCS_WAR_HP,(byte)1,GlobalBattle.instance.m_OriginalPlayer.userIndex,hp});
			}
			else
			{
				// Offline only m_BuffPlayer hp changes, with the same cap at the original hp, and
				// nothing is sent.
				hp = (uint)((long)GlobalBattle.instance.m_BuffPlayer.hp+item.HpUpDown);
				GlobalBattle.instance.m_BuffPlayer.hp = hp  > GlobalBattle.instance.m_OriginalPlayer.hp ? GlobalBattle.instance.m_OriginalPlayer.hp : hp;
				tp = (uint)((long)GlobalBattle.instance.m_OriginalPlayer.tp+item.TpUpDown);
				GlobalBattle.instance.m_OriginalPlayer.tp = tp;
			}

			return true;
		}

		/// <summary>
		/// Copies the pitch and roll direction values from the item; RemoveDemon sets both back to
		/// 1.
		/// </summary>
		private void ApplyDemon( ItemStatus item )
		{
			if( deBuffItem.Count > 0  )
				return;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchDirection = item.itemEffect.PitchDirection;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollDirection = item.itemEffect.RollDirection;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_Demon, item);
			Invoke("RemoveDemon",item.DurationTime);
		}

		/// <summary>
		/// Online, Emp cannot stack on itself but does not wait for other debuffs: ApplyCleanse
		/// runs first so Emp takes their place. Offline it is refused while any debuff is active,
		/// like the others.
		/// </summary>
		private void ApplyEmp( ItemStatus item )
		{
			if( GlobalInstance.Instance.IsBattleOnline == true )
			{
				if( deBuffItem.ContainsKey( Item_Number.ItemNum_Emp ) == true )
					return;
				if( deBuffItem.Count > 0 )
					ApplyCleanse();
			}
			else
			{
				if( deBuffItem.Count > 0 )
					return;
			}
			// RemoveEmp later sets all four locks to false rather than restoring earlier values,
			// which also clears locks another effect such as Turn may have set.
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleLock = item.itemEffect.ThrottleLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawLock = item.itemEffect.YawLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchLock = item.itemEffect.PitchLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollLock = item.itemEffect.RollLock;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_Emp, item);
			Invoke("RemoveEmp",item.DurationTime);
		}

		/// <summary>
		/// Locks yaw only; RemoveHeadingLock sets YawLock back to false.
		/// </summary>
		private void ApplyHeadingLock( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )
				return;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawLock = item.itemEffect.YawLock;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_HeadingLock, item);
			Invoke("RemoveHeadingLock",item.DurationTime);
		}

		/// <summary>
		/// Sets tp to zero in the player's team row and in m_BuffPlayer, online or offline; if no
		/// row matches the player, nothing changes. It is not timed and records nothing.
		/// </summary>
		private void ApplyVirus()
		{
			if( GlobalBattle.instance.m_OriginalPlayer.team == (byte)DorreniaPacket.TYPE_TEAM.TYPE_TEAM_RED )
			{
				for( int i = 0 ; i < GlobalBattle.instance.m_RedTeam.Count ; i++)
				{
					if( GlobalBattle.instance.m_RedTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex )
					{
						GlobalBattle.instance.m_RedTeam[i].tp = 0;
						GlobalBattle.instance.m_BuffPlayer.tp = 0;
						break;
					}
				}
			}
			else
			{
				for( int i = 0 ; i < GlobalBattle.instance.m_BlueTeam.Count ; i++)
				{
					if( GlobalBattle.instance.m_BlueTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex )
					{
						GlobalBattle.instance.m_BlueTeam[i].tp = 0;
						GlobalBattle.instance.m_BuffPlayer.tp = 0;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Locks roll only; RemoveMagnet sets RollLock back to false.
		/// </summary>
		private void ApplyMagnet( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )
				return;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollLock = item.itemEffect.RollLock;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_Magnet, item);
			Invoke("RemoveMagnet",item.DurationTime);
		}

		/// <summary>
		/// Copies the four speed-rate multipliers; RemoveOil sets each back to 1.
		/// </summary>
		private void ApplyOil( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )
				return;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleSpeedRate = item.itemEffect.ThrottleSpeedRate;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawSpeedRate = item.itemEffect.YawSpeedRate;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchSpeedRate = item.itemEffect.PitchSpeedRate;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollSpeedRate = item.itemEffect.RollSpeedRate;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_Oil, item);
			Invoke("RemoveOil",item.DurationTime);
		}

		/// <summary>
		/// Zeroes tp like ApplyVirus, but m_BuffPlayer tp becomes zero even when no team row
		/// matches the player.
		/// </summary>
		private void ApplyLethargy( ItemStatus item )
		{
			if( GlobalBattle.instance.m_OriginalPlayer.team == (byte)DorreniaPacket.TYPE_TEAM.TYPE_TEAM_RED )
			{
				for( int i = 0 ; i < GlobalBattle.instance.m_RedTeam.Count ; i++)
				{
					if( GlobalBattle.instance.m_RedTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex )
					{
						GlobalBattle.instance.m_RedTeam[i].tp = 0;
						break;
					}
				}
			}
			else
			{
				for( int i = 0 ; i < GlobalBattle.instance.m_BlueTeam.Count ; i++)
				{
					if( GlobalBattle.instance.m_BlueTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex )
					{
						GlobalBattle.instance.m_BlueTeam[i].tp = 0;
						break;
					}
				}
			}
			GlobalBattle.instance.m_BuffPlayer.tp = 0;
		}

		/// <summary>
		/// Makes the player invincible for DurationTime, but only while no buff at all is active,
		/// so it cannot join Rage, Protect or Turn. Returns false when refused.
		/// </summary>
		private bool ApplyShield( ItemStatus item )
		{
			if( buffItem.Count > 0 )
				return false;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.Invincible = item.itemEffect.Invincible;
			buffItem.Add(Item_Number.ItemNum_Shield, item);
			Invoke("RemoveShield",item.DurationTime);
			return true;
		}

		/// <summary>
		/// Sets the same four rate fields as Oil, but RemoveSlow empties the whole debuff table
		/// when it ends.
		/// </summary>
		private void ApplySlow( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )
				return;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleSpeedRate = item.itemEffect.ThrottleSpeedRate;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawSpeedRate = item.itemEffect.YawSpeedRate;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchSpeedRate = item.itemEffect.PitchSpeedRate;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollSpeedRate = item.itemEffect.RollSpeedRate;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_Slow, item);
			Invoke("RemoveSlow",item.DurationTime);
		}

		/// <summary>
		/// Locks throttle only; RemoveGravity sets ThrottleLock back to false.
		/// </summary>
		private void ApplyGravity( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )
				return;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleLock = item.itemEffect.ThrottleLock;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_Gravity, item);
			Invoke("RemoveGravity",item.DurationTime);
		}

		/// <summary>
		/// Sets DamagePercent and starts no timer; it stays until CheckHpBuffItem ends it, and
		/// RemoveProtect resets DamagePercent to 0.
		/// </summary>
		private bool ApplyProtect( ItemStatus item )
		{
			if( buffItem.ContainsKey(Item_Number.ItemNum_Protect) == true )
				return false;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.DamagePercent = item.itemEffect.DamagePercent;
			buffItem.Add(Item_Number.ItemNum_Protect, item);
			return true;
		}

	

		/// <summary>
		/// Always returns true, so Cleanse counts as used even when no debuff was held.
		/// </summary>
		private bool ApplyCleanse()
		{ 
			int itemNum = 1;
			// Probes keys 1 to 22 once each, passing each debuff held to its removal. Flight and
			// defense removals do nothing, so such an entry stays.
			while( deBuffItem.Count > 0 && itemNum <= (int)Item_Number.ItemNum_TeamKill )
			{
				// Removals delete from deBuffItem inside this loop; that works because the loop
				// walks key numbers, not the dictionary, and it stops early once the table is
				// empty.
				if(  deBuffItem.ContainsKey( (Item_Number)itemNum ) == true )
				{
					ItemStatus item = deBuffItem[ (Item_Number)itemNum ];
				
					// Each effect type goes to its own removal routine; only the control routine
					// cancels a pending timer before removing.
					if( item.effectType == EffectType.Effect_Attack )
						RemoveDebuffAttack( item );
					else if( item.effectType == EffectType.Effect_Defense )
						RemoveDebuffDefense( item );
					else if( item.effectType == EffectType.Effect_Control )
						RemoveDebuffControl( item );
					else
						RemoveDebuffFlight( item );
				}
				itemNum += 1;
			}
			
			return true;
		}

		/// <summary>
		/// Records the item and changes no field; GetApplyBuffItem exposes it to other code and
		/// CheckHpBuffItem ends it.
		/// </summary>
		private bool ApplyRage( ItemStatus item  )
		{
			if( buffItem.ContainsKey(Item_Number.ItemNum_Rage) == true )
				return false;
			buffItem.Add(Item_Number.ItemNum_Rage, item);
			return true;
		}

		/// <summary>
		/// Adds HpUpDown to hp and TpUpDown to tp, and shifts the original player's hp, which other
		/// methods treat as the maximum, by the same HpUpDown. Returns false when tp is already at
		/// the original tp or hp would reach zero or below.
		/// </summary>
		private bool ApplyRecovery(  ItemStatus item  )
		{
			uint hp = 0;
			uint tp = 0;
			// E.g. hp 800 and HpUpDown -200: 600 is above zero, so it passes; hp becomes 600 and
			// the original hp also drops by 200.
			if( GlobalBattle.instance.m_BuffPlayer.tp >= GlobalBattle.instance.m_OriginalPlayer.tp 
			    || ( (long)GlobalBattle.instance.m_BuffPlayer.hp+item.HpUpDown <= 0 ) )  
				return false; 

			if( GlobalInstance.Instance.IsBattleOnline == true )
			{
				if( GlobalBattle.instance.m_OriginalPlayer.team == (byte)DorreniaPacket.TYPE_TEAM.TYPE_TEAM_RED )
				{
					for( int i = 0 ; i < GlobalBattle.instance.m_RedTeam.Count ; i++)
					{
						if( GlobalBattle.instance.m_RedTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex )
						{
							hp = (uint)((long)GlobalBattle.instance.m_RedTeam[i].hp+item.HpUpDown);
							tp = (uint)((long)GlobalBattle.instance.m_RedTeam[i].tp+item.TpUpDown);
							GlobalBattle.instance.m_RedTeam[i].hp = hp;
							GlobalBattle.instance.m_BuffPlayer.hp = hp;
							GlobalBattle.instance.m_RedTeam[i].tp = tp;
							GlobalBattle.instance.m_BuffPlayer.tp = tp;	
							break;
						}
					}
				}
				else
				{
					for( int i = 0 ; i < GlobalBattle.instance.m_BlueTeam.Count ; i++)
					{
						if( GlobalBattle.instance.m_BlueTeam[i].userIndex == GlobalBattle.instance.m_OriginalPlayer.userIndex )
						{
							hp = (uint)((long)GlobalBattle.instance.m_BlueTeam[i].hp+item.HpUpDown);
							tp = (uint)((long)GlobalBattle.instance.m_BlueTeam[i].tp+item.TpUpDown);
							GlobalBattle.instance.m_BlueTeam[i].hp = hp;
							GlobalBattle.instance.m_BuffPlayer.hp = hp;
							GlobalBattle.instance.m_BlueTeam[i].tp = tp;
							GlobalBattle.instance.m_BuffPlayer.tp = tp;	
							break;
						}
					}
				}
				// Online, tp is not capped, and the new hp is sent in a PCS_WAR_ATTACK packet
				// together with the login user index.
				GlobalBattle.instance.m_OriginalPlayer.hp = (uint)((long)GlobalBattle.instance.m_OriginalPlayer.hp+item.HpUpDown);
				NetworkManager.instance.KeepConnect( new object[]{ DorreniaPacket.CS_Packet.PCS_WAR_ATTACK,hp,GlobalInstance.Instance.m_Login.UserIndex,(ushort)0 });
			}
			else 
			{
				hp = (uint)((long)GlobalBattle.instance.m_BuffPlayer.hp+item.HpUpDown);
				tp = (uint)((long)GlobalBattle.instance.m_BuffPlayer.tp+item.TpUpDown);
				GlobalBattle.instance.m_BuffPlayer.hp = hp;
				// Offline, tp is capped at the original tp, while hp is not clamped.
				GlobalBattle.instance.m_BuffPlayer.tp = tp > GlobalBattle.instance.m_OriginalPlayer.tp ? GlobalBattle.instance.m_OriginalPlayer.tp : tp;
				GlobalBattle.instance.m_OriginalPlayer.hp = (uint)((long)GlobalBattle.instance.m_OriginalPlayer.hp+item.HpUpDown);
			}
			return true;
		}

		/// <summary>
		/// Copies only the roll direction; RemoveHBeam sets it back to 1.
		/// </summary>
		private void ApplyHBeam( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )
				return;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollDirection= item.itemEffect.RollDirection;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_H_Beam, item);
			Invoke("RemoveHBeam",item.DurationTime);
		}

		/// <summary>
		/// Reached only through ProcessEnermyAttack. Puts m_BuffPlayer on the other team: blue
		/// becomes red, and any other value becomes blue. RemoveTeamKill copies the original team
		/// back.
		/// </summary>
		private void ApplyTeamKill( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )
				return;

			GlobalBattle.instance.m_BuffPlayer.itemEffect.ChangeTeam = item.itemEffect.ChangeTeam;
			GlobalBattle.instance.m_BuffPlayer.team = (GlobalBattle.instance.m_OriginalPlayer.team == (byte)DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE) ? (byte)DorreniaPacket.TYPE_TEAM.TYPE_TEAM_RED : (byte)DorreniaPacket.TYPE_TEAM.TYPE_TEAM_BLUE;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_TeamKill, item);
			Invoke("RemoveTeamKill",item.DurationTime);
		}

		/// <summary>
		/// Copies only the throttle direction; RemoveVBeam sets it back to 1.
		/// </summary>
		private void ApplyVBeam( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )
				return;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleDirection = item.itemEffect.ThrottleDirection;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_V_Beam, item);
			Invoke("RemoveVBeam",item.DurationTime);
		}

		/// <summary>
		/// Applies four locks and a yaw speed while no buff is active and returns false otherwise;
		/// RemoveTurn sets the locks to false and YawSpeed to 0.
		/// </summary>
		private bool ApplyTurn(  ItemStatus item  )
		{
			if( buffItem.Count > 0 )
				return false;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleLock = item.itemEffect.ThrottleLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawLock = item.itemEffect.YawLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchLock = item.itemEffect.PitchLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollLock = item.itemEffect.RollLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawSpeed = item.itemEffect.YawSpeed;
			buffItem.Add(Item_Number.ItemNum_Turn, item);
			Invoke("RemoveTurn",item.DurationTime);
			return true;
		}

		/// <summary>
		/// Copies speed and lock for all four axes; RemoveTornado sets the speeds to 0 and the
		/// locks to false.
		/// </summary>
		private void ApplyTornado( ItemStatus item )
		{
			if( deBuffItem.Count > 0 )
				return;

			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleSpeed = item.itemEffect.ThrottleSpeed;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleLock = item.itemEffect.ThrottleLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawSpeed = item.itemEffect.YawSpeed;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawLock = item.itemEffect.YawLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchSpeed = item.itemEffect.PitchSpeed;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchLock = item.itemEffect.PitchLock;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollSpeed = item.itemEffect.RollSpeed;
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollLock = item.itemEffect.RollLock;
			isApplyDebuffItem = true;
			deBuffItem.Add(Item_Number.ItemNum_Tornado, item);
			Invoke("RemoveTornado",item.DurationTime);
		}

		/// <summary>
		/// Ends Rage or Protect once hp leaves the band between zero and a share of the original
		/// hp; a caller must invoke it after hp changes, because these buffs have no timer.
		/// </summary>
		public void CheckHpBuffItem()
		{
			if( buffItem == null )return;
			if( buffItem.Count > 0 )
			{
				if( buffItem.ContainsKey( Item_Number.ItemNum_Rage ) == true )
				{
					ItemStatus item = buffItem[Item_Number.ItemNum_Rage];
					// The share is -CheckHP percent; e.g. original hp 1000 and CheckHP -30 give
					// 300, so the buff stays while hp is 1 to 300 and ends above 300 or at 0.
					uint hp = (uint)( (float)GlobalBattle.instance.m_OriginalPlayer.hp * ( -item.CheckHP * 0.01f ) );
					if( GlobalBattle.instance.m_BuffPlayer.hp > hp 
					    || GlobalBattle.instance.m_BuffPlayer.hp <= 0 )
						RemoveRage();
				}
				
				if( buffItem.ContainsKey( Item_Number.ItemNum_Protect ) == true )
				{
					ItemStatus item = buffItem[Item_Number.ItemNum_Protect];
					uint hp = (uint)( (float)GlobalBattle.instance.m_OriginalPlayer.hp * ( -item.CheckHP * 0.01f ) );
					if( GlobalBattle.instance.m_BuffPlayer.hp > hp
					    || GlobalBattle.instance.m_BuffPlayer.hp <= 0 )
						RemoveProtect();
				}
			}
		}

		/// <summary>
		/// Returns the Rage item while it is active and null otherwise; no other buff is returned.
		/// </summary>
		public ItemStatus GetApplyBuffItem()
	    {
			if( buffItem.Count > 0 )
			{
				if( buffItem.ContainsKey( Item_Number.ItemNum_Rage ) == true )
				{
					return buffItem[Item_Number.ItemNum_Rage];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the active debuff with the lowest item number from 1 to 22, or null when none is
		/// held.
		/// </summary>
		public ItemStatus GetApplyDebuffItem()
		{       
            if (deBuffItem == null)
                return null;

			if( deBuffItem.Count > 0 )
			{

				for( int i = 1  ; i < 23  ; i++ )
				{
					if( deBuffItem.ContainsKey( (Item_Number)i ) == true )
					{
						return deBuffItem[(Item_Number)i];
					}
				}
			} 
			return null;
		}

		/// <summary>
		/// Reads AttackPercent from the shared item table for any item number, active or not, and
		/// returns 0 when the number is unknown.
		/// </summary>
		public int GetAttackPercent( uint itemNum )
		{
			ItemStatus item = LanneBex.Manager.ItemManager.Instance.GetItem( itemNum );
			if( item == null )
				return 0;
			return item.itemEffect.AttackPercent;
		}

		public bool IsApplyDebuffItem()
		{
			return isApplyDebuffItem;
		}

		/// <summary>
		/// Entry point for an opponent's item; numbers not listed are ignored. WaterBomb and
		/// TeamKill are timed, while Virus and Lethargy act once.
		/// </summary>
		public void ProcessEnermyAttack( ItemStatus item )
		{
			switch((Item_Number)item.ItemNum)
			{
			case Item_Number.ItemNum_WaterBomb: ApplyWaterBomb( item); break;
			case Item_Number.ItemNum_Virus: ApplyVirus(); break;
			case Item_Number.ItemNum_Lethargy:  ApplyLethargy( item );  break;
			case Item_Number.ItemNum_TeamKill: ApplyTeamKill( item );  break;
			default: break;
			}
		}
		
		/// <summary>
		/// Applies a self-used item and returns whether it took effect; numbers not listed return
		/// false.
		/// </summary>
		public bool ProcessInstantly( ItemStatus item )
		{

			bool applyEffect = false;
			switch((Item_Number)item.ItemNum)
			{
			case Item_Number.ItemNum_Cure:  applyEffect = ApplyCure( item ); break;
			case Item_Number.ItemNum_Recovery: applyEffect = ApplyRecovery( item ); break;
			case Item_Number.ItemNum_Turn: applyEffect = ApplyTurn( item ); break;
			case Item_Number.ItemNum_Shield: applyEffect = ApplyShield( item ); break;
			case Item_Number.ItemNum_Cleanse: applyEffect = ApplyCleanse(); break;
			case Item_Number.ItemNum_Rage: applyEffect = ApplyRage(item); break;
			case Item_Number.ItemNum_Protect: applyEffect = ApplyProtect(item); break;
			default: break;
			}
			return applyEffect;
		}

		private void RemoveDebuffAttack( ItemStatus item )
		{
			if( (Item_Number)item.ItemNum == Item_Number.ItemNum_WaterBomb )
				RemoveWaterBomb();
		}
		
		
		/// <summary>
		/// Each case cancels the pending timer by name before removing, so the scheduled removal
		/// does not run a second time.
		/// </summary>
		private void RemoveDebuffControl( ItemStatus item )
		{
			switch((Item_Number)item.ItemNum)
			{
			case Item_Number.ItemNum_Demon: CancelInvoke("RemoveDemon"); RemoveDemon();	break;
			case Item_Number.ItemNum_Emp: CancelInvoke("RemoveEmp"); RemoveEmp(); break;
			case Item_Number.ItemNum_Gravity: CancelInvoke("RemoveGravity"); RemoveGravity(); break;
			case Item_Number.ItemNum_HeadingLock: CancelInvoke("RemoveHeadingLock"); RemoveHeadingLock(); break;
			case Item_Number.ItemNum_Magnet: CancelInvoke("RemoveMagnet"); RemoveMagnet(); break;
			case Item_Number.ItemNum_Oil: CancelInvoke("RemoveOil"); RemoveOil(); break;
			case Item_Number.ItemNum_H_Beam: CancelInvoke("RemoveHBeam"); RemoveHBeam(); break;
			case Item_Number.ItemNum_Slow: CancelInvoke("RemoveSlow"); RemoveSlow(); break;
			case Item_Number.ItemNum_V_Beam: CancelInvoke("RemoveVBeam"); RemoveVBeam(); break;
			case Item_Number.ItemNum_Tornado: CancelInvoke("RemoveTornado"); RemoveTornado();	break;
			default: break;
			}
		}
		
		private void RemoveDebuffDefense( ItemStatus item )
		{
			
		}
		
		private void RemoveDebuffFlight( ItemStatus item )
		{
			
		}
		

		/// <summary>
		/// Runs either from its timer or from ApplyCleanse through RemoveDebuffControl; the key
		/// check lets it run when the entry is already gone.
		/// </summary>
		private void RemoveDemon()
		{
			RollBackPitchDirection();
			RollBackRollDirection();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_Demon) == true )
				deBuffItem.Remove( Item_Number.ItemNum_Demon );
			removeDebuffAction();
		}

		private void RemoveEmp()
		{
			RollBackThrottleLock();
			RollBackYawLock();
			RollBackPitchLock();
			RollBackRollLock();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_Emp) == true )
				deBuffItem.Remove( Item_Number.ItemNum_Emp );
			removeDebuffAction();
		}

		private void RemoveHeadingLock()
		{
			RollBackYawLock();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_HeadingLock) == true )
				deBuffItem.Remove( Item_Number.ItemNum_HeadingLock );
			removeDebuffAction();
		}

		private void RemoveGravity()
		{
			RollBackThrottleLock();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_Gravity) == true )
				deBuffItem.Remove( Item_Number.ItemNum_Gravity );
			removeDebuffAction();
		}

		private void RemoveMagnet()
		{
			RollBackRollLock();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_Magnet) == true )
				deBuffItem.Remove( Item_Number.ItemNum_Magnet );
			removeDebuffAction();
		}
		
		private void RemoveOil()
		{	
			RollBackThrottleSpeedRate();
			RollBackYawSpeedRate();
			RollBackPitchSpeedRate();
			RollBackRollSpeedRate();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_Oil) == true )
				deBuffItem.Remove( Item_Number.ItemNum_Oil );
			removeDebuffAction();
		}

		/// <summary>
		/// Raises removeDebuffAction even though Protect is a buff.
		/// </summary>
		private void RemoveProtect()
		{
			RollBackDamagePercent();
			if( buffItem.ContainsKey(Item_Number.ItemNum_Protect) == true )
				buffItem.Remove( Item_Number.ItemNum_Protect );
			removeDebuffAction();
		}

		/// <summary>
		/// Rage set no field, so only the key is dropped.
		/// </summary>
		private void RemoveRage()
		{
			if( buffItem.ContainsKey(Item_Number.ItemNum_Rage) == true )
				buffItem.Remove( Item_Number.ItemNum_Rage );
			removeDebuffAction();
		}

		private void RemoveHBeam()
		{
			RollBackRollDirection();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_H_Beam) == true )
				deBuffItem.Remove( Item_Number.ItemNum_H_Beam );
			removeDebuffAction();
		}

		private void RemoveShield()
		{
			RollBackInvincible();
			if( buffItem.ContainsKey(Item_Number.ItemNum_Shield) == true )
				buffItem.Remove( Item_Number.ItemNum_Shield );
			removeDebuffAction();
		}
	
		
		/// <summary>
		/// Empties the whole debuff table, not only the Slow key, after setting the four rates back
		/// to 1.
		/// </summary>
		private void RemoveSlow()
		{
			RollBackThrottleSpeedRate();
			RollBackYawSpeedRate();
			RollBackPitchSpeedRate();
			RollBackRollSpeedRate();
			deBuffItem.Clear();
			removeDebuffAction();
		}

		/// <summary>
		/// Restores both ChangeTeam and team from m_OriginalPlayer.
		/// </summary>
		private void RemoveTeamKill()
		{
			RollBackTeamKill();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_TeamKill) == true )
				deBuffItem.Remove( Item_Number.ItemNum_TeamKill );
			removeDebuffAction();
		}

		private void RemoveVBeam()
		{
			RollBackThrottleDirection();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_V_Beam) == true )
				deBuffItem.Remove( Item_Number.ItemNum_V_Beam );
			removeDebuffAction();
		}

		private void RemoveTurn()
		{
			RollBackThrottleLock();
			RollBackYawLock();
			RollBackPitchLock();
			RollBackRollLock();
			RollBackYawSpeed();
			if( buffItem.ContainsKey(Item_Number.ItemNum_Turn) == true )
				buffItem.Remove( Item_Number.ItemNum_Turn );
			removeDebuffAction();
		}

		private void RemoveWaterBomb()
		{
			RollBackDisabledAttack();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_WaterBomb) == true )
				deBuffItem.Remove( Item_Number.ItemNum_WaterBomb );
			removeDebuffAction();
		}

		private void RemoveTornado()
		{
			RollBackThrottleSpeed();
			RollBackThrottleLock();
			RollBackYawSpeed();
			RollBackYawLock();
			RollBackPitchSpeed();
			RollBackPitchLock();
			RollBackRollSpeed();
			RollBackRollLock();
			if( deBuffItem.ContainsKey(Item_Number.ItemNum_Tornado) == true )
				deBuffItem.Remove( Item_Number.ItemNum_Tornado );
			removeDebuffAction();
		}


		/// <summary>
		/// Resets to 0 rather than to the original player's value.
		/// </summary>
		private void RollBackDamagePercent()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.DamagePercent = 0;
		}

		/// <summary>
		/// Copies the original player's value back instead of using a fixed default.
		/// </summary>
		private void RollBackDisabledAttack()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.DisabledAttack = GlobalBattle.instance.m_OriginalPlayer.itemEffect.DisabledAttack;
		}

		private void RollBackInvincible()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.Invincible = GlobalBattle.instance.m_OriginalPlayer.itemEffect.Invincible;
		}

		/// <summary>
		/// Direction fields default to 1.
		/// </summary>
		private void RollBackPitchDirection()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchDirection = 1;
		}
		
		private void RollBackPitchLock()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchLock = false;
		}
		
		/// <summary>
		/// Speed fields default to 0, while speed-rate fields default to 1.
		/// </summary>
		private void RollBackPitchSpeed()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchSpeed = 0;
		}
		
		private void RollBackPitchSpeedRate()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchSpeedRate = 1;
		}
		
		private void RollBackRollDirection()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollDirection = 1;
		}
		
		private void RollBackRollLock()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollLock = false;
		}
		
		private void RollBackRollSpeed()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollSpeed = 0;
		}
		
		private void RollBackRollSpeedRate()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.RollSpeedRate = 1;
		}

		private void RollBackTeamKill()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ChangeTeam = GlobalBattle.instance.m_OriginalPlayer.itemEffect.ChangeTeam;
			GlobalBattle.instance.m_BuffPlayer.team = GlobalBattle.instance.m_OriginalPlayer.team;
		}

		private void RollBackThrottleDirection()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleDirection = 1;
		}
	

		private void RollBackThrottleLock()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleLock = false;
		}
		
		private void RollBackThrottleSpeed()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleSpeed = 0;
		}
		
		private void RollBackThrottleSpeedRate()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleSpeedRate = 1;
		}
		
		private void RollBackYawLock()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawLock = false;
		}
		
		private void RollBackYawSpeed()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawSpeed = 0;
		}
		
		private void RollBackYawSpeedRate()
		{
			GlobalBattle.instance.m_BuffPlayer.itemEffect.YawSpeedRate = 1;
		}


		/// <summary>
		/// The only way in this class to set the debuff flag back to false.
		/// </summary>
		public void SetDebuffApplyState( bool isApply )
		{
			isApplyDebuffItem = isApply;
		}

	}

}
