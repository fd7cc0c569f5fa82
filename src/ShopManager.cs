/*
 * Drives the shop panels, keeping SHOP_OPEN in step as they open and close. It spends gems on
 * hearth packs and extra stories, and grants gems or hearths once a purchase succeeds. Every spend
 * first refreshes the gem count on GM.gm.cm and compares it with the cost. On a shortfall the gap
 * goes into delta, and OpenNotEnoughShop highlights a suggested gem pack. On success each path
 * calls OpenSuccessShop, turns on one marker and starts a coroutine that counts the shown total
 * up, with amounts moved by setting _addGems or _addHearths and then calling AddGems or
 * AddHearths.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{

    public GameObject _panelShopHearth;
    public GameObject _panelShopGem;
    public GameObject _panelShopGemBottom;
    /// <summary>
    /// This overlay can sit above the gem, hearth or out-of-potions panel, so the code that closes
    /// it checks those panels before clearing SHOP_OPEN.
    /// </summary>
    public GameObject _panelShopNotEnough;
    public GameObject _panelShopSuccess;
    public GameObject _panelShopOutOfPotions;

    /// <summary>
    /// Every open path sets this, as do OpenNotEnoughShop and CheckIfPlayerIsOutOfPotions. The
    /// not-enough and success closers clear it only when no other checked shop panel is still
    /// active.
    /// </summary>
    public bool SHOP_OPEN;

    public int potionPack1Cost;
    public int potionPack2Cost;
    public int potionPack3Cost;
    public int potionPackVideoGive;
    public int potionPack1Give;
    public int potionPack2Give;
    public int potionPack3Give;


    /// <summary>
    /// OpenNotEnoughShop compares delta against packs 1 to 5 in this order, so the suggestion is
    /// the smallest adequate pack only when these amounts ascend.
    /// </summary>
    public int gemPack1Give;
    public int gemPack2Give;
    public int gemPack3Give;
    public int gemPack4Give;
    public int gemPack5Give;
    public int gemPack6Give;

    /// <summary>
    /// OpenNotEnoughShop leaves exactly one of these six markers active.
    /// </summary>
    public GameObject justEnoughPack1;
    public GameObject justEnoughPack2;
    public GameObject justEnoughPack3;
    public GameObject justEnoughPack4;
    public GameObject justEnoughPack5;
    public GameObject justEnoughPack6;

    /// <summary>
    /// Holds the gems still missing for the last refused purchase; it is written just before
    /// OpenNotEnoughShop reads it.
    /// </summary>
    public int delta;

    /// <summary>
    /// OpenSuccessShop hides all ten success markers, so each buyer activates its own marker only
    /// after calling it.
    /// </summary>
    public GameObject successGemPack1;
    public GameObject successGemPack2;
    public GameObject successGemPack3;
    public GameObject successGemPack4;
    public GameObject successGemPack5;
    public GameObject successGemPack6;
    public GameObject successPotionPack1;
    public GameObject successPotionPack2;
    public GameObject successPotionPack3;
    public GameObject successPotionPackVideo;

    public Text textNowPotion;
    public Text textNowGem;
    public int storyGemCost;

    /// <summary>
    /// Refreshes gems and hearths before copying them into the hearth-shop labels. It then sends
    /// the overlay In trigger, which OnShopHearthCloseClick answers with Out.
    /// </summary>
    public void OnShopHearthOpenClick()
    {
        GM.gm.sm.ChainOpenSoundOnClick();

        GM.gm.cm.CheckCurrentGems();
        GM.gm.sm.textGemsShopHearth.text = GM.gm.cm._currentGems.ToString();
        GM.gm.cm.CheckCurrentPotions();
        GM.gm.sm.textHearthsShopHearth.text = GM.gm.cm._currentHearths.ToString();
        SHOP_OPEN = true;
        _panelShopHearth.SetActive(true);
        GM.gm.sm.canvasOverlayAnimator.SetTrigger("In");
    }

    public void OnShopHearthCloseClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        SHOP_OPEN = false;
        _panelShopHearth.SetActive(false);
        GM.gm.sm.canvasOverlayAnimator.SetTrigger("Out");
    }

    public void OnShopGemOpenClick()
    {
        GM.gm.sm.ChainOpenSoundOnClick();

        GM.gm.cm.CheckCurrentGems();
        GM.gm.sm.textGemsShopGem.text = GM.gm.cm._currentGems.ToString();
        GM.gm.cm.CheckCurrentPotions();
        GM.gm.sm.textHearthsShopGem.text = GM.gm.cm._currentHearths.ToString();
        SHOP_OPEN = true;
        _panelShopGem.SetActive(true);
        GM.gm.sm.canvasOverlayAnimator.SetTrigger("In");
    }

    /// <summary>
    /// This bottom-nav variant plays the plain click sound and fires no animator trigger, matching
    /// OnShopGemCloseBottomNavClick, which sends no Out trigger either.
    /// </summary>
    public void OnShopGemOpenBottomNavClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();

        GM.gm.cm.CheckCurrentGems();
        GM.gm.sm.textGemsShopGemBottomNav.text = GM.gm.cm._currentGems.ToString();
        GM.gm.cm.CheckCurrentPotions();
        GM.gm.sm.textHearthsShopGemBottomNav.text = GM.gm.cm._currentHearths.ToString();
        SHOP_OPEN = true;
        _panelShopGemBottom.SetActive(true);
    }

    public void OnShopGemCloseClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        SHOP_OPEN = false;
        _panelShopGem.SetActive(false);
        GM.gm.sm.canvasOverlayAnimator.SetTrigger("Out");
    }

    public void OnShopGemCloseBottomNavClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        SHOP_OPEN = false;
        _panelShopGemBottom.SetActive(false);
    }



    //BUYING POTIONS
    public void OnPotionPack1Click()
    {
        // Gems are refreshed before the comparison, and a count equal to the cost is enough to
        // buy.
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.cm.CheckCurrentGems();
        if (GM.gm.cm._currentGems >= potionPack1Cost)
        {
            // Gems are spent by passing a negative amount through AddGems.
            GM.gm.cm._addGems = -potionPack1Cost;
            GM.gm.cm.AddGems();
            // _addHearths must still hold this amount when WaitToShowCurrentPotions resumes 0.3 s
            // later, because the coroutine derives its starting value from it.
            GM.gm.cm._addHearths = potionPack1Give;
            GM.gm.cm.AddHearths();
            GM.gm.sm.SetHearthsOnAllPanels();
            GM.gm.sm.SetGemsOnAllPanels();
            OpenSuccessShop();
            successPotionPack1.SetActive(true);
            // The plain number shows at once; the coroutine later replaces it with the x-prefixed
            // count-up.
            textNowPotion.text = GM.gm.cm._currentHearths.ToString();
            StartCoroutine(WaitToShowCurrentPotions());
            textNowGem.text = GM.gm.cm._currentGems.ToString();
            GM.gm.sm.SetGemsOnAllPanels();
            GM.gm.sm.SetHearthsOnAllPanels();
        }
        else
        {
            // For example, a cost of 50 with 30 gems gives a delta of 20, which OpenNotEnoughShop
            // uses to pick a gem pack.
            delta = potionPack1Cost - GM.gm.cm._currentGems;
            OpenNotEnoughShop();

        }

    }

    public void OnPotionPack2Click()
    {
        // Follows the same flow as OnPotionPack1Click with the pack 2 cost and amount, except that
        // textNowPotion is left for the coroutine to fill.
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.cm.CheckCurrentGems();
        if (GM.gm.cm._currentGems >= potionPack2Cost)
        {
            GM.gm.cm._addGems = -potionPack2Cost;
            GM.gm.cm.AddGems();
            GM.gm.cm._addHearths = potionPack2Give;
            GM.gm.cm.AddHearths();
            GM.gm.sm.SetHearthsOnAllPanels();
            GM.gm.sm.SetGemsOnAllPanels();
            OpenSuccessShop();
            successPotionPack2.SetActive(true);
            StartCoroutine(WaitToShowCurrentPotions());
            textNowGem.text = GM.gm.cm._currentGems.ToString();
            GM.gm.sm.SetGemsOnAllPanels();
            GM.gm.sm.SetHearthsOnAllPanels();
        }
        else
        {
            delta = potionPack2Cost - GM.gm.cm._currentGems;
            OpenNotEnoughShop();

        }

    }

    public void OnPotionPack3Click()
    {
        // Follows the same flow as OnPotionPack2Click with the pack 3 cost and amount.
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.cm.CheckCurrentGems();
        if (GM.gm.cm._currentGems >= potionPack3Cost)
        {
            GM.gm.cm._addGems = -potionPack3Cost;
            GM.gm.cm.AddGems();
            GM.gm.cm._addHearths = potionPack3Give;
            GM.gm.cm.AddHearths();
            GM.gm.sm.SetHearthsOnAllPanels();
            GM.gm.sm.SetGemsOnAllPanels();
            OpenSuccessShop();
            successPotionPack3.SetActive(true);
            StartCoroutine(WaitToShowCurrentPotions());
            textNowGem.text = GM.gm.cm._currentGems.ToString();
            GM.gm.sm.SetGemsOnAllPanels();
            GM.gm.sm.SetHearthsOnAllPanels();
        }
        else
        {
            delta = potionPack3Cost - GM.gm.cm._currentGems;
            OpenNotEnoughShop();
        }

    }



    /// <summary>
    /// Counts the hearth label up from the old total to the new one, three at a time while at least
    /// three remain and then one at a time. For example, 12 hearths after adding 5 starts at 7 and
    /// shows x10, x11 and x12. If _addHearths is zero or negative, the loop never runs.
    /// </summary>
    private IEnumerator WaitToShowCurrentPotions()
    {
        yield return new WaitForSeconds(0.3f);
        int shownPotions = GM.gm.cm._currentHearths - GM.gm.cm._addHearths;
        // The target is reread on each pass, so the loop ends at whatever _currentHearths holds at
        // that moment.
        while (shownPotions < GM.gm.cm._currentHearths)
        {
            if (shownPotions <= GM.gm.cm._currentHearths - 3)
            {
                shownPotions += 3;
            }
            else
            {
                shownPotions++;
            }

            textNowPotion.text = "x" + shownPotions.ToString();
            yield return new WaitForSeconds(0.01f);
        }


    }



    public void OnShopNotEnoughCloseClick()
    {
        // SHOP_OPEN is cleared only when no gem, hearth or out-of-potions panel remains active
        // beneath this overlay.
        if (!_panelShopGem.activeInHierarchy && !_panelShopHearth.activeInHierarchy && !_panelShopOutOfPotions.activeInHierarchy)
        {
            SHOP_OPEN = false;
        }
        _panelShopNotEnough.SetActive(false);
    }

    //Purchase operations
    public void OpenSuccessShop()
    {
        // Hides the not-enough overlay if it is showing, shows the success panel and switches off
        // every marker. Callers activate their own marker afterwards; reversing that order would
        // leave the marker hidden.
        GM.gm.sm.BonusCollectSoundPlay();

        if (_panelShopNotEnough.activeInHierarchy)
        {
            _panelShopNotEnough.SetActive(false);
        }
        _panelShopSuccess.SetActive(true);
        successGemPack1.SetActive(false);
        successGemPack2.SetActive(false);
        successGemPack3.SetActive(false);
        successGemPack4.SetActive(false);
        successGemPack5.SetActive(false);
        successGemPack6.SetActive(false);
        successPotionPack1.SetActive(false);
        successPotionPack2.SetActive(false);
        successPotionPack3.SetActive(false);
        successPotionPackVideo.SetActive(false);

    }

    public void CloseSuccessShop()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        _panelShopSuccess.SetActive(false);
        // SHOP_OPEN stays set only when the gem or hearth panel is still open and the
        // out-of-potions panel is not. The out-of-potions panel is closed along with the success
        // panel.
        if (!_panelShopGem.activeInHierarchy && !_panelShopHearth.activeInHierarchy && !_panelShopOutOfPotions.activeInHierarchy)
        {
            SHOP_OPEN = false;
        }
        if (_panelShopOutOfPotions.activeInHierarchy)
        {
            SHOP_OPEN = false;
            _panelShopOutOfPotions.SetActive(false);
        }
        // firstMove on GM.gm.lockGamePlayer is set only while GM.gm.mgm._lockPickGame is active.
        if (GM.gm.mgm._lockPickGame.activeInHierarchy)
        {
            GM.gm.lockGamePlayer.firstMove = true;
        }
    }

    public void OpenNotEnoughShop()
    {
        // Hides all six pack markers, then shows the first pack whose amount is strictly above
        // delta, falling back to pack 6. For example, with pack amounts 100 and 500, a delta of
        // 120 picks pack 2, and a delta of exactly 100 also skips pack 1.
        GM.gm.sm.GameOverSoundPlay();
        _panelShopNotEnough.SetActive(true);
        SHOP_OPEN = true;
        justEnoughPack1.SetActive(false);
        justEnoughPack2.SetActive(false);
        justEnoughPack3.SetActive(false);
        justEnoughPack4.SetActive(false);
        justEnoughPack5.SetActive(false);
        justEnoughPack6.SetActive(false);
        if (delta < gemPack1Give)
        {
            justEnoughPack1.SetActive(true);
        }
        else
        {
            if (delta < gemPack2Give)
            {
                justEnoughPack2.SetActive(true);
            }
            else
            {
                if (delta < gemPack3Give)
                {
                    justEnoughPack3.SetActive(true);
                }
                else
                {
                    if (delta < gemPack4Give)
                    {
                        justEnoughPack4.SetActive(true);
                    }
                    else
                    {
                        if (delta < gemPack5Give)
                        {
                            justEnoughPack5.SetActive(true);
                        }
                        else
                        {
                            justEnoughPack6.SetActive(true);
                        }

                    }

                }

            }
        }
    }

    public void BuyGemPack2()
    {
        // Hands gem packs 2 to 6 to Purchaser.Instance; this method grants no gems itself, since
        // the SuccessBuyGemPack methods add them.
        GM.gm.sm.PlayClickSoundOnClick();
        Purchaser.Instance.BuyConsumableGemPack2();
    }

    public void BuyGemPack3()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        Purchaser.Instance.BuyConsumableGemPack3();
    }

    public void BuyGemPack4()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        Purchaser.Instance.BuyConsumableGemPack4();
    }

    public void BuyGemPack5()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        Purchaser.Instance.BuyConsumableGemPack5();
    }

    public void BuyGemPack6()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        Purchaser.Instance.BuyConsumableGemPack6();
    }

    public void SuccessBuyGemPack1()
    {
        // Adds gemPack1Give through AddGems and leaves that amount in _addGems, which
        // WaitToShowCurrentGems reads 0.3 s later to find its starting value.
        GM.gm.cm.CheckCurrentGems();
        GM.gm.cm._addGems = gemPack1Give;
        GM.gm.cm.AddGems();
        GM.gm.sm.SetGemsOnAllPanels();
        OpenSuccessShop();
        successGemPack1.SetActive(true);
        StartCoroutine(WaitToShowCurrentGems());
        // Resets the hearth label to the plain current count, without the x prefix.
        textNowPotion.text = GM.gm.cm._currentHearths.ToString();
        GM.gm.sm.SetGemsOnAllPanels();

    }

    public void SuccessBuyGemPack2()
    {
        // Same as SuccessBuyGemPack1, using the pack 2 amount and marker.
        GM.gm.cm.CheckCurrentGems();
        GM.gm.cm._addGems = gemPack2Give;
        GM.gm.cm.AddGems();
        GM.gm.sm.SetGemsOnAllPanels();
        OpenSuccessShop();
        successGemPack2.SetActive(true);
        StartCoroutine(WaitToShowCurrentGems());
        textNowPotion.text = GM.gm.cm._currentHearths.ToString();
        GM.gm.sm.SetGemsOnAllPanels();

    }

    public void SuccessBuyGemPack3()
    {
        GM.gm.cm.CheckCurrentGems();
        GM.gm.cm._addGems = gemPack3Give;
        GM.gm.cm.AddGems();
        GM.gm.sm.SetGemsOnAllPanels();
        OpenSuccessShop();
        successGemPack3.SetActive(true);
        StartCoroutine(WaitToShowCurrentGems());
        textNowPotion.text = GM.gm.cm._currentHearths.ToString();
        GM.gm.sm.SetGemsOnAllPanels();

    }

    public void SuccessBuyGemPack4()
    {
        GM.gm.cm.CheckCurrentGems();
        GM.gm.cm._addGems = gemPack4Give;
        GM.gm.cm.AddGems();
        GM.gm.sm.SetGemsOnAllPanels();
        OpenSuccessShop();
        successGemPack4.SetActive(true);
        StartCoroutine(WaitToShowCurrentGems());
        textNowPotion.text = GM.gm.cm._currentHearths.ToString();
        GM.gm.sm.SetGemsOnAllPanels();

    }

    /// <summary>
    /// Same as SuccessBuyGemPack1, using the pack 5 amount and marker.
    /// </summary>
    public void SuccessBuyGemPack5()
    {
        GM.gm.cm.CheckCurrentGems();
        GM.gm.cm._addGems = gemPack5Give;
        GM.gm.cm.AddGems();
        GM.gm.sm.SetGemsOnAllPanels();
        OpenSuccessShop();
        successGemPack5.SetActive(true);
        StartCoroutine(WaitToShowCurrentGems());
        textNowPotion.text = GM.gm.cm._currentHearths.ToString();
        GM.gm.sm.SetGemsOnAllPanels();

    }

    public void SuccessBuyGemPack6()
    {
        GM.gm.cm.CheckCurrentGems();
        GM.gm.cm._addGems = gemPack6Give;
        GM.gm.cm.AddGems();
        GM.gm.sm.SetGemsOnAllPanels();
        OpenSuccessShop();
        successGemPack6.SetActive(true);
        StartCoroutine(WaitToShowCurrentGems());
        textNowPotion.text = GM.gm.cm._currentHearths.ToString();
        GM.gm.sm.SetGemsOnAllPanels();

    }

    /// <summary>
    /// Counts the gem label up in steps sized to the remaining gap: 1000 while at least 1000
    /// remain, 100 from 100, 10 from 50 and otherwise 1, so no step passes the target. For example,
    /// adding 1250 steps by 1000, 100, 100 and 10, then makes forty single steps.
    /// </summary>
    private IEnumerator WaitToShowCurrentGems()
    {
        yield return new WaitForSeconds(0.3f);
        int shownGems = GM.gm.cm._currentGems - GM.gm.cm._addGems;
        while (shownGems < GM.gm.cm._currentGems)
        {

            // A gap of 10000 or more also steps by 1000, the same as the next branch.
            if (shownGems <= GM.gm.cm._currentGems - 10000)
            {
                shownGems += 1000;
            }
            else
            {
                if (shownGems <= GM.gm.cm._currentGems - 1000)
                {
                    shownGems += 1000;
                }
                else
                {
                    if (shownGems <= GM.gm.cm._currentGems - 100)
                    {
                        shownGems += 100;
                    }
                    else
                    {
                        if (shownGems <= GM.gm.cm._currentGems - 50)
                        {
                            shownGems += 10;
                        }
                        else
                        {
                            shownGems++;
                        }
                    }
                }
            }

            textNowGem.text = "x" + shownGems.ToString();
            yield return new WaitForSeconds(0.01f);
        }


    }

    /// <summary>
    /// Adds potionPackVideoGive hearths with no gem check or cost, then runs the same success
    /// display as the potion packs.
    /// </summary>
    public void SuccessBuyPotionPackVideo()
    {


        GM.gm.cm.CheckCurrentPotions();
        GM.gm.cm._addHearths = potionPackVideoGive;
        GM.gm.cm.AddHearths();
        GM.gm.sm.SetHearthsOnAllPanels();
        OpenSuccessShop();
        successPotionPackVideo.SetActive(true);
        StartCoroutine(WaitToShowCurrentPotions());
        textNowGem.text = GM.gm.cm._currentGems.ToString();


    }



    public void BuyExtraStory()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.cm.CheckCurrentGems();
        // storyGemCost is deducted before the dispatch on GM.gm.browsedStoryID, and only the
        // values "2", "3" and "4" lead to an unlock.
        if (GM.gm.cm._currentGems >= storyGemCost)
        {
            GM.gm.cm._addGems = -storyGemCost;
            GM.gm.cm.AddGems();
            GM.gm.sm.SetGemsOnAllPanels();
            switch (GM.gm.browsedStoryID)
            {
                case "2":
                    BuyExtraStory2();
                    break;
                case "3":
                    BuyExtraStory3();
                    break;
                case "4":
                    BuyExtraStory4();
                    break;
            }


        }
        else
        {
            delta = storyGemCost - GM.gm.cm._currentGems;
            OpenNotEnoughShop();
        }
    }

    public void BuyExtraStory2()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        SuccessBuyExtraStory2();
    }

    public void BuyExtraStory3()
    {
        // Unlocks story 3 locally, then also calls Purchaser.Instance.BuyNonConsumableExtraStory3.
        GM.gm.sm.PlayClickSoundOnClick();
        SuccessBuyExtraStory3();
        Purchaser.Instance.BuyNonConsumableExtraStory3();
    }

    public void BuyExtraStory4()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        SuccessBuyExtraStory4();
        Purchaser.Instance.BuyNonConsumableExtraStory4();
    }

    public void SuccessBuyExtraStory2()
    {
        // Writes 2, the value Sharing.OnToplistClick counts, and sets browsedStoryID so that the
        // overlay switch shows this story.
        PlayerPrefs.SetInt("EXTRA_STORY_2_UNLOCKED", 2);
        GM.gm.browsedStoryID = "2";
        ExtraStorySuccessInitializeStartOverlay();
    }

    public void SuccessBuyExtraStory3()
    {
        PlayerPrefs.SetInt("EXTRA_STORY_3_UNLOCKED", 2);
        GM.gm.browsedStoryID = "3";
        ExtraStorySuccessInitializeStartOverlay();
    }

    public void SuccessBuyExtraStory4()
    {
        PlayerPrefs.SetInt("EXTRA_STORY_4_UNLOCKED", 2);
        GM.gm.browsedStoryID = "4";
        ExtraStorySuccessInitializeStartOverlay();
    }



    public void ExtraStorySuccessInitializeStartOverlay()
    {
        // Swaps the buy panel for the start panel and fills the start overlay for browsedStoryID,
        // showing one avatar of the three. An ID outside 2 to 4 leaves the texts and avatars
        // unchanged.
        GM.gm.sm.panelExtraStoriesBuy.SetActive(false);
        GM.gm.sm.panelExtraStoriesStart.SetActive(true);
        GM.gm.sm.LevelUpSoundPlay();

        switch (GM.gm.browsedStoryID)
        {
            case "2":
                GM.gm.mm.storyOverlayStartTitleText.text = "Story of Skullface";
                GM.gm.mm.startStoryExtraBodyText.text = "Follow Skullface up to the Volcano and  shape his story.";
                GM.gm.mm.mapStoryStartOverlayAvatar2.SetActive(true);
                GM.gm.mm.mapStoryStartOverlayAvatar3.SetActive(false);
                GM.gm.mm.mapStoryStartOverlayAvatar4.SetActive(false);
                break;
            case "3":
                GM.gm.mm.storyOverlayStartTitleText.text = "The Invisible Monster";
                GM.gm.mm.startStoryExtraBodyText.text = "Jump back in time to be part of the history of the Aigian island.";
                GM.gm.mm.mapStoryStartOverlayAvatar2.SetActive(false);
                GM.gm.mm.mapStoryStartOverlayAvatar3.SetActive(true);
                GM.gm.mm.mapStoryStartOverlayAvatar4.SetActive(false);
                break;
            case "4":
                GM.gm.mm.storyOverlayStartTitleText.text = "Maestro's journey";
                GM.gm.mm.startStoryExtraBodyText.text = "Join Voltar's master in his journey to the Aigian island.";
                GM.gm.mm.mapStoryStartOverlayAvatar2.SetActive(false);
                GM.gm.mm.mapStoryStartOverlayAvatar3.SetActive(false);
                GM.gm.mm.mapStoryStartOverlayAvatar4.SetActive(true);
                break;
        }

        // The restart button is hidden for every story ID.
        GM.gm.mm.mapStoryRestartButton.SetActive(false);
    }

    public void OnUpgradeCloseButtonClick()
    {
        // Clears SHOP_OPEN through GM.gm.shopm, not through this instance's own field.
        GM.gm.shopm.SHOP_OPEN = false;
        GM.gm.sm.PlayClickSoundOnClick();
        GM.gm.sm.panelUpgrade.SetActive(false);
    }

    public void CheckIfPlayerIsOutOfPotions()
    {
        // Tests the hearth count held on GM.gm.cm without refreshing it. At zero or below, it
        // opens the out-of-potions panel and refreshes both counts for that panel's labels.
        if (GM.gm.cm._currentHearths <= 0)
        {
            GM.gm.sm.GameOverSoundPlay();
            SHOP_OPEN = true;
            _panelShopOutOfPotions.SetActive(true);
            GM.gm.cm.CheckCurrentGems();
            GM.gm.sm.textGemsOutofPot.text = GM.gm.cm._currentGems.ToString();
            GM.gm.cm.CheckCurrentPotions();
            GM.gm.sm.textHearthsOutofPot.text = GM.gm.cm._currentHearths.ToString();
        }
    }

    public void CloseOutOfPotionsButtonClick()
    {
        GM.gm.sm.PlayClickSoundOnClick();
        // Unlike the success and not-enough closers, this clears SHOP_OPEN without checking other
        // panels.
        SHOP_OPEN = false;
        _panelShopOutOfPotions.SetActive(false);
    }

}
