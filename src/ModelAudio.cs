/*
 * Plays UI sound presets on one AudioSourceWrapper and background music on another; presets are
 * found by type, and the first match wins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityPickers;

public class ModelAudio : MonoBehaviour
{
	[Serializable]
	public class Preset
	{
		public enum Type
		{
			NONE,
			BUTTON,
			CANCEL,
			CHAT,
			OPTION,
			ROOM,
			TAP,
		}

		public Type type;
		public AudioClip clip;
	}

	public AudioSourceWrapper sourceUI;
	public AudioSourceWrapper sourceBGM;

	[PropertyMapEnum("type")]
	public List<Preset> presets;

	public AudioClip clipBGM;

	public void PlayPresetAudio(Preset.Type type)
	{
		sourceUI.gameObject.SetActive(true);
		// The current UI sound is stopped first, so a missing preset or clip leaves silence.
		sourceUI.Stop();

		var preset = presets.Find(p => p.type == type);
		if(preset != null && preset.clip != null)
		{
			sourceUI.Source.clip = preset.clip;
			sourceUI.Play();
		}	
	}

	public void SetBGMMuffled(bool v)
	{
		// Muffling tweens the BGM level to 0.2 over 0.6 s, and that level is still multiplied by
		// the player's bgm setting.
		sourceBGM.TweenVolume(v ? 0.2f : 1f, 0.6f);
	}

	public void PlayBGM() => PlayBGM(clipBGM);

	public void PlayBGM(AudioClip clip)
	{
		sourceBGM.gameObject.SetActive(true);
		sourceBGM.Source.clip = clip;
		sourceBGM.Play();
	}
}
