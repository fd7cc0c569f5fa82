using UnityEngine;

namespace TalroDor.SpringPong
{
    /// <summary>
    /// A fixed row dot; its name and tint come from its position and colour once, on Awake.
    /// </summary>
    public class Dot : DotBase
    {

        public DotPos dotPos;


        public override void Awake()
        {
            base.Awake();

            name = dotPos.ToString() + "_" + color.ToString();

            // gm, set by DotBase.Awake, relies on GM.gm being set before this Awake runs.
            if (color == DotColor.Blue)
            {
                GetComponent<SpriteRenderer>().color = gm.colorBlue;
            }
            else
            {
                GetComponent<SpriteRenderer>().color = gm.colorPink;
            }

        }
    }
}
