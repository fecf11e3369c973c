/*
 * Destroys its own game object once timeVisible seconds of frame time have passed since Start.
 */
using UnityEngine;

public class PopupText : MonoBehaviour {
	public float timeVisible;
	
	private float _timeSinceSpawn;
	
	private void Start() {
		_timeSinceSpawn = 0;	
	}
	
	private void Update() {
		_timeSinceSpawn += Time.deltaTime;
		if(_timeSinceSpawn >= timeVisible) {
			Destroy (gameObject);	
		}
	}
}
