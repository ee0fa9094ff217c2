/*
 * Keeps the game's sound clips and a pool of audio sources alive across scene loads, hands out
 * pool sources in turn and plays them at the options' sound volume.
 */
using UnityEngine;

public class SoundCore : MonoBehaviour
{
	public	AudioClip	SoundTileMatch;
	public	AudioClip	SoundTileMatch2;
	public	AudioClip	SoundTileHit1;
	public	AudioClip	SoundTileHit2;	
	public	AudioClip	SoundBoardFinished;
	public	AudioClip	SoundGotStar;
	public	AudioClip	SoundHint;
	public	AudioClip	SoundStar;
	public	AudioClip	SoundBuy;


	public	AudioSource		[]	AudioSources;
	private	int					PreviousAudioSource					= -1;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// SceneMain.Instance must already exist when this Awake runs.
		SceneMain.Instance.TheSoundCore = this;
	}

	/// <summary>
	/// Rotates from the last index used and skips looping sources that are playing: with three free
	/// sources, calls return 0, 1, 2, 0. If all are busy looping, the cycle ends back on its
	/// starting slot, which is returned anyway.
	/// </summary>
	public AudioSource GetNextAudioSource()
	{
		AudioSource aSource = null;

		int count = 0;
		while(count <= AudioSources.GetUpperBound(0))
		{
			PreviousAudioSource++;
			if(PreviousAudioSource > AudioSources.GetUpperBound(0))
			{
				PreviousAudioSource = 0;
			}
			aSource = AudioSources[PreviousAudioSource];

			if(aSource != null && aSource.loop && aSource.isPlaying)  // disregard looping ones
			{
				aSource = null;
				count++;
				continue;
			}
			else
			{
				break;
			}
		}

		if(aSource == null)
		{
			aSource = AudioSources[PreviousAudioSource];
		}

		return aSource;
	}

	public void PlaySound(AudioSource theSound)
	{
		if(theSound != null)
		{
			theSound.volume = Globals.TheOptions.SoundVolume;
			theSound.Play();
		}
	}

	public void PlaySoundDelayed(AudioSource theSound, float delay)
	{
		if(theSound != null)
		{
			theSound.volume = Globals.TheOptions.SoundVolume;
			theSound.PlayDelayed(delay);
		}
	}
}
