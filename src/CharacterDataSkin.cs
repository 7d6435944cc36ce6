/*
 * An asset for one visual variant of a character, holding a Spine skeleton, a portrait prefab, the
 * dialogue text colour, an animator controller, assorted sprites and a description.
 */
using UnityEngine;
using Spine.Unity;
using UnityPickers;


[CreateAssetMenu(menuName = "Data/Character Skin")]
public class CharacterDataSkin: ScriptableObject
{
	[AssetPicker("")]
	[SerializeField, HideInInspector]
	public SkeletonDataAsset avatar;

	public string fullname = "";
	[AssetPicker("")]
	public PortraitInstance portrait;
	public Color dialogueColor = Color.white;

	public RuntimeAnimatorController animatorController;
	[Header("Misc sprites")]
	public Sprite chibi;
	public Sprite highlight1;
	public Sprite highlight2;
	public Sprite head1;
	public Sprite head2;
	[TextArea]
	public string description;
}
