/*
 * A serializable wrapper around a scene path whose serialization callbacks are empty.
 */
using UnityEngine;
using System;


[Serializable]
public class SerializedSceneAsset: ISerializationCallbackReceiver
{
	public string path;
	public void OnAfterDeserialize() {}
	public void OnBeforeSerialize() {}
}
