/*
 * Plays the assigned audio sources unless the "sound" preference is set to a value other than 1,
 * treating an unset preference as on.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public AudioSource clickSound;
	public AudioSource switchSound;
	public AudioSource scoreSound;
	public AudioSource smashSound;

	// Use this for initialization
	void Start () {
		
	}

	public void PlaySound(AudioSource sound){
		if(PlayerPrefs.GetInt("sound",1) == 1){
			sound.Play();
		}
	}

	public void PlaySound(AudioSource sound,float pitch){
		if(PlayerPrefs.GetInt("sound",1) == 1){
			sound.pitch = pitch;
			sound.Play();
		}
	}
}
