/*
 * Main menu actions: the confirm handler loads the first scene from the top entry or quits from
 * the bottom entry, and two other methods open web pages.
 */
using UnityEngine;

public class MainMenuFunctions : MonoBehaviour
{
    public string firstScene;
    public Vector2 playerPos;
    MenuHandler mh;
    bool quitting;

    private void Start()
    {
        mh = GetComponent<MenuHandler>();
        Cursor.visible = false;
    }
    public void TriggerFunction()
    {
        if (mh.index == 0)
        {
            LoadScene.Load(firstScene);
        }
        else if (mh.index == mh.buttons.Count - 1 && quitting)
        {
            // Reached only on the last entry after SetToQuit has set quitting; otherwise the
            // bottom entry does nothing here.
            Application.Quit();
        }
    }
    public void SetToQuit()
    {
        quitting = true;
    }
    public void OpenKickstarter()
    {
        Application.OpenURL("https://crowdfunding.example/projects/game?token=TOKEN_PLACEHOLDER");
    }
    public void OpenSteamPage()
    {
        Application.OpenURL("https://store.example/app/game/");
    }
}
