/*
 * A character portrait that shows an expression by activating the direct child named after a Mood
 * value. It also sets the sorting order and alpha of all child SpriteRenderers. The mood map is
 * built lazily on the first mood change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PortraitInstance: MonoBehaviour
{
	public enum Mood
	{
		none,
		normal,
		happy,
		angry,
		blush,
		sad,
		wow,
		disgust,
		awkward,
		yan,
	}

	private Mood currentMood;
	private Dictionary<Mood, GameObject> moods;
	private HashSet<SpriteRenderer> sprites;
	public SpriteRenderer baseSpriteRenderer;
	public List<Sprite> baseMods;

	public void SetSortingLayer(int order)
	{
		var renderers = GetComponentsInChildren<SpriteRenderer>(true);
		foreach (var renderer in renderers)
		{
			renderer.sortingOrder = order;
		}
	}

	public float alpha { set => SetAlpha(value); }
	void SetAlpha(float alpha)
	{
		if (sprites == null)
			sprites = new HashSet<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>(true));
		foreach (var sprite in sprites)
		{
			var color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
	}

	public Mood CurrentMood { get => currentMood; set => SetMood(value); }

	void SetMood(Mood mood)
	{
		SetupMoods();
		currentMood = mood;
		foreach (var item in moods.Values)
			item.gameObject.SetActive(false);
		// A mood with no matching child, such as none, leaves every mood object hidden.
		if (moods.ContainsKey(mood))
			moods[mood].SetActive(true);
	}

	void SetupMoods()
	{
		if (this.moods != null)
			return;
		this.moods = new Dictionary<Mood, GameObject>();
		foreach (Transform child in transform)
		{
			Mood childMood = Mood.none;
			// Enum.TryParse is case-sensitive here, so a child must be named exactly like the
			// value, for example "happy".
			if (Enum.TryParse(child.gameObject.name, out childMood))
				this.moods[childMood] = child.gameObject;
		}
	}
}
