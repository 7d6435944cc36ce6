/*
 * Sets its AudioSource volume to a local 0–1 level times the player's setting for its channel
 * (bgm, sfx or voices), or to 0 when muted; for example, level 0.5 with bgm 0.8 gives 0.4. While
 * enabled it listens to Model.State.onVolumeUpdated, and Play re-applies the setting before
 * playing. TweenVolume moves the local level over time in a coroutine, and setting Volume directly
 * cancels a running tween.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioSourceWrapper : MonoBehaviour 
{
	public enum Type
	{
		BGM,
		SFX,
		VOICE
	}

	public Type type;
	
	private AudioSource audioSource;
	public AudioSource Source
	{
		get
		{
			this.audioSource 
				= this.audioSource ?? GetComponent<AudioSource>();
			return audioSource;
		}
	}

	/// <summary>
	/// Waits one frame, then retries the subscription if Enable returned early because Model.State
	/// was still null during OnEnable.
	/// </summary>
	IEnumerator Start()
	{
		yield return true;
		
		// Workaround against odd volume bug
		if(!stateEnabled) OnEnable();
	}

	bool stateEnabled;
	void Enable()
	{
		if(Model.State == null) return;
		stateEnabled = true;
		Model.State.onVolumeUpdated += UpdateVolume;
		UpdateVolume(Model.State.Volume);
	}

	void OnEnable()
	{
		Enable();
	}

	void OnDisable()
	{
		if(!stateEnabled) return;
		Model.State.onVolumeUpdated -= UpdateVolume;
	}

	void UpdateVolume(PlayerState.Volume setting)
	{
		if(setting.muted) 
		{
			Source.volume = 0f;
			return;
		}

		var v = this.volume;
		switch(type)
		{
			case Type.BGM:   v *= setting.bgm;    break;
			case Type.SFX:   v *= setting.sfx;    break;
			case Type.VOICE: v *= setting.voices; break;
		}

		Source.volume = v;
	}

	float volume = 1f;
	public float Volume 
	{ 
		get => volume;
		set => SetVolume(value);
	}

	void SetVolume(float value)
	{
		volume = Mathf.Clamp01(value);
		UpdateVolume(Model.State.Volume);
		if(tween != null) StopCoroutine(tween);
	}

	public void Play()
	{
		UpdateVolume(Model.State.Volume);
		Source.Play();
	}

	public void Stop()
	{
		Source.Stop();
	}

	Coroutine tween;

	public void TweenVolume(float volume, float duration = 1f)
	{
		if(tween != null) StopCoroutine(tween);
		tween = StartCoroutine(CoTweenVolume(volume, duration));
	}

	IEnumerator CoTweenVolume(float target_volume, float duration)
	{
		var from_volume = this.Volume;
		var current_volume = from_volume;
		// t grows by deltaTime/duration each frame, so a 0.6 s tween at 60 fps takes about 36
		// frames. The field is written directly, so SetVolume's tween cancel is not triggered.
		for(var t = 0f; t < 1f; t += Time.deltaTime / duration)
		{
			current_volume = Mathf.Lerp(from_volume, target_volume, t);
			volume = Mathf.Clamp01(current_volume);
			UpdateVolume(Model.State.Volume);
			yield return true;
		}

		volume = Mathf.Clamp01(target_volume);
		UpdateVolume(Model.State.Volume);
	}
}
