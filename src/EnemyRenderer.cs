/*
 * Removes the owning enemy once no camera sees its renderer.
 */
using UnityEngine;

public class EnemyRenderer : MonoBehaviour {
	
	#region Instance variables
	public Enemy parent;
	#endregion 
	
	#region Instance Methods
	private void OnBecameInvisible() {
		parent.Remove();
	}
	#endregion
}
