/*
 * Shows each family member object only when member i+1 is unlocked, so array slot 0 holds member
 * 1.
 */
using UnityEngine;

public class FamilyPanel : MonoBehaviour {
	public GameObject[] familyMembers;
	
	// Use this for initialization
	void Start () {	
	}
	
	public void CheckForVisibleMembers() {
		for (int i=0; i<familyMembers.Length; i++) {
			familyMembers[i].SetActive(Controller.IsFamilyMemberUnlocked(i+1));
		}
	}
}
