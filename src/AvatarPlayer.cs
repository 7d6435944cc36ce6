/*
 * Drives a sprite avatar's Animator. A skin supplies the animator controller, OnEnable reapplies
 * the skin and plays defaultAnim, and PlayWalk and PlayIdle pick the "1" or "2" state from the
 * direction. Reset and OnValidate set up and preview the object in the editor.
 */
using UnityEngine;

public class AvatarPlayer : MonoBehaviour
{
	[AttributeAnimSuggest]
	public string defaultAnim = "Idle1";

	public CharacterDataSkin skin;

	public AvatarEmote emote;

	Animator _animator;    
	Animator animator
	{
		get
		{
			// Unity's bool check fetches the Animator again if the cached one was destroyed.
			if(!this._animator)  
			{
				this._animator = GetComponent<Animator>();   
			}   

			return _animator;       
		}
	} 

	SpriteRenderer _spriteRenderer;
	SpriteRenderer spriteRenderer
	{
		get
		{
			if(!_spriteRenderer)
			{
				_spriteRenderer = GetComponent<SpriteRenderer>();
			}
			return _spriteRenderer;
		}
	}

	void Start()
	{
		// Replaces any emote assigned in the inspector with the AvatarEmote on this same
		// GameObject.
		emote = GetComponent<AvatarEmote>();
	}

	void OnEnable()
	{
		if(skin != null)
		{
			SetCharacterSkin(skin);
		}
		
		if(defaultAnim != null && defaultAnim.Length > 0)
		{
			animator.Play(defaultAnim, 0);
		}
	}

	public void SetCharacterSkin(CharacterDataSkin skin)
	{
		this.skin = skin;
		animator.runtimeAnimatorController = skin.animatorController;
		// Rebind resets the Animator's bindings and state after the controller swap.
		animator.Rebind();
	}

	void Reset()
	{
		var rt = GetComponent<RectTransform>();
		if(rt == null) rt = this.gameObject.AddComponent<RectTransform>();

		// One unit wide and 1.5 tall, with the pivot at bottom centre, so the position is the
		// bottom edge.
		rt.sizeDelta = new Vector2(1f, 1.5f);
		rt.pivot = new Vector2(0.5f, 0f);

		if(GetComponent<SpriteRenderer>() == null)
		{
			this.gameObject.AddComponent<SpriteRenderer>();
		}

		if(GetComponent<Animator>() == null)
		{
			this.gameObject.AddComponent<Animator>();
		}

		GetComponent<SpriteRenderer>().hideFlags = HideFlags.NotEditable;
		GetComponent<Animator>().hideFlags = HideFlags.NotEditable;
	}

	void OnValidate()
	{
		spriteRenderer.hideFlags = HideFlags.NotEditable;

		if(skin != null 
		&& animator != null 
		&& Application.isEditor)
		{
			SetCharacterSkin(skin);
		}

		if(animator != null
		&& animator.gameObject.activeInHierarchy
		&& animator.runtimeAnimatorController != null
		&& Application.isEditor)
		{
			if(!animator.GetCurrentAnimatorStateInfo(0).IsName(defaultAnim))
			{
				animator.Play(defaultAnim, 0, 0);
				// In edit mode the Animator does not advance by itself, so a manual Update applies
				// the first frame of defaultAnim.
				animator.Update(Time.deltaTime);
			}
		}
	}

	public void PlayWalk(bool backward)
	{
		animator.Play(backward ? "Walk2" : "Walk1", 0);
	}

	public void PlayIdle(bool backward)
	{
		animator.Play(backward ? "Idle2" : "Idle1", 0);
	}

	class AttributeAnimSuggest : PropertyAttribute { }
}
