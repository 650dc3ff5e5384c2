using UnityEngine;

/// <summary>
/// Marks an obstacle that AI cars steer around; CarAI reads only its transform.
/// </summary>
public class Obstacle : MonoBehaviour 
{
}
