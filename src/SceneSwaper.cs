/*
 * Loads the scene that follows, in build order, the scene active at Awake, and goes back to scene
 * 0 after the last one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwaper : MonoBehaviour
{
    int curScene;
    // Use this for initialization
    void Awake()
    {
        curScene = SceneManager.GetActiveScene().buildIndex;
    }

    public void NextScene()
    {
        // With three scenes, index 2 fails this test and loads scene 0.
        if(curScene+1 <= SceneManager.sceneCountInBuildSettings - 1)
        {
            SceneManager.LoadScene(curScene+1);
        }
        else
        {
            SceneManager.LoadScene(0);
        }

    }
}
