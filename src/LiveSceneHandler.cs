/*
 * Shows the live combination picked by Controller, then advances that value for next time.
 */
using UnityEngine;

public class LiveSceneHandler : MonoBehaviour
{
	public GameObject[] liveCombinations;
	// Use this for initialization
	private void Start ()
	{
		int val = Controller.GetCombinationValue();
		liveCombinations[val].SetActive(true);
		Controller.UpdateCombinationValue();
	}
	
}
