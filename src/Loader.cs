using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
    public string scene;

    /// <summary>
    /// Loads by name: "Multiplayer" from the menu, "Menu" from the director.
    /// </summary>
    public void load()
    {
        SceneManager.LoadScene(scene);
    }
}
