using UnityEngine;

public class Poems {

	public Poems () {
	}

    //gets the poem text from the poem specified by poemName (should not include .txt)
    //located in a resource directory called poems
    public static string getPoem(string poemName) {
        TextAsset poemFile = Resources.Load(string.Format("poems/{0}", poemName), typeof(TextAsset)) as TextAsset;
        if(poemFile != null) {
            return poemFile.text;
        }
        return null;
    }
}
