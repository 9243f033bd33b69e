/*
 * Shows the end-of-battle result screen for two teams. Start fills a result row for every player
 * of each team from GlobalBattle and then opens the tab of the local player's team. Each tab
 * switch shows one team's panel, swaps the on/off tab graphics and picks victory, defeat or draw
 * text from the winner as seen by that tab's team. The menu button hands off to the
 * LoadSceneManager found on the scene object named "Load Manager".
 */
using LanneBex.Global;
using LanneBex.Manager;
using UnityEngine;


namespace LanneBex.Battle
{
	public class BattleResult : MonoBehaviour
	{
		public GameObject m_ButtonMenu;

		public GameObject blueTeam;
		public GameObject redTeam;

		public GameObject tabBlueOn;
		public GameObject tabBlueOff;

		public GameObject tabRedOn;
		public GameObject tabRedOff;

		public GameObject textVictory;
		public GameObject textDefeat;
		public GameObject textDraw;

		/// <summary>
		/// Result rows, one per player slot; index b here matches index b in GlobalBattle's team
		/// list.
		/// </summary>
		public MemberResult[] memberBlue;
		public MemberResult[] memberRed;

		//Load Manager 
		private LoadSceneManager sceneManager;
		private GameObject m_LoadingBar;


		// Use this for initialization
		void Start ()
		{ 
			// GameObject.Find returns null when no object is named "Load Manager", so this line
			// needs that object in the scene.
			sceneManager = GameObject.Find("Load Manager").GetComponent<LoadSceneManager>();
			SetMember();

			// Only a red team value opens the red tab; any other team value opens the blue tab.
			if(GlobalBattle.instance.m_OriginalPlayer.team == (byte)Network.DorreniaPacket.TYPE_TEAM.TYPE_TEAM_RED)
				EnableRedTab();
			else
				EnableBlueTab();
		}

		public void ButtonTabBlue(){ 
			EnableBlueTab();
		} 
 
		public void ButtonBattleMenu() { 
			sceneManager.MoveScene("BattleMenu");
		}

		public void ButtonTabRed()
		{
			EnableRedTab();
		}



		//Enable Blue Team
		void EnableBlueTab()
		{
			blueTeam.SetActive(true);
			redTeam.SetActive(false);

			tabBlueOn.SetActive(true);
			tabBlueOff.SetActive(false);

			tabRedOn.SetActive(false);
			tabRedOff.SetActive(true);

			// Judged from blue's side: a red win shows defeat, and any winTeam value other than
			// draw or red counts as a blue victory.
			if(GlobalBattle.instance.winTeam   == (byte)Network.DorreniaPacket.TYPE_PSC_WAR_END.TYPE_PSC_WAR_END_DRAW)
			{
				textDraw.SetActive(true);
				textVictory.SetActive(false);
				textDefeat.SetActive(		false);
			}
			else if(GlobalBattle.instance.winTeam == (byte)Network.DorreniaPacket.TYPE_PSC_WAR_END.TYPE_PSC_WAR_END_RED) 
			{
				textDefeat.SetActive(true); 
				textVictory.SetActive(false);
				textDraw.SetActive(		false);
			}		
			else
			{
 textVictory.SetActive(true);
			 textDefeat.SetActive(false);
			 textDraw.SetActive(		false); 
			}
		}

		//Enable Red Team
		void EnableRedTab() 
		{
			redTeam.SetActive(true);
			blueTeam.SetActive(false);

			tabRedOn.SetActive(true);
			tabRedOff.SetActive(false);

			tabBlueOn.SetActive(false);
			tabBlueOff.SetActive(true);

			// Mirror of the blue tab: a red win shows victory, and any value other than draw or
			// red shows defeat.
			if(GlobalBattle.instance.winTeam == (byte)Network.DorreniaPacket.TYPE_PSC_WAR_END.TYPE_PSC_WAR_END_DRAW)
			{
				textDraw.SetActive(true);
				textVictory.SetActive(false);
				textDefeat.SetActive(false);
			}
			else if(GlobalBattle.instance.winTeam == (byte)Network.DorreniaPacket.TYPE_PSC_WAR_END.TYPE_PSC_WAR_END_RED) 
			{
				 
				 textVictory.SetActive(true);
				 textDraw.SetActive(false);
				 textDefeat.SetActive(false);
				
			}
			
			else 
			{
				textDefeat.SetActive(true); 

				textVictory.SetActive(false);
				textDraw.SetActive(		false);

			}
		} 


		/// <summary>
		/// Activates and fills the row at each index that has a team entry; rows past the team
		/// count keep their scene state, and the arrays need at least as many rows as players or
		/// indexing throws.
		/// </summary>
		void SetMember()
		{
			for(int b = 0; b < GlobalBattle.instance.m_BlueTeam.Count; ++b) 
			{
				memberBlue [b].gameObject.SetActive (true); 
				memberBlue[b].SetInfo (GlobalBattle.instance.m_BlueTeam[b].nickName,
										GlobalBattle.instance.m_BlueTeam[b].contribution,
										GlobalBattle.instance.m_BlueTeam[b].killCount,
										GlobalBattle.instance.m_BlueTeam[b].ranking);
			}
			for(int b = 0; b < GlobalBattle.instance.m_RedTeam.Count; ++b) 
			{
				memberRed [b].gameObject.SetActive (true);
				memberRed[b].SetInfo (GlobalBattle.instance.m_RedTeam[b].nickName,
					GlobalBattle.instance.m_RedTeam[b].contribution,
					GlobalBattle.instance.m_RedTeam[b].killCount,
					GlobalBattle.instance.m_RedTeam[b].ranking);
			} 
			 
		}


	}

}
