/*
 * Sets up a level-select button with its number, a lock overlay when locked, and star sprites.
 * Earned stars keep their sprite; the rest switch to the "_Background" variant. Locked levels hide
 * all stars.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour 
{
	public	UISprite[]	starSprites;
	public	UISprite	lockSprite;
	public	UILabel		numberLabel;
	
	// Use this for initialization
	private void Start () 
	{
	}
	
	public void Init(int levelNumber, bool isUnlocked, int stars)
	{
		numberLabel.text = levelNumber.ToString();
		lockSprite.gameObject.SetActive(!isUnlocked);
		if(isUnlocked)
		{
			for(int i = 0; i < starSprites.Length; i++)
			{
				string spriteName = starSprites[i].spriteName;
				// Star i is earned when i < stars; the Contains check stops the suffix being added
				// twice.
				if(i + 1 > stars && !spriteName.Contains("Background"))
				{
					spriteName += "_Background";
				}
				starSprites[i].spriteName = spriteName;
			}
		}
		else
		{
			for(int i = 0; i < starSprites.Length; i++)
			{
				starSprites[i].gameObject.SetActive(false);
			}
		}
	}
}
