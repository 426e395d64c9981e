/*
 * Hides the cursor and loads the Title scene four seconds after starting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Logo : MonoBehaviour
{
    void Start()
    {
        Cursor.visible = false;
        Invoke("ToTitle",4);
    }
    void Update()
    {
    }

    void ToTitle()
    {
        SceneManager.LoadScene("Title");
    }
}
