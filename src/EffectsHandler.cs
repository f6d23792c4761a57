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
        // The count is read before incrementing, so this scene uses the pre-increment value; every
        // fifth start (from 5) shows rain, other multiples of 6 show snow.
        int val = Controller.GetRainCount();
        Controller.SetRainCount();
        // Rain wins when both match, as at 30.
        if (val % 5 == 0 && val > 1)
        {
            GameObject effect1 = rainEffects[UnityEngine.Random.Range(0, rainEffects.Length)];
            effect1.SetActive(true);
        }
        else if (val % 6 == 0 && val > 1)
        {
            GameObject effect0 = snowEffects[UnityEngine.Random.Range(0, snowEffects.Length)];
            effect0.SetActive(true);
        }
    }
}
