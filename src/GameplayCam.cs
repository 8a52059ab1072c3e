/*
 * After this camera renders, looks up the Game object and has it draw the current stage's
 * particles.
 */
using UnityEngine;




public class GameplayCam : MonoBehaviour
{
    public void OnPostRender()
    {
        GameObject gameGameObject = GameObject.Find("Game");
        Game game = gameGameObject.GetComponent<Game>();

        game.OnParticlesRender();
    }
}
