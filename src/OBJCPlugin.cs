/*
 * Reports whether native iOS music is playing through an external function, returning false on
 * other platforms and in the editor.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class OBJCPlugin {

    [DllImport ("__Internal")]
    private static extern bool _IsMusicPlaying();
    
    public static bool IsMusicPlaying() {
        if(Application.platform == RuntimePlatform.IPhonePlayer
           && !Application.isEditor) {
                return _IsMusicPlaying();
            }
        return false;
    }
}
