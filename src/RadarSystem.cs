using UnityEngine;

/// <summary>
/// Radar on the player, switched on by GameController once the camera comes on.
/// </summary>
public class RadarSystem : MonoBehaviour 
{
}
