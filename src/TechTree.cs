/*
 * Runs the tech upgrade screen: six trees, each with TECH_LEVEL_MAX TechButtons found under a
 * child of techBtnGroup named after the tree. Start configures the buttons once, refreshes them
 * from MapSelect.gameData.upgrades and selects ranged level 1, and each later enable refreshes
 * again. Selecting a button fills the detail panel and decides whether the upgrade button is
 * enabled. Buying raises the tree's upgrade count, refreshes the board and selects the next level.
 * Buttons are addressed by tree name and 1-based level, mapped to array index level-1.
 */
using UnityEngine;
using System.Collections.Generic;

public class TechTree : MonoBehaviour {

    public static string GOLD = "gold";
    public static int MAX_LEVEL = 5;
    public MapSelect mapSelect;

    public UILabel starText;

    Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();

    int star;
    public GameObject techBtnGroup;

    bool inited = false;

    public Transform selectedIcon;
    public UIImageButton upgradeButton;
    public UILabel costText;
    public UILabel nameText;
    public UILabel descriptionText;
    TechButton selectedButton;
    public Transform rootIcons;
    public UISprite icon;
    public UISprite markIcon;


    void Start()
    {
        this.InitButtons();
        this.UpdateData();

        this.SetSelectTech(this.GetTechButton("ranged", 1));

        this.inited = true;
    }

    /// <summary>
    /// Start already refreshes, so the first enable, which Unity runs before Start, is skipped.
    /// </summary>
    void OnEnable()
    {
        if (!this.inited)
        {
            return;
        }

        this.UpdateData();
    }

    public void UpdateData()
    {
        this.starText.text = "" + GameData.GetUnusedStar(MapSelect.slot);
        this.UpdateButtons();
    }

    void UpdateButtons()
    {
        // Level j is upgraded when j is at most the tree's upgrade count, and only the next level
        // is unlocked. With 2 upgrades, levels 1 and 2 are upgraded, 3 is open and higher ones are
        // locked. Levels already bought keep their previous locked flag.
        for (int i = 0; i < 6; i ++)
        {
            string techTreeName = UnitConfig.TECH_TREES[i];
            TechButton[] buttons = this.techBtnGroup.transform.FindChild(techTreeName).GetComponentsInChildren<TechButton>();
            for (int j = 1; j <= GameData.TECH_LEVEL_MAX; j ++)
            {
                int upgraded = MapSelect.gameData.upgrades[i];
                buttons[j-1].SetUpgraded(j <= upgraded);
                if (j > upgraded)
                {
                    buttons[j-1].SetLocked(j > upgraded+1);
                }
                buttons[j-1].UpdateButton();
            }
        }
    }

    TechButton GetTechButton(string techName, int level)
    {
        // Relies on GetComponentsInChildren returning the tree's buttons in level order.
        TechButton[] buttons = this.techBtnGroup.transform.FindChild(techName).GetComponentsInChildren<TechButton>();
        return buttons[level-1];
    }

    void InitButtons()
    {
        // Aspect ratios under 1.5, such as 1024x768 at about 1.33, count as the narrow layout:
        // column i and its root icon shift left by 18*i, so the sixth column moves 90 units.
        float widthRatio = Screen.width * 1f / Screen.height;
        bool isIpad = widthRatio < 1.5f;
        for (int i = 0; i < 6; i ++)
        {
            string techTreeName = UnitConfig.TECH_TREES[i];
            TechButton[] buttons = this.techBtnGroup.transform.FindChild(techTreeName).GetComponentsInChildren<TechButton>();
            for (int j = 1; j <= GameData.TECH_LEVEL_MAX; j ++)
            {
                buttons[j-1].SetLeveL(j);
                buttons[j-1].SetTechName(techTreeName);
                buttons[j-1].techTree = this;
                // Star cost lookups are 0-based by level, hence j-1.
                buttons[j-1].SetStar(UnitConfig.GetUpgradeStar(techTreeName, j-1));

                if (isIpad)
                {
                    buttons[j-1].transform.localPosition = buttons[j-1].transform.localPosition + new Vector3(-18*i, 0, 0);
                }
            }
            if (isIpad)
            {
                this.rootIcons.FindChild("" + i).localPosition = this.rootIcons.FindChild("" + i).localPosition + new Vector3(-18*i, 0, 0);
            }
        }
    }

