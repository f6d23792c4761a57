using UnityEngine;

/// <summary>
/// Holds the game's sound sources: one-shot sounds for battle start, lose, win, family and boss,
/// and the day and night background loops.
/// </summary>
public class SoundManager : MonoBehaviour 
{
	public AudioSource battleStartSource;
	public AudioSource loseSource;
	public AudioSource winSource;
	public AudioSource familySource;
	public AudioSource bossSource;
	public AudioSource dayBackgroundSource;
	public AudioSource nightBackgroundSource;
	
	#region Sounds
	
	public void PlayBattleStartSound()
	{
		battleStartSource.Play();
	}
	
	public void PlayLoseSound()
	{
		loseSource.Play();
	}
	
	public void PlayWinSound()
	{
		winSource.Play();
	}
	
	public void PlayFamilySound()
	{
		familySource.Play();
	}
	
	public void PlayBossSound()
	{
		bossSource.Play();
	}
	
	/// <summary>
	/// Plays the background of the time of day and stops the other one.
	/// </summary>
	public void PlayBackgroundSound(bool isDay)
	{
		AudioSource playing = isDay ? dayBackgroundSource : nightBackgroundSource;
		AudioSource stopped = isDay ? nightBackgroundSource : dayBackgroundSource;
		stopped.Stop();
		if (!playing.isPlaying)
		{
			playing.Play();
		}
	}
	
	#endregion Sounds
}
