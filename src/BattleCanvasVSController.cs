/*
 * Shows a versus splash for a fight: it turns itself on, fires the Animator's Show trigger when
 * one exists, fills in both nicknames, then hides itself after two seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ElriVex;
using ElriVex.Command;

public class BattleCanvasVSController : MonoBehaviour
{
	public Text AttackerName;
	public Text DefenderName;

	public IEnumerator ShowVS(FFightUpdate wizardFight)
	{
		gameObject.SetActive(true);
		Animator animator = this.GetComponent<Animator> ();
		if (animator != null) {
			animator.SetTrigger ("Show");
		}
		this.AttackerName.text = UserProfile.userInfo.nickname;
		this.DefenderName.text = wizardFight.defenderNickname;
		yield return new UnityEngine.WaitForSeconds(2);
		gameObject.SetActive(false);
	}
}
