/*
 * Opens a fixed web page with Application.OpenURL when OnClicked is called from a UI event.
 */
using UnityEngine;

namespace TalroDor 
{
    public class OpenMoreGames : MonoBehaviour
    {


        public void OnClicked()
        {
            Application.OpenURL("https://moregames.example/");
        }
    }
}
