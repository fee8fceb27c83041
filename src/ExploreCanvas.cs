/*
 * Sends the player out of this scene: a first play that arrives from BA2 goes to level select with
 * Classic 1 set as the previous level, and clearing initialPlay makes that happen once; every
 * other case goes to the menu.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ExploreCanvas : MonoBehaviour
{
    public static ExploreCanvas ec;

    // Start is called before the first frame update
    void Start()
    {
        ec = this;
    }

    public void LoadMenu(){
        if (Storage.st.pd.initialPlay && Controller.c.previous_scene == "BA2"){
            Storage.st.pd.initialPlay = false;
            Controller.c.previous_level = Storage.st.ClassicLevels.Find(lvl => lvl.display_name == "Classic 1");
            Controller.c.LoadScene("LevelSelect", SceneManager.GetActiveScene().name);
        }

        else{
            Controller.c.LoadScene("Menu", SceneManager.GetActiveScene().name);
        }
    }
}
