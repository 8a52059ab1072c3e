/*
 * Sets up an orthographic camera whose units match screen pixels, then after each render finds the
 * object named "Game" and has its Game component draw the GUI.
 */
using UnityEngine;

public class GUICam : MonoBehaviour {

    public void Start() {
		camera.cullingMask &= ~(1 << 9);

        if( Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsWebPlayer ) {
			// Windows platforms get a half-pixel shift.
			transform.position = new Vector3( Screen.width/2+0.5f, Screen.height/2-0.5f, -1 );
        }
        else {
	        transform.position = new Vector3( Screen.width / 2, Screen.height / 2, -1 );
        }

        camera.orthographicSize = Screen.height / 2;
    }

	public void OnPostRender() {

		GameObject go = GameObject.Find( "Game" );
		Game game = go.GetComponent<Game>();

		game.OnGUIRender();
	}
}
