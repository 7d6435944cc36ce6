/*
 * Shows or hides a sweat emote by toggling its Animator's GameObject, which starts hidden.
 */
using UnityEngine;

public class AvatarEmote : MonoBehaviour 
{
	public Animator emote_sweat;

	public bool Sweat 
	{
		get => emote_sweat.gameObject.activeSelf;
		set => emote_sweat.gameObject.SetActive(value);
	}

	void Start()
	{
		emote_sweat.gameObject.SetActive(false);
	}
}
