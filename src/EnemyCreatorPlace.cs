using UnityEngine;

/// <summary>
/// Spawn point that wakes its assigned small and big enemies.
/// </summary>
public class EnemyCreatorPlace : MonoBehaviour
{
	public Enemy[] smallEnemies;
	public Enemy bigEnemy;
	
	void Start()
	{
	}
	
	public void ProvokeSmallEnemies()
	{
		//Just treat everything as non-kinematic
		for (int i = 0; i < smallEnemies.Length; i++)
		{
			// Kinematic is turned off before provoking so the rigidbody velocity set in DoPhysics
			// moves the enemy.
			smallEnemies[i].rigidbody.isKinematic = false;
			smallEnemies[i].Provoked(false);
		}
	}
	
	public void ProvokeBigEnemy()
	{
		//Just treat everything as non-kinematic
		bigEnemy.rigidbody.isKinematic = false;
		bigEnemy.Provoked(false);
	}
}
