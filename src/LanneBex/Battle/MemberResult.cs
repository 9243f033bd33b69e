/*
 * Writes one player's nickname, contribution, kill count and rank as text into four labels.
 */
using UnityEngine;
namespace LanneBex.Battle
{
	public class MemberResult : MonoBehaviour
	{
		public UILabel nickNameLabel;
		public UILabel contrubutionLabel;
		public UILabel killLabel;
		public UILabel rankLabel;


		public void SetInfo(string nick, uint contrubution, ushort kill, uint rank)
		{
			nickNameLabel.text = nick;
			contrubutionLabel.text = contrubution.ToString ();
			killLabel.text = kill.ToString ();
			rankLabel.text = rank.ToString ();
		}

	}
}
