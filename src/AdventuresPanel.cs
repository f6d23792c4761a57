using UnityEngine;

/// <summary>
/// Panel shown at the start and at the end of an adventure: title, heading, description and the
/// stars earned.
/// </summary>
public class AdventuresPanel : MonoBehaviour 
{
	public UILabel titleLabel;
	public UILabel headingLabel;
	public UILabel descriptionLabel;
	public GameObject[] stars;
	
	/// <summary>
	/// Shows the panel; starCount -1 shows no stars.
	/// </summary>
	public void Init(Constants.AdventuresPanelType type, string title, string heading, string description, int starCount)
	{
		titleLabel.text = title;
		headingLabel.text = heading;
		descriptionLabel.text = description;
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < starCount);
		}
		gameObject.SetActive(true);
	}
}
