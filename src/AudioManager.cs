using UnityEngine;

/// <summary>
/// Plays the sound effects: 0 button, 1 unlock, 4 collect.
/// </summary>
public class AudioManager : MonoBehaviour {
	public static AudioManager audioManager;
	public AudioClip[] clips;
	private AudioSource source;

	void Awake() {
		audioManager = this;
		source=GetComponent<AudioSource>();
	}

	public void Play(int index) {
		source.PlayOneShot(clips[index]);
	}
}
