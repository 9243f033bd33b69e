/*
 * Holds Google Play Games resource IDs as constants and a login flag. InitializeGPGS clears the
 * flag, so IsLogin reads false until a login result is stored.
 */
using UnityEngine;

namespace Lorvovan
{
	public class GoogleSignUp
	{
		//	google res id info
		public const string achievement_firstwin = "ACHIEVEMENT_FIRSTWIN_ID";
		public const string achievement_beginnerpilot = "ACHIEVEMENT_BEGINNERPILOT_ID";
		public const string leaderboard_ = "LEADERBOARD_ID";
		public const string achievement_beginnerdriver = "ACHIEVEMENT_BEGINNERDRIVER_ID";
		public const string achievement_firstlose = "ACHIEVEMENT_FIRSTLOSE_ID";
		public const string achievement_levelup = "ACHIEVEMENT_LEVELUP_ID";

		public bool IsLogin { get; set; }

		//Connect Google Play
		public void InitializeGPGS()
		{
			Debug.Log("1.InitializeGPGS");
			IsLogin = false;
		}

		public void LoginGPGS()
		{
		}

		/// <summary>
		/// Stores the login result as the flag, so a failed login leaves IsLogin false.
		/// </summary>
		private void LoginGPGSAction (bool result)
		{
			Debug.Log("1.LoginGPGSAction : " + result);
			IsLogin = result;
		}
	}
}
