/*
 * Grants the gem or potion reward after a mini-game and plays its reveal on a reward overlay.
 * Balances live in PlayerPrefs under "GEMS" and "HEARTHS". The _current fields mirror those
 * balances, and the _add fields hold the pending change. ShowRewardLogic picks the kind and
 * amount, stores it, shows the matching icons and opens the layer. The player's first click on the
 * layer counts the amount up, and the next click closes it and hands control back to the story or
 * to the panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CurrencyManager : MonoBehaviour
{
	public int _addHearths, _addGems;
    public int _currentHearths, _currentGems;
    public GameObject _rewardLayer;
    public Text _rewardTextValue;
    public Animator _rewardAnimator;
    public ParticleSystem _rewardParticleGems, _rewardParticlePotions;
    public bool _rewardColledted;
    public Button _rewardButton;
    public GameObject _rewardGemWhite, _rewardGemFull, _rewardPotionWhite, _rewardPotionFull;
    public Text _currentGemsText;
    public bool showReward, showRewardGem, showRewardPotion, REWARD_OPEN;
    public bool showSkillUpgrade;
    public GameObject rewardSkillUpgradePanel;
    public GameObject imageLock, imageSpell, imageDex, imageLogic;
    public Text rewardLayerSkillUpgradeText;

    /// <summary>
    /// Base gem amount for each mini-game level, indexed by level minus one; level 3 reads
    /// requiredGems[2] = 4 before tier scaling.
    /// </summary>
    public readonly int[] requiredGems = { 1,2,4,6,8,10,12,14,16,18,20,22,24,26,28,30,32,34,36,38,
        42,46,50,54,58,62,66,70,74,78,79,80,82,83,84,85,87,88,89,91,92,93,95,96,98,99,100,102,104,105,
        109,113,116,121,125,129,134,138,143,148,153,159,164,170,176,182,189,195,202,209,216,224,232,240,248,
        273,300,330,363,400,440,484,532,585,644,708,779,857,943,1037,1141,1255,1380,1518,1670,1837,2021,2223,
        2445,2690,3000
    };
    /// <summary>
    /// Holds the current tier's values, copied in by DecideGameTier and used as the gem multiplier
    /// together with showRewardPerc.
    /// </summary>
    float coverCostReward;
    public float coverCostRewTier1, coverCostRewTier2, coverCostRewTier3, coverCostRewTier4, coverCostRewTier5;
    private float showRewardPerc;
    public float showRewardTier1, showRewardTier2, showRewardTier3, showRewardTier4, showRewardTier5;
    public int mGTier;

	public void CheckCurrentGems()
	{
		_currentGems = PlayerPrefs.GetInt("GEMS", 0);
	}
	public void CheckCurrentPotions()
	{
		_currentHearths = PlayerPrefs.GetInt("HEARTHS", 0);
	}
	/// <summary>
	/// Reads the stored balance, writes it back plus _addGems, then reads it again so _currentGems
	/// matches storage. A negative _addGems spends gems, as InstantChallengeUnlock does.
	/// </summary>
	public void AddGems()
	{
		_currentGems = PlayerPrefs.GetInt ("GEMS", 0);
		PlayerPrefs.SetInt ("GEMS", _currentGems + _addGems);
		_currentGems = PlayerPrefs.GetInt ("GEMS", 0);
	}
	public void AddHearths()
	{
		_currentHearths = PlayerPrefs.GetInt ("HEARTHS", 0);
		PlayerPrefs.SetInt ("HEARTHS", _currentHearths + _addHearths);
		_currentHearths = PlayerPrefs.GetInt ("HEARTHS", 0);
	}
	/// <summary>
	/// In story mode, CheckPlayerUnlockNewSkillFromStory lets the reward through only the first
	/// time a game and level pair is cleared; elsewhere showReward is left as the caller set it.
	/// </summary>
	public void ShowRewardLogic()
	{
        if (GM.gm.mgm.miniGameFromStory)
        {
            CheckPlayerUnlockNewSkillFromStory();
            showSkillUpgrade = false;
        }
		// Story mini-games use GM's story gem chance; other mini-games use 100 minus the potion
		// chance, which is 75 with GM's defaults.
		GM.gm._rewardPercGem = GM.gm.mgm.miniGameFromStory ? GM.gm._rewardPercStoryModeMiniGame : 100 - GM.gm._rewardPercPotion;
		// Random.Range with ints excludes the upper bound, so the roll is 1 to 99; with a gem
		// chance of 75, rolls 1–75 give gems and 76–99 give potions.
		int randomReward = Random.Range(1, 100);
		if (showReward)
		{
			REWARD_OPEN = true;
			GM.gm.shopm.SHOP_OPEN = false;
			_rewardAnimator.SetTrigger("IdleReward");
            // Tutorial fingers are hidden only while the current line hasn't passed the tutorial's
            // last line.
            if (GM.gm.tut.tutorialEndLine >= GM.gm.tm.currentLine)
            {
                GM.gm.tut.HideTutorialFingers();
            }
            GM.gm.tm.animatorButtons.SetTrigger("FadeOut");

            // Must run before the gem amount is computed, because it sets the tier values read on
            // the next lines.
            DecideGameTier();

            if ( randomReward <= GM.gm._rewardPercGem )
            {
                ActiveGemRewardOnOverlay();
                // miniGameLevel must parse as an integer from 1 up to the table length, or
                // int.Parse or the array index throws.
                int levelGems = GM.gm.cm.requiredGems[int.Parse(GM.gm.mgm.miniGameLevel) - 1];
                // Amount is base × coverCostReward ÷ showRewardPerc, rounded; a base of 4 with
                // tier values 50 and 100 gives round(2.0) = 2 gems.
                _addGems = (int)Mathf.Round(levelGems * (coverCostReward / showRewardPerc));
                AddGems ();
			}
			else
			{
				ActivePotionRewardOnOverlay ();
				// 70% šansa da bude +1 Potion, 20% da bude +2 Potion, 10% da bude +5 Potion
				int randomPotions = Random.Range (1, 100);
				// Rolls run from 1 to 99, so 1–70 give one potion, 71–90 give two and 91–99 give
				// five.
				if (randomPotions <= 70) 
				{
					_addHearths = 1;
				}
				else if(randomPotions > 70 && randomPotions <= 90)
				{
					_addHearths = 2;
				}
				else
				{
					_addHearths = 5;
				}
				AddHearths ();
			}
			OpenRewardLayer ();
		}
		else
		{
			REWARD_OPEN = false;
		}
	}
    /// <summary>
    /// Uses a stored flag per game and level that defaults to 1. The first call finds 1, turns
    /// showReward on and stores 2, and every later call for that pair turns it off.
    /// </summary>
    public void CheckPlayerUnlockNewSkillFromStory()
   {
       if (PlayerPrefs.GetInt("REWARDED_GAME_" + GM.gm.mgm.miniGameNumber + "_LEVEL_" + GM.gm.mgm.miniGameLevel, 1) == 2)
       {
           showReward = false;
       }
       else
       {
            showReward = true;
            PlayerPrefs.SetInt("REWARDED_GAME_" + GM.gm.mgm.miniGameNumber + "_LEVEL_" + GM.gm.mgm.miniGameLevel, 2);
       }
   }
	/// <summary>
	/// Image.color is a struct, so each colour is copied, given alpha 1 for the gem icons or 0 for
	/// the potion icons, and assigned back. The kind flags set here tell the click handler and the
	/// count-up which amount to use.
	/// </summary>
	public void ActiveGemRewardOnOverlay()
	{
        showRewardGem = true;
        showRewardPotion = false;
        Color newColor = _rewardGemWhite.GetComponent<Image>().color;
        newColor.a = 1f; _rewardGemWhite.GetComponent<Image>().color = newColor;
        Color newColorTwo = _rewardGemFull.GetComponent<Image>().color;
        newColorTwo.a = 1f; _rewardGemFull.GetComponent<Image>().color = newColorTwo;

        Color newColorTree = _rewardPotionWhite.GetComponent<Image>().color;
        newColorTree.a = 0f; _rewardPotionWhite.GetComponent<Image>().color = newColorTree;
        Color newColorFour = _rewardPotionFull.GetComponent<Image>().color;
        newColorFour.a = 0f; _rewardPotionFull.GetComponent<Image>().color = newColorFour;
	}
	/// <summary>
	/// Same as the gem version with the alphas swapped, so only the potion icons show.
	/// </summary>
	public void ActivePotionRewardOnOverlay()
	{
        showRewardPotion = true;
        showRewardGem = false;
		
        Color newColor = _rewardGemWhite.GetComponent<Image>().color;
        newColor.a = 0f; _rewardGemWhite.GetComponent<Image>().color = newColor;
        Color newColorTwo = _rewardGemFull.GetComponent<Image>().color;
        newColorTwo.a = 0f; _rewardGemFull.GetComponent<Image>().color = newColorTwo;

        Color newColorTree = _rewardPotionWhite.GetComponent<Image>().color;
        newColorTree.a = 1f; _rewardPotionWhite.GetComponent<Image>().color = newColorTree;
        Color newColorFour = _rewardPotionFull.GetComponent<Image> ().color;
        newColorFour.a = 1f; _rewardPotionFull.GetComponent<Image>().color = newColorFour;
	}
	/// <summary>
	/// Grants again whichever kind the flags show, using the amount already in _addGems or
	/// _addHearths, without rolling. If neither flag is set, the overlay stays closed.
	/// </summary>
	public void AddStaticRewards()
	{       
        REWARD_OPEN = true;
        showSkillUpgrade = false;
        if (GM.gm.tut.tutorialEndLine >= GM.gm.tm.currentLine)
        {
            GM.gm.tut.HideTutorialFingers();
        }
		if (showRewardGem)
		{
			ActiveGemRewardOnOverlay();
			AddGems ();
			OpenRewardLayer ();
		}
        else if (showRewardPotion)
		{
            ActivePotionRewardOnOverlay();
			AddHearths ();
			OpenRewardLayer ();
		}
		else
		{
			REWARD_OPEN = false;
		}
	}
	/// <summary>
	/// Resets the counter text and the collected flag so the next click starts the count-up. The
	/// skill panel shows the icon for mini-game numbers "1" to "4"; any other number leaves the
	/// icons as they were.
	/// </summary>
	public void OpenRewardLayer()
	{
		_rewardLayer.SetActive (true);
		_rewardTextValue.text = "x0";
		_rewardColledted = false;
         if (showSkillUpgrade)
         {
             rewardSkillUpgradePanel.SetActive(true);
             rewardLayerSkillUpgradeText.text = "UPGRADE\nLEVEL " + GM.gm.mgm.miniGameLevel.ToString();//Show current GM level!
             switch (GM.gm.mgm.miniGameNumber)
             {
                 case "1":
                     imageLock.SetActive(true);
                     imageSpell.SetActive(false);
                     imageDex.SetActive(false);
                     imageLogic.SetActive(false);
                     break;
                 case "2":
                     imageLock.SetActive(false);
                     imageSpell.SetActive(true);
                     imageDex.SetActive(false);
                     imageLogic.SetActive(false);
                     break;
                 case "3":
                     imageLock.SetActive(false);
                     imageSpell.SetActive(false);
                     imageDex.SetActive(true);
                     imageLogic.SetActive(false);
                     break;
                 case "4":
                     imageLock.SetActive(false);
                     imageSpell.SetActive(false);
                     imageDex.SetActive(false);
                     imageLogic.SetActive(true);
                     break;
             }
         }
         else
         {
             rewardSkillUpgradePanel.SetActive(false);
         }
	}
	/// <summary>
	/// Works in two steps. While _rewardColledted is false, a click starts the particles and the
	/// count-up, and WaitABitToCollect sets the flag when it finishes; the next click closes the
	/// layer and resumes the story or refreshes the panels. The first branch doesn't change the
	/// flag, so a single click runs only one branch.
	/// </summary>
	public void OnRewardLayerClick()
	{
		if (_rewardColledted)
		{
			REWARD_OPEN = false;
            _rewardLayer.SetActive(false);
			if (showRewardGem == true)
			{
                if (GM.gm.tm.gameView)
                {
                    GM.gm.sm.practiceExpandAnimator.SetTrigger("Reward");
                    // _currentGems already includes the reward, so the label first shows the old
                    // balance for WaitToShowCurrentGems to count up from.
                    _currentGemsText.text = "x" + (_currentGems - _addGems).ToString();
                    StartCoroutine(WaitToShowCurrentGems());
                }
                else
                {
                    GM.gm.sm.SetGemsOnAllPanels();
                }
			}
			if (showRewardPotion == true)
			{
				if(GM.gm.tm.gameView)
				{
                    if (GM.gm.mgm.miniGameFromStory)
                    {
                        GM.gm.mgm.InstantiateSpeechMiniGame();
                    }
				    // In story view, the potion path resumes the next line here; the gem path does
				    // the same at the end of WaitToShowCurrentGems.
				    GM.gm.tm.StartCoroutine("WaitLoadGifAndNextLine");
				}
				else
				{
					GM.gm.sm.SetHearthsOnAllPanels();
				}
			}
		}
		if (_rewardColledted == false)
		{
            GM.gm.sm.BonusCollectSoundPlay();
			_rewardAnimator.SetTrigger ("TriggerReward");
			if (showRewardGem == true)
			{
				int rewardParticlesGem;
				// The particle count equals the gem amount, capped at 100.
				if (_addGems <= 100) 
				{
					rewardParticlesGem = _addGems;
				}
				else
				{
					rewardParticlesGem = 100;
				}
				_rewardParticleGems.Emit (rewardParticlesGem);
			}
			if (showRewardPotion == true)
			{
				// Particle counts are fixed per amount: 1 potion gives 10, 2 give 20, 5 give 100,
				// and any other amount gives 15.
				if (_addHearths == 1) 
				{	
					_rewardParticlePotions.Emit (10); 
				}
				else if (_addHearths == 2) 
				{	
					_rewardParticlePotions.Emit (20);
				}
                else if (_addHearths == 5)
                {
                    _rewardParticlePotions.Emit(100);
                }
				else 
				{	
					_rewardParticlePotions.Emit (15);
				}
			}
			StartCoroutine(WaitABitToCollect());
		}
	}
	/// <summary>
	/// Counts the shown value up to the amount in steps that shrink with the remainder: 1000s while
	/// 1000 or more remain, then 100s, 10s and ones. For 25 it shows x10, x20, x21 … x25; for 150
	/// it shows x100, x110 … x150, waiting 0.01 s per step.
	/// </summary>
	IEnumerator WaitABitToCollect()
	{
		int i = 0;
		int rewardAdded;
		if (showRewardGem == true) 
		{
			rewardAdded = _addGems;
		}
		else
		{
			rewardAdded = _addHearths;
		}
		while (i < rewardAdded) 
		{
            int delta;
            delta = rewardAdded - i;
            if (delta >= 10)
            {
                if(delta < 100 && delta >= 10)
                {
                    i += 10;
                }
                else if (delta < 1000 && delta >= 100)
                {
                    i += 100;
                }
                else
                {
                    i += 1000;
                }
            }
            else
            {
                i += 1;
            }  
            
			_rewardTextValue.text = "x" + i.ToString();
			yield return new WaitForSeconds (0.01f);
		}
		// Only after the count ends does the next click close the layer.
		_rewardColledted = true;
		_rewardButton.interactable = true;
	}
	/// <summary>
	/// Counts the gem label from the old balance to the new one, in steps of 3 while at least 3
	/// remain and then in ones; going from 10 to 17 it shows 13, 16, 17. After a 1.5 s pause it
	/// resumes the story.
	/// </summary>
	IEnumerator WaitToShowCurrentGems()
	{
		int i = _currentGems - _addGems;
		while (i < _currentGems) 
		{
            if (i <= _currentGems - 3)
            {
                i += 3;
            }
            else
            {
                i += 1;
            }
			_currentGemsText.text = "x" + i.ToString();
			yield return new WaitForSeconds (0.01f);
		}
        yield return new WaitForSeconds(1.5f);
        if (GM.gm.mgm.miniGameFromStory)
        {
            GM.gm.mgm.InstantiateSpeechMiniGame();
        }
		GM.gm.tm.StartCoroutine("WaitLoadGifAndNextLine");
	}

   /// <summary>
   /// Levels up to 20 are tier 1, 21–30 tier 2, 31–50 tier 3, 51–75 tier 4, and anything above 75
   /// is tier 5; level 40 copies the tier 3 values.
   /// </summary>
   public void DecideGameTier()
   {
       int lvl = int.Parse(GM.gm.mgm.miniGameLevel);
       if (lvl <= 20)
       {
           mGTier = 1;
           coverCostReward = coverCostRewTier1;
           showRewardPerc = showRewardTier1;
       }
       else if (lvl > 20 && lvl <= 30)
       {
           mGTier = 2;
           coverCostReward = coverCostRewTier2;
           showRewardPerc = showRewardTier2;
       }
       else if (lvl > 30 && lvl <= 50)
       {
           mGTier = 3;
           coverCostReward = coverCostRewTier3;
           showRewardPerc = showRewardTier3;
       }
       else if (lvl > 50 && lvl <= 75)
       {
           mGTier = 4;
           coverCostReward = coverCostRewTier4;
           showRewardPerc = showRewardTier4;
       }
       else
       {
           mGTier = 5;
           coverCostReward = coverCostRewTier5;
           showRewardPerc = showRewardTier5;
       }
   }

}
