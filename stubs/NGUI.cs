// Stand-in for the NGUI widgets the scripts set: a slider's value, a sprite's name, a label's text.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public float value = 1f;
}

public class UISprite : MonoBehaviour
{
	public string spriteName = string.Empty;
}

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}
