/*
 * Shared base for the dots and the player: it holds a DotColor, takes the game manager from GM.gm
 * on Awake, and SetColor repaints the sprite while showing the matching gem on the player.
 */
using UnityEngine;

namespace TalroDor.SpringPong
{
    public class DotBase : MonoBehaviour
    {

        public DotColor color;

        public DexterityGameManager gm;
        public SpriteRenderer sr;

        public virtual void Awake()
        {
            gm = GM.gm.dexterityGameManager;
            sr = GetComponent<SpriteRenderer>();

        }

        /// <summary>
        /// Any value other than Pink is treated as Blue, and the gems change on the game manager's
        /// player whichever object this is.
        /// </summary>
        public void SetColor(DotColor c)
        {
            if (c == DotColor.Pink)
            {
                color = DotColor.Pink;
                sr.color = gm.colorPink;
                gm.player.GetComponent<Player>().pinkGem.SetActive(true);
                gm.player.GetComponent<Player>().blueGem.SetActive(false);

            }
            else
            {
                color = DotColor.Blue;
                sr.color = gm.colorBlue;
                gm.player.GetComponent<Player>().pinkGem.SetActive(false);
                gm.player.GetComponent<Player>().blueGem.SetActive(true);

            }
        }


    }
}
