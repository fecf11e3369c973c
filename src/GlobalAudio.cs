/*
 * Keeps one shared audio source alive across scene loads for one-shot clips, and re-authenticates
 * the player when the app resumes.
 */
using UnityEngine;

public class GlobalAudio : MonoBehaviour {
	public static AudioSource audioSource = null;
	
	void Start () {
		if(audioSource == null) {
			audioSource = GetComponent<AudioSource>();
			DontDestroyOnLoad(gameObject);
		}
	}
	
	public static void PlayClip(AudioClip clip) {
		if(audioSource != null) audioSource.PlayOneShot(clip);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnApplicationPause(bool paused){
		if(!paused) RagGameCenter.authenticateUser();
	}
}
