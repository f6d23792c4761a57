/*
 * Activates at most one randomly chosen rain or snow effect when the scene starts, driven by a
 * persisted start counter.
 */
using System;
using UnityEngine;

public class EffectsHandler : MonoBehaviour {
    public GameObject[] rainEffects;
    public GameObject[] snowEffects;

    private void Start()
    {
        PlaceRain();
    }

    private void PlaceRain()
    {
        int val = Controller.GetRainCount();
        Controller.SetRainCount();
        // Uses the count from before the increment: 5, 10 and 15 give rain, 6, 12 and 18 give
        // snow, and 30 gives rain.
        if (val % 5 == 0 && val > 1)
        {
            GameObject rainEffect = rainEffects[UnityEngine.Random.Range(0, rainEffects.Length)];
            rainEffect.SetActive(true);
        }
        else if (val % 6 == 0 && val > 1)
        {
            GameObject snowEffect = snowEffects[UnityEngine.Random.Range(0, snowEffects.Length)];
            snowEffect.SetActive(true);
        }
    }
}
