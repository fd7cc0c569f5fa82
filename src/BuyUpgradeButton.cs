using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A practice page's upgrade button. Its colour tells whether the gems and hearts cover the
/// upgrade: the gems required for the player's level in that game, and one heart.
/// </summary>
public class BuyUpgradeButton : MonoBehaviour
{
    public string miniGameNumber;
    public int heartsCost = 1;
    public Color colorCovered = Color.white;
    public Color colorNotCovered = new Color(.5f, .5f, .5f, 1f);

    public void UpgradeCostCheck()
    {
        int gemsCost = GM.gm.cm.requiredGems[GM.gm.mgm.SkillLevel(miniGameNumber) - 1];
        GM.gm.cm.CheckCurrentGems();
        GM.gm.cm.CheckCurrentPotions();
        bool covered = GM.gm.cm._currentGems >= gemsCost && GM.gm.cm._currentHearths >= heartsCost;
        GetComponent<Image>().color = covered ? colorCovered : colorNotCovered;
    }
}
