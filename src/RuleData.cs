/*
 * A game-rule asset with external links, news text, starting hearts, gacha cost, the stamina cap,
 * hearts gained per tap and the recovery time.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Rule")]
public class RuleData: ScriptableObject
{
	[Header("Info")]
	public string linkPatreon;
	public string linkTwitter;

	[TextArea]
	public string messageNews;

	[Header("Resources")]
	public int startingHearts = 500;
	public int gachaCost = 500;

	[Header("Hearts")]
	public int maxStamina = 125;
	public int gainPerTap = 1;
	public int recoveringTime = 60;
}
