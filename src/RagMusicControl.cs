/*
 * Shows and toggles the music setting. Start caches the saved value, Update picks the note or
 * struck-note sprite every frame, and a click flips the cached flag and saves it.
 */
using UnityEngine;

public class RagMusicControl : MonoBehaviour {
	protected tk2dSprite _sprite;
	
	protected static bool _musicActive = true;
	
	public static bool musicActive{get {
		return RagSaveData.isMusicActive();
	}}
	
	// Use this for initialization
	void Start () {
		_sprite = GetComponent<tk2dSprite>();
		_musicActive = RagSaveData.isMusicActive();
	}
	
	// Update is called once per frame
	void Update () {
		if (_musicActive){
			_sprite.spriteId = _sprite.GetSpriteIdByName("musicalnote");
		} else {
			_sprite.spriteId = _sprite.GetSpriteIdByName("musicalnote-strike");
		}
	}
	
	public void OnMouseUp(){
		_musicActive = !_musicActive;
		RagSaveData.setMusicActive(_musicActive);
	}
}
