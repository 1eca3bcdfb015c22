using UnityEngine;

/// <summary>
/// Plays the music and sound effects; it sits on Prefab/AudioCenter, which lives through every
/// scene. There is no sound here: it logs what would play.
/// </summary>
public class AudioCentre : MonoBehaviour
{
	public static AudioCentre INSTANCE;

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
		LoggerHelper.Log("Music " + name);
	}
}
