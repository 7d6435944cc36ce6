/*
 * A singleton that holds the game's state, data, scene, session and audio models. The first
 * instance survives scene loads, and later duplicates destroy themselves. The static accessors
 * return null until an instance has run Awake.
 */
using UnityEngine;


public class Model : MonoBehaviour
{
	private static Model instance;
	public ModelState state;
	public ModelData data;
	public ModelScene scene;
	public ModelSession session;
	public ModelAudio audio;
	public static Model Instance { get => instance; }
	public static ModelState State { get => instance?.state; }
	public static ModelData Data { get => instance?.data; }
	public static ModelScene Scene { get => instance?.scene; }
	public static ModelSession Session { get => instance?.session; }
	public static ModelAudio Audio { get => instance?.audio; }
	public static RuleData Rule { get => Data?.rule; }

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
