/*
 * Holds session-only values; GameplayMediator reads currentRoom to pick the room it plays.
 */
using UnityEngine;

public class ModelSession : MonoBehaviour
{
	public bool intro = false;
	public int mainMenuPage = 3;

	public RoomData currentRoom;

	void Start()
	{
	}
}