    void UpdateStarText()
    {
        this.starText.text = "" + star;
    }

    /// <summary>
    /// Enables upgrading only when the level is neither bought nor locked and its cost is at most
    /// the unused stars; icon sprite names follow tree_level, as in ranged_1.
    /// </summary>
    void SetSelectTech(TechButton techButton)
    {
        this.selectedIcon.position = techButton.transform.position;
        string techName = techButton.GetTechName();
        int level = techButton.GetLevel();
        int starCost = UnitConfig.GetUpgradeStar(techName, level-1);
        this.costText.text = "" + starCost;
        this.nameText.text = GameLocalization.Get(UnitConfig.GetUpgradeNameByLevel(techName, level-1));
        this.descriptionText.text = GameLocalization.Get(UnitConfig.GetUpgradeDescriptionByLevel(techName, level-1));
        this.markIcon.gameObject.SetActive(techButton.IsUpgraded());
        icon.spriteName = techName + "_" + level;
        selectedButton = techButton;
        this.upgradeButton.SetEnabled(!techButton.IsUpgraded() && !techButton.IsLocked() && !(starCost > GameData.GetUnusedStar(MapSelect.slot)));
    }

    public void OnTechButtonClick(GameObject button)
    {
        TechButton b = button.GetComponent<TechButton>();
        int level = b.GetLevel();
        string name = b.GetTechName();
        this.SetSelectTech(b);

    }

    public void OnUpgradeButtonClick(GameObject button)
    {
        // Clicks are ignored while SetSelectTech has the upgrade button disabled.
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            return;
        }
        int level = selectedButton.GetLevel();
        string name = selectedButton.GetTechName();
        if (!selectedButton.IsUpgraded())
        {
            for (int i = 0; i < 6; i++)
            {
                if (UnitConfig.TECH_TREES[i] == name)
                {
                    // No stars are subtracted here; UpdateData reads the unused count from
                    // GameData again after the increment. If TECH_LEVEL_MAX is 5 and upgrades go
                    // from 4 to 5, level 6 is capped to 5, and the now-bought level 5 is
                    // reselected with the button left disabled.
                    MapSelect.gameData.upgrades[i] ++;
                    this.UpdateData();
                    this.mapSelect.UpdateUseStarAchievement();
                    this.upgradeButton.SetEnabled(false);
                    // After a purchase the next level gets selected. The value is capped at
                    // TECH_LEVEL_MAX because GetTechButton has no higher button to return.
                    int newLevel = MapSelect.gameData.upgrades[i] + 1;
                    if (newLevel > GameData.TECH_LEVEL_MAX)
                    {
                        newLevel = GameData.TECH_LEVEL_MAX;
                    }
                    this.SetSelectTech(this.GetTechButton(name, newLevel));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Clears all six counts, rebuilds the upgrade config and reselects the current button so its
    /// enabled state and mark reflect the reset.
    /// </summary>
    public void OnResetButtonClick()
    {
        for (int i = 0; i < 6; i++)
        {
            MapSelect.gameData.upgrades[i] = 0;
        }
        UnitConfig.UpdateUpgradeConfig();
        this.UpdateData();
        this.SetSelectTech(this.selectedButton);

    }

    void Update()
    {
        // Escape closes the screen the same way the Done button does.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.OnDoneButtonClick();
        }
    }

    public void OnDoneButtonClick()
    {
        this.mapSelect.HideTechTree();
    }

} 
