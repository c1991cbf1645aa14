/*
 * Added to the room's camera by RoomController; nothing calls a member of it.
 */
using UnityEngine;

public class InfoHelper : MonoBehaviour
{
}
