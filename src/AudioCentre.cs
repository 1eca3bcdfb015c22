using UnityEngine;

/// <summary>
/// Plays the music and sound effects; it sits on Prefab/AudioCenter, which lives through every
/// scene. There is no sound here: it keeps what would play and logs it.
/// </summary>
public class AudioCentre : MonoBehaviour
{
	public static AudioCentre INSTANCE;

	public string BackgroundMusic;

	void Awake()
	{
		INSTANCE = this;
	}

	public void PlayFX(string name)
	{
		LoggerHelper.Log("FX " + name);
	}

	public void PlayBackgroundMusic(string name)
	{
		BackgroundMusic = name;
		LoggerHelper.Log("Music " + name);
	}
}
