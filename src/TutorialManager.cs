using UnityEngine;

/// <summary>
/// While the tutorial is on, a finger points at what the player must press: a choice button or the
/// one-option button.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public bool tutorialOn = true;
    public int tutorialEndLine;
    public GameObject fingerButtons;
    public GameObject fingerOneOption;

    public void CheckTutorialLine()
    {
        tutorialOn = tutorialOn && GM.gm.tm.currentLine <= tutorialEndLine;
        if (!tutorialOn)
        {
            return;
        }
        string line = GM.gm.tm.textLines[GM.gm.tm.currentLine];
        bool choice = line.StartsWith("&") || (line.StartsWith("->") && GM.gm.tm.typeOfLine == "Buttons");
        bool oneOption = line.StartsWith("+GiveMyName+") || line.StartsWith("+Question$") || line.StartsWith("+Reward+")
            || line.StartsWith("+Video+") || line.StartsWith("+MiniGame+");
        fingerButtons.SetActive(choice);
        fingerOneOption.SetActive(oneOption);
    }

    public void HideTutorialFingers()
    {
        fingerButtons.SetActive(false);
        fingerOneOption.SetActive(false);
    }
}
