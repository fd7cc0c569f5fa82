/*
 * Player dot that starts Blue with the blue gem shown; RandomColor picks Pink or Blue with equal
 * odds, keeping color, sprite tint and gems in step.
 */
using UnityEngine;

namespace TalroDor.SpringPong
{
    public class Player : DotBase
    {

        System.Random rand = new System.Random();

        public GameObject blueGem;
        public GameObject pinkGem;

        public override void Awake()
        {
            base.Awake();
            sr.color = gm.colorBlue;
            color = DotColor.Blue;

            pinkGem.SetActive(false);
            blueGem.SetActive(true);

        }

        /// <summary>
        /// rand.Next(0, 2) returns 0 or 1, and 0 selects Pink.
        /// </summary>
        public void RandomColor()
        {
            if (rand.Next(0, 2) == 0)
            {
                pinkGem.SetActive(true);
                blueGem.SetActive(false);
                color = DotColor.Pink;
                sr.color = gm.colorPink;
            }
            else
            {
                pinkGem.SetActive(false);
                blueGem.SetActive(true);
                color = DotColor.Blue;
                sr.color = gm.colorBlue;
            }
        }
    }
}
