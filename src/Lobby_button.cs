/*
 * Click handler that sets the lobby manager's start flag, which begins matchmaking.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Lobby_button : MonoBehaviour
{
    public GameObject myobject;

    public void ButtonClicked(){
        myobject.GetComponent<Lobby_manager>().start = true;
    }


}
