/*
 * Plays card sounds through one AudioSource, replacing any clip already playing: clip 0 for
 * dealing, clip 1 for turning.
 */
using UnityEngine;

public class CardSound : MonoBehaviour {

	public AudioClip[] cardAudioClips;
	public AudioSource audioSource;

	public void PlayCardDealSound()
    {
        audioSource.clip = cardAudioClips[0];
        audioSource.Play();
    }

    public void PlayCardTurnSound()
    {
        audioSource.clip = cardAudioClips[1];
        audioSource.Play();
    }
}
