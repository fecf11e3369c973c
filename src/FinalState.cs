/*
 * Shows the "Final" poem in the poemtext label on start; the return button plays a click and loads
 * the scene named by returnState.
 */
using UnityEngine;

public class FinalState : MonoBehaviour
{
	public static string returnState = "MainMenuState";

	public AudioClip clickSound;

	// Use this for initialization
	void Start ()
	{
		tk2dTextMesh textMesh = GameObject.Find("poemtext").GetComponent<tk2dTextMesh>();
		textMesh.text = Poems.getPoem("Final");
		textMesh.Commit();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void returnButtonPressed()
	{
		GlobalAudio.PlayClip(clickSound);
		Application.LoadLevel(returnState);
	}
}
