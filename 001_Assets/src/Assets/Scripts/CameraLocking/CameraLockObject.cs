/*
 * Marks a point that a camera locks onto and holds two health-display objects.
 */
using UnityEngine;

public class CameraLockObject : MonoBehaviour 
{
	public GameObject EnemyHealthLock;

	public GameObject HealthLock;
}
