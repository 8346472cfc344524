/*
 * Loads MainScene by name, replacing the scenes currently loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tomain : MonoBehaviour
{
    public void GotToMain()
    {
        SceneManager.LoadScene( "MainScene");
    }
}
