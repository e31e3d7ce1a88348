/*
 * Runs the popup of actions for the selected building: upgrade, two special branches at
 * SPECIAL_LEVEL, sell and, for barracks, move. Show lays out the buttons for a building and the
 * player's gold, and UpdateStatus refreshes their enabled state and icons as gold changes. Each
 * upgrade or sell takes two clicks. The first click marks the button through SetMarkButton and
 * previews range, stats or refund via the GameManager. A second click on the same marked button
 * commits the action. markButton is the shared state that ties these steps together, and Show
 * clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeBoard : MonoBehaviour
{
    public GameManager gameManager;
    public UILabel upgradeCostText;

    public UILabel[] specialCostTexts;
    public GameObject moveButton;
    public GameObject sellButton;
    public GameObject upgradeButton;
    public GameObject[] highButtons;
    /// <summary>
    /// Holds the button clicked once that is waiting for a confirming click, or null.
    /// </summary>
    private GameObject markButton;
    private void Start()
    {
    }

    public void Show(Building building, LevelConfig levelConfig, int gold)
    {
        int level = building.GetLevel();

        int type = building.GetBuildingType();
        // Building types are one-based, so type 2 reads entry 1, and an entry of 4 allows levels
        // up to 3.
        int maxLevel = levelConfig.GetUpgradeLevels()[type-1] - 1;

        UISprite iconSprite;

        if (level < Building.SPECIAL_LEVEL)
        {
            UILabel upgradeLabel = upgradeButton.transform.FindChild("cost").GetComponent<UILabel>();
            UISprite bg = upgradeButton.transform.FindChild("Background").GetComponent<UISprite>();
            int newLevel = level + 1;
            // The cost is that of the building name at the next level.
            float cost = UnitConfig.GetBuildingCost(Building.GetBuildingName(type, newLevel));
            string iconName = "";
            // A level beyond what this map allows shows a lock icon and hides the cost.
            if (newLevel > maxLevel)
            {
                iconName = "lock_icon";
                upgradeButton.transform.FindChild("cost").gameObject.SetActive(false);
                upgradeButton.transform.FindChild("CostBg").gameObject.SetActive(false);
            }
            else
            {
                iconName = "upgrade_icon";
                upgradeButton.transform.FindChild("cost").gameObject.SetActive(true);
                upgradeButton.transform.FindChild("CostBg").gameObject.SetActive(true);
                if (cost > gold)
                {
                    iconName = "upgrade_icon_disable";
                }
            }
            iconSprite = upgradeButton.transform.FindChild("Icon").GetComponent<UISprite>();
            iconSprite.spriteName = iconName;
            // The button is renamed after its icon so that GetIconName can restore the icon once
            // the mark moves elsewhere.
            upgradeButton.name = iconName;
            iconSprite.MakePixelPerfect();
            // Only an affordable, unlocked upgrade can be clicked.
            upgradeButton.GetComponent<UIImageButton>().enabled = cost <= gold && newLevel <= maxLevel;
            upgradeLabel.gameObject.SetActive(newLevel <= maxLevel);
            upgradeLabel.text = "" + cost;
        }
        else if (level == Building.SPECIAL_LEVEL)
        {
            // At SPECIAL_LEVEL the building offers two branches, i = 0 for level + 1 and i = 1 for
            // level + 2, each with its own icon, lock and cost.
            for (int i = 0; i < 2; i++)
            {
                UILabel upgradeLabel = highButtons[i].transform.FindChild("cost").GetComponent<UILabel>();
                int newLevel = level + i + 1;
                float cost = UnitConfig.GetBuildingCost(Building.GetBuildingName(type, newLevel));

                // Branch icons are named by type and branch, so type 2 branch 1 is upgrade_2_4_1,
                // with _disable added when the player cannot afford it.
                string iconName = "upgrade_" + building.GetBuildingType() + "_4_" + (i + 1);
                if (newLevel > maxLevel)
                {
                    iconName = "lock_icon";
                    highButtons[i].transform.FindChild("cost").gameObject.SetActive(false);
                    highButtons[i].transform.FindChild("CostBg").gameObject.SetActive(false);
                }
                else
                {
                    if (cost > gold)
                    {
                        iconName += "_disable";
                    }
                    highButtons[i].transform.FindChild("cost").gameObject.SetActive(true);
                    highButtons[i].transform.FindChild("CostBg").gameObject.SetActive(true);
                }

                iconSprite = highButtons[i].transform.FindChild("Icon").GetComponent<UISprite>();
                iconSprite.spriteName = iconName;
                highButtons[i].name = iconName;
                iconSprite.MakePixelPerfect();
                highButtons[i].GetComponent<UIImageButton>().enabled = cost <= gold && newLevel <= maxLevel;
                upgradeLabel.gameObject.SetActive(newLevel <= maxLevel);
                upgradeLabel.text = "" + cost;
            }
            
        }
        // Above SPECIAL_LEVEL neither the upgrade button nor the branch buttons are shown.
        upgradeButton.SetActive(level < Building.SPECIAL_LEVEL);
        foreach (GameObject specialButton in highButtons)
        {
            specialButton.SetActive(level == Building.SPECIAL_LEVEL);
        }
        bool showMove = false;
        // Only barracks get the move button.
        showMove = showMove || type == Building.BUILDING_BARRACK;
        
        moveButton.SetActive(showMove);
        gameObject.SetActive(true);
        // Clearing the mark makes the first click on any button a preview rather than a purchase.
        markButton = null;
        // Selling is disabled for a building whose slot is the root.
        bool isRoot = building.transform.parent.GetComponent<EmptySlot>().slot.IsRoot();
        iconSprite = sellButton.transform.FindChild("Icon").GetComponent<UISprite>();
        iconSprite.spriteName = "sell_icon";
        if (isRoot)
        {
            iconSprite.spriteName = "sell_icon_disable";
        }
        sellButton.GetComponent<UIImageButton>().SetEnabled(!isRoot);
        iconSprite.MakePixelPerfect();

    }

    

    public void UpdateStatus(Building building, LevelConfig levelConfig, int gold)
    {
        int level = building.GetLevel();

        int type = building.GetBuildingType();
        int maxLevel = levelConfig.GetUpgradeLevels()[type - 1] - 1;

        UISprite iconSprite;
        string iconName = "";
        if (level < Building.SPECIAL_LEVEL)
        {
            // The marked button keeps its mark_selected icon, so it is not refreshed.
            if (upgradeButton == markButton)
            {
                return;
            }
            int newLevel = level + 1;
            float cost = UnitConfig.GetBuildingCost(Building.GetBuildingName(type, newLevel));
            // The enabled state is recomputed before the lock check, so it stays off for a locked
            // level, and the lock icon set by Show is kept.
            upgradeButton.GetComponent<UIImageButton>().enabled = cost <= gold && newLevel <= maxLevel;

            if (newLevel > maxLevel)
            {
                return;
            }
            iconName = "upgrade_icon";
            if (cost > gold)
            {
                iconName = "upgrade_icon_disable";
            }
            iconSprite = upgradeButton.transform.FindChild("Icon").GetComponent<UISprite>();
            iconSprite.spriteName = iconName;
            upgradeButton.name = iconName;
            iconSprite.MakePixelPerfect();

        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                // A marked branch is skipped entirely, including its enabled state.
                if (highButtons[i] == markButton)
                {
                    continue;
                }
                int newLevel = level + i + 1;
                float cost = UnitConfig.GetBuildingCost(Building.GetBuildingName(type, newLevel));
                highButtons[i].GetComponent<UIImageButton>().enabled = cost <= gold && newLevel <= maxLevel;

                if (newLevel > maxLevel)
                {
                    // Reaching a locked branch ends the whole refresh, including any later branch.
                    return;
                }
                iconName = "upgrade_" + building.GetBuildingType() + "_4_" + (i + 1);
                if (cost > gold)
                {
                    iconName += "_disable";
                }
                iconSprite = highButtons[i].transform.FindChild("Icon").GetComponent<UISprite>();
                iconSprite.spriteName = iconName;
                highButtons[i].name = iconName;
                iconSprite.MakePixelPerfect();
            }
            
        }
    }

    private string GetIconName(GameObject button)
    {
        // The sell button's name is not rewritten here, so its normal icon is a constant; the
        // other buttons were renamed after their icon.
        if (button == sellButton)
        {
            return "sell_icon";
        }
        return button.name;
    }

    private string GetTechName(int buildingType)
    {
        if (buildingType == Building.BUILDING_RANGED)
        {
            return "ranged";
        }
        else if (buildingType == Building.BUILDING_ENERGY)
        {
            return "energy";
        }
        else if (buildingType == Building.BUILDING_ARTILLERY)
        {
            return "artillery";
        }

        // Only ranged, energy and artillery types have a tech name; other types give null.
        return null;
    }

    private int GetUpgradeRange(int delta)
    {
        // Returns the range the selected building would have delta levels up, or 0 when that level
        // is past the end of its building array.
        Building building = gameManager.selectedObject.GetComponent<Building>();
        int newLevel = building.GetLevel() + delta;
        string[] buildingArray = Building.GetBuildingArray(building.GetBuildingType());
        if (newLevel >= buildingArray.Length)
        {
            return 0;
        }
        if (building is Barrack)
        {
            // Barracks use their own range and ignore tech upgrades.
            return UnitConfig.GetBarrackRange(buildingArray[newLevel]);
        }
        int techRange = 0;
        if (MapSelect.gameData != null)
        {
            string techName = GetTechName(building.buildingType);
            int[] upgrades = MapSelect.gameData.upgrades;
            List<object> upgradeConfig = UnitConfig.GetUpgradeConfig(techName);
            // Tech levels are counted in order until the first one not learned: with 2 learned
            // levels that each give range 10, techRange is 20.
            for (int i = 0; i < TechTree.MAX_LEVEL; i++)
            {
                bool learned = i < upgrades[UnitConfig.GetTechIdByName(techName)];
                if (!learned)
                {
                    break;
                }
                Dictionary<string, object> upgradeData = upgradeConfig[i] as Dictionary<string, object>;
                if (upgradeData.ContainsKey("range"))
                {
                    // Config numbers are boxed as long, so they must be unboxed as long before
                    // narrowing to int.
                    techRange += (int)(long)upgradeData["range"];
                }
            }
        }
        
        return UnitConfig.GetTowerRange(buildingArray[newLevel]) + techRange;
    }

    /// <summary>
    /// Restores the previously marked button's normal icon before marking the new one.
    /// </summary>
    private void SetMarkButton(GameObject button)
    {
        UISprite iconSprite;
        if (markButton != null)
        {
            iconSprite = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
            iconSprite.spriteName = GetIconName(markButton);
            iconSprite.MakePixelPerfect();
        }
        markButton = button;
        iconSprite = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
        iconSprite.spriteName = "mark_selected";

        iconSprite.MakePixelPerfect();
    }

    private string GetNewTowerName(int index)
    {
        Building building = gameManager.selectedObject.GetComponent<Building>();
        int newLevel = building.GetLevel() + index;
        return Building.GetBuildingName(building.GetBuildingType(), newLevel);
    }

    /// <summary>
    /// Returns an NGUI colour tag: green when next is higher than current, red when it is lower,
    /// and white when they are equal.
    /// </summary>
    private string GetColor(float current, float next)
    {
        string color = "[FFFFFF]";
        if (current > next)
        {
            color = "[FF0000]";
        }
        if (current < next)
        {
            color = "[00FF00]";
        }
        return color;
    }

    private void ShowTowerDescription(int index)
    {
        // Index 0 is the building's current level, so the stats compare the current tower with the
        // one index levels up.
        string tower = GetNewTowerName(index);
        string currentTower = GetNewTowerName(0);
        TowerDescription description = gameManager.towerDescription;
        Dictionary<string, object> towerInfo = UnitConfig.GetBuildingDisplay(tower);

        string towerName = towerInfo["name"] as string;
        // The display config supplies the name and an upgrade block holding the tower text and the
        // per-skill descriptions.
        Dictionary<string, object> upgradeInfo = towerInfo["upgrade"] as Dictionary<string, object>;
        string towerDescription = upgradeInfo["tower"] as string;
        description.name.text = GameLocalization.Get(towerName);
        description.desctiption.text = GameLocalization.Get(towerDescription);

        string info = string.Empty;
        int type = Building.GetBuildingType(tower);
        string iconColor = "FFFFFF";
        if (type == Building.BUILDING_BARRACK)
        {
            string unit = UnitConfig.GetBarrackUnit(tower);
            string currentUnit = UnitConfig.GetBarrackUnit(currentTower);
            // Each stat is coloured by comparing the current and next values, while damage shows
            // only the next minimum and maximum. Respawn values are negated so that a shorter time
            // reads as better: going from 10 to 8 compares -10 with -8 and shows green.
            info += GameLocalization.Get("Life") + ": " + GetColor(UnitConfig.GetUnitHealth(currentUnit), UnitConfig.GetUnitHealth(unit)) + UnitConfig.GetUnitHealth(unit) +
            "[-]\n" + GameLocalization.Get("Damage") + ": " + GetColor(UnitConfig.GetUnitDamageMin(currentUnit), UnitConfig.GetUnitDamageMin(unit)) + UnitConfig.GetUnitDamageMin(unit) + "-" + UnitConfig.GetUnitDamageMax(unit) +
            "[-]\n" + GameLocalization.Get("Armor") + ": " + GetColor(UnitConfig.GetUnitArmor(currentUnit), UnitConfig.GetUnitArmor(unit)) + UnitConfig.GetUnitArmor(unit) +
            "[-]\n" + GameLocalization.Get("Respawn") + ": " + GetColor(-UnitConfig.GetBarrackRespawn(currentTower), -UnitConfig.GetBarrackRespawn(tower)) + UnitConfig.GetBarrackRespawn(tower);
        }
        else
        {
            // Towers compare minimum damage and rate of fire, and a higher ROF value shows green.
            info += GameLocalization.Get("Damage") + ": " + 
                GetColor(UnitConfig.GetTowerDamageMin(currentTower), UnitConfig.GetTowerDamageMin(tower)) + 
                UnitConfig.GetTowerDamageMin(tower) + 
                "-" +
                UnitConfig.GetTowerDamageMax(tower) + 
            "[-]\n" + GameLocalization.Get("ROF") + ": " + 
                GetColor(UnitConfig.GetTowerRof(currentTower), UnitConfig.GetTowerRof(tower)) + 
                UnitConfig.GetTowerRof(tower);
        }

        Building building = gameManager.selectedObject.GetComponent<Building>();

        string[] skills = UnitConfig.GetTowerSpecialSkills(tower);
        string skillInfo = "[-]:" + GameLocalization.Get("Unlocks") + ":";
        bool added = false;
        List<object> skillDescriptions = upgradeInfo["skill"] as List<object>;
        if (skills != null)
        {
            int skillIndex = 0;
            foreach (string skill in skills)
            {
                // Null entries still advance skillIndex, which keeps each skill aligned with its
                // description in the upgrade's skill list.
                if (skill == null)
                {
                    skillIndex++;
                    continue;
                }
                Dictionary<string, object> skillDescription = skillDescriptions[skillIndex] as Dictionary<string, object>;
                
                skillInfo += "[0000FF]\n" + GameLocalization.Get(skillDescription["name"] as string);
                added = true;
                skillIndex++;
            }
            // The Unlocks section is appended only when at least one skill is present.
            if (added)
            {
                info += "\n\n" + skillInfo;
            }
        }
        description.info.text = info;
        
        // The panel is placed relative to this board's position.
        description.Show(gameObject.transform.localPosition);
    }

    public void OnUpgradeBtnClick(GameObject button)
    {
        // A disabled button explains itself only when it is locked; an unaffordable click does
        // nothing.
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon")
            {
                gameManager.towerDescription.ShowLockDesctiption(gameObject.transform.localPosition);
            }
            
            return;
        }
        // A second click on the already marked button commits the upgrade, while a first click
        // only previews range and stats.
        if (markButton == button)
        {
            gameManager.UpgradeCurrentBuilding();
        }
        else
        {
            SetMarkButton(button);
            gameManager.ShowRangeRing(GetUpgradeRange(1));
            ShowTowerDescription(1);
        }
    }

    public void OnSellBtnClick(GameObject button)
    {
        // A sell click on a root slot's building only explains why it cannot be sold.
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            gameManager.towerDescription.ShowCannotSellDesctiption(gameObject.transform.localPosition);
            return;
        }
        if (markButton == button)
        {
            gameManager.SellCurrentBuilding();
        }
        else
        {
            SetMarkButton(button);
            // The range ring is hidden for a sale, and the refund shown is the cost times the sell
            // rate truncated to int, so a cost of 125 at 0.6 gives 75.
            gameManager.selectRing.gameObject.SetActive(false);
            Building building = gameManager.selectedObject.GetComponent<Building>();
            float refund = building.GetCost() * UnitConfig.GetSellRate();
            gameManager.towerDescription.ShowSellDescription((int)refund, gameObject.transform.localPosition);
        }
    }
    public void OnMoveBtnClick(GameObject button)
    {
        // Move has no confirm step and acts on the first click.
        gameManager.OnMoveBarrackClick();
        gameManager.towerDescription.ShowMoveDesctiption(gameObject.transform.localPosition);
    }

    public void OnSpecialBtnLeftClick(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon")
            {
                gameManager.towerDescription.ShowLockDesctiption(gameObject.transform.localPosition);
            }
            return;
        }
        // The left branch previews one level up and commits as special 0.
        if (markButton == button)
        {
            gameManager.UpgradeSpecial(0);
        }
        else
        {
            SetMarkButton(button);
            gameManager.ShowRangeRing(GetUpgradeRange(1));
            ShowTowerDescription(1);
        }
    }

    public void OnSpecialBtnRightClick(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon")
            {
                gameManager.towerDescription.ShowLockDesctiption(gameObject.transform.localPosition);
            }
            return;
        }
        // The right branch previews two levels up and commits as special 1.
        if (markButton == button)
        {
            gameManager.UpgradeSpecial(1);
        }
        else
        {
            SetMarkButton(button);
            gameManager.ShowRangeRing(GetUpgradeRange(2));
            ShowTowerDescription(2);
        }
    }

	void Update () {
	    
	}
}
