/*
 * Each time it is enabled, shows the invite reward as "+N" and hides the reward group when the
 * reward is zero or negative.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CyreVex;
using CyreVex.Utilities;
using CyreVex.SDK;
public class InviteFriendButton: MonoBehaviour
{
	public GameObject RewardedGroup;
	public TextMeshProUGUI RewardNumber;
	private void OnEnable()
	{
		RewardNumber.text = string.Format("+{0}", GameSettings.InvitedReward);
		RewardedGroup.SetActive(GameSettings.InvitedReward > 0);
	}
}
