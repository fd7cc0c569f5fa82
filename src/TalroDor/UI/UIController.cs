using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TalroDor.SpringPong;

namespace TalroDor.UI
{
    /// <summary>
    /// The skill game's menu texts: the in-game score, the last score and the best.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        public Text scoreIngame;
        public Text textLast;
        public Text textBest;
        public GameObject buttonShare;

        public void SetBestText(int best)
        {
            textBest.text = "LEVEL: " + best.ToString();
        }

        /// <summary>
        /// Fades the menu texts in over half a second.
        /// </summary>
        public void DOAnimIN()
        {
            textLast.SetAlpha(0f);
            textBest.SetAlpha(0f);
            textLast.DOFade(1f, .5f);
            textBest.DOFade(1f, .5f);
        }

        /// <summary>
        /// The start button: the dots and the ball fade in and the round starts.
        /// </summary>
        public void OnStartClick()
        {
            DexterityGameManager dgm = GM.gm.dexterityGameManager;
            GM.gm.sm.PlayClickSoundOnClick();
            GM.gm.buttonStartDexGame.SetActive(false);
            dgm.OnUIAnimOutStarted();
            dgm.DoFadeIn(dgm.DOStart);
        }

        public void HideVerySimpleShare()
        {
            buttonShare.SetActive(false);
        }
    }
}
