/*
 * Shows a piece of furniture at the tier stored in its FurnitureState. There is one Animator per
 * tier, and only the current one is active. Awake fetches the state by asset name from
 * Model.State, so the Model must already exist. It then subscribes to level-up events to reapply
 * the tier, and OnDestroy unsubscribes. Interactions play a random "Interact{n}" state, which is
 * replayed after every tier change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class FurnitureInstance: MonoBehaviour
{
	public FurnitureData data;
	public List<Animator> tiers;
	[NonSerialized]
	public RoomInstance.Node node;
	[NonSerialized]
	public FurnitureState state;
	public Transform uiMarker;
	public Transform anchorMarker;

	private RoomInstance roomInstance;
	private int tier;
	private int currentInteraction = -1;

	public RoomInstance Room { get => roomInstance; }
	public int Tier { get => tier; set => SetTier(value); }
	Animator currentAnimator
	{
		get => tiers[tier];
	}



	void Awake()
	{
		if (data == null)
			return;
		state = Model.State.FurnitureState(data.name);
		Model.State.onFurnitureStateLevelup += OnStateLevelup;
		Tier = state.tier;
		roomInstance = GetComponentInParent<RoomInstance>();
	}

	void OnDestroy()
	{
		Model.State.onFurnitureStateLevelup -= OnStateLevelup;
	}

	void OnStateLevelup(FurnitureState state)
	{
		if (state != this.state)
			return;
		Tier = state.tier;
	}

	void SetTier(int tier)
	{
		// Only the upper bound is clamped; for example, tier 5 with 3 animators becomes tier 2.
		if (tier >= tiers.Count)
			tier = tiers.Count - 1;
		this.tier = tier;
		for (int i = 0; i < tiers.Count; i ++)
			tiers[i].gameObject.SetActive(i == tier);
		// Playing Clear and stepping the animator 0.1s resets the newly active animator before any
		// running interaction is replayed on it.
		currentAnimator.Play("Clear");
		currentAnimator.Update(0.1f);
		if (currentInteraction >= 0)
			currentAnimator.Play($"Interact{currentInteraction}");
	}

	public void StartInteraction(bool allowLewds = false)
	{
		StopInteraction();
		var count = tiers[tier].runtimeAnimatorController.animationClips.Length;
		if (count <= 1)
			return;
		if (!allowLewds && count > 3)
			count = 3;
		// The int overload of Random.Range excludes its max, so with count 3 the pick is Interact0
		// or Interact1.
		currentInteraction = UnityEngine.Random.Range(0, count - 1);
		currentAnimator.Play($"Interact{currentInteraction}");
	}

	public void StopInteraction()
	{
		currentInteraction = -1;
		tiers[tier].Play("Clear");
	}

	public Vector3 UIMarkerPosition
	{
		get
		{
			if (uiMarker == null)
				return transform.position;
			return uiMarker.position;
		}
	}
}
