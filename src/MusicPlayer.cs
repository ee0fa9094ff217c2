/*
 * Plays the clips in Songs one after another, either in slot order or at random without repeats,
 * skipping null slots. Start registers the player with SceneMain, picks a random starting index
 * and plays it. A coroutine then polls every half second and starts the next song once playback
 * stops. With a single slot the clip loops and no polling starts. StartFadeOut lowers the volume
 * frame by frame under a timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
	public AudioSource TheAudioSource;
	public AudioClip[] Songs;
	
	public bool PickRandomSong = false;
	
	public int CurrentIndex;
	
	/// <summary>
	/// Indexes already played in the current random cycle, used to avoid repeats.
	/// </summary>
	public List<int> PreviousSongs = new List<int>() { };
	
	private bool isLooping;
	
	/// <summary>
	/// Non-null only while a fade-out runs; FadeOutUpdate stops once it is set back to null.
	/// </summary>
	private kTimer FadeOut;
	
	// ===========================================================
	// Methods
	// ===========================================================	
	
	private void Start()
	{
		SceneMain.Instance.TheMusicPlayer = this;
		
		// PlayNextSong sets isLooping before the check below, so a one-slot array never starts the
		// polling coroutine.
		CurrentIndex = GetRandomIndex();
		PlayNextSong();
		
		if (isLooping == false) StartCoroutine(CheckSongFinished());
	}
	
	private int GetRandomIndex()
	{
		// Range's int overload excludes the maximum, so with 4 songs (upper bound 3) this returns
		// 0 to 3.
		return UnityEngine.Random.Range(0, Songs.GetUpperBound(0) + 1);
	}
	
	private void PlayNextSong()
	{
		if(PickRandomSong) {
			if (Songs.GetUpperBound(0) != 0) {
				CurrentIndex = GetRandomIndex();
				// Loops forever if every slot is null.
				while (PreviousSongs.Contains(CurrentIndex) || Songs[CurrentIndex] == null) {
				    CurrentIndex = GetRandomIndex();
				}
			}
			else CurrentIndex = 0;
			
			PlaySong(Songs[CurrentIndex]);
		}
		else {
			// In order mode, null slots are skipped with wrap-around to index 0.
			while (Songs[CurrentIndex] == null) {
				CurrentIndex++;
				if (CurrentIndex > Songs.GetUpperBound(0)) CurrentIndex = 0;
			}
			PlaySong(Songs[CurrentIndex]);
		}
		
		PreviousSongs.Add(CurrentIndex);
		// Clears history once every song in a filled slot has played, so a fresh unplayed index
		// always remains.
		if (PreviousSongs.Count >= Songs.Count(song => song != null)) PreviousSongs = new List<int>(); // if we've played through all the songs at random we start over to avoid infinite loop
		
		// After playing, CurrentIndex points one past the song, wrapping to 0, so the next ordered
		// call starts there.
		CurrentIndex++;
		if (CurrentIndex > Songs.GetUpperBound(0)) CurrentIndex = 0;
	}
	
	private void PlaySong(AudioClip theClip)
	{	
		// Only a one-element array loops; for example, Songs.Length 1 gives upper bound 0.
		isLooping = Songs.GetUpperBound(0) == 0 ? true : false;
		
		TheAudioSource.loop = isLooping;
		TheAudioSource.clip = theClip;
		TheAudioSource.volume = Globals.TheOptions.MusicVolume;
		TheAudioSource.Play();
	}
	
	public void UpdateVolume()
	{
		// Lets an options change apply to the song that is already playing.
		if (TheAudioSource != null) TheAudioSource.volume = Globals.TheOptions.MusicVolume;
	}
	
	public void StartFadeOut(float theTime)
	{
		FadeOut = new kTimer();
		// kTimer.Start takes an array of durations; a single entry gives one fade lasting theTime
		// seconds.
		FadeOut.Start(new float[1] { theTime });
		
		StartCoroutine(FadeOutUpdate());
	}
	
	#region COROUTINES
	
	private IEnumerator CheckSongFinished()
	{
		while (true) {
			yield return new WaitForSeconds(0.5f);
			// A stopped, non-looping source triggers the next song; the loop has no exit
			// condition.
			if (isLooping == false && TheAudioSource.isPlaying == false) PlayNextSong();
			else continue;
		}
	}
	
	private IEnumerator FadeOutUpdate()
	{
		while (FadeOut != null) {
			yield return null;
			
			FadeOut.Update();
			// The current MusicVolume is read every frame and multiplied by the timer's inverse
			// percentage, so a volume change during the fade is picked up.
			TheAudioSource.volume = Globals.TheOptions.MusicVolume * FadeOut.GetPercentageInv();
			
			if (FadeOut.IsFinished()) FadeOut = null;
		}
	}
	
	#endregion
}
