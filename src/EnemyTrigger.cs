/*
 * A player-tagged object entering this trigger makes the linked creator place spawn small enemies
 * or a big one, depending on type.
 */
using UnityEngine;

public class EnemyTrigger : MonoBehaviour {
	
	#region Instance variables
	public EnemyCreatorPlace creatorPlace;
	public Constants.EnemyTriggerType type;
	#endregion 
	
	#region Instance methods
	private void Start() {
	}
	
	private void OnTriggerEnter(Collider other) {
		if (other.gameObject.CompareTag("Player")) {
			if (type == Constants.EnemyTriggerType.kSomeEnemies) {
				creatorPlace.ProvokeSmallEnemies();
			}
			else {
				creatorPlace.ProvokeBigEnemy();
			}
			// Disabling the sphere collider makes the trigger fire only once.
			GetComponent<SphereCollider>().enabled = false;
		}
	}
	#endregion
}
