/*
 * Drives the four-slot build menu. Show reads the level's upgrade levels and the player's gold to
 * set each button's cost text, enabled state and icon (lock, normal or "_disable"), then replays
 * the slide-in tween. OnTweenFinish reveals the cost labels, and UpdateStatus refreshes the icons
 * as gold changes. The click handlers share markButton for a two-step build: the first click marks
 * a button and previews its description and range ring, and a second click on the same button asks
 * GameManager to place the level-0 building.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildBoard : MonoBehaviour
{
    public GameManager gameManager;
    /// <summary>
    /// Four buttons in slot order. Each needs children named "cost", "CostBg" and "Icon" and a
    /// TweenPosition component, all looked up by name on every refresh.
    /// </summary>
    public UIImageButton[] buttons;

    public UILabel towerCostText;
    public UILabel barrackCostText;
    public UILabel energyCostText;
    public UILabel artilleryCostText;

    private bool isLocked = false;

    private string[] buildIconNames = {
        "build_barrack_icon",
        "build_ranged_icon",
        "build_arttilery_icon",
        "build_energy_icon"
    };

    /// <summary>
    /// The button marked by a first click, or null when nothing is marked. A second click on this
    /// same button confirms the build.
    /// </summary>
    private GameObject markButton;
    /// <summary>
    /// Kept from Show so OnTweenFinish can re-read the upgrade levels, which means OnTweenFinish
    /// must not run before Show.
    /// </summary>
    private LevelConfig levelConfig;

    // Use this for initialization
    void Start()
    {
    }

    public void OnEnable()
    {

    }

    public void Show(LevelConfig levelConfig, int gold)
    {
        this.levelConfig = levelConfig;

        // Slot i maps to building type i + 1, so the button order must follow BUILDING_BARRACK,
        // BUILDING_RANGED, BUILDING_ARTILLERY, BUILDING_ENERGY, and the same order holds in
        // buildIconNames.
        for (int i = 0; i < 4; i++)
        {
            UIImageButton button = buttons[i];

            UILabel costText = button.transform.FindChild("cost").GetComponent<UILabel>();
            // Price of the slot's first-level building; for i = 0 this is type 1,
            // BUILDING_BARRACK, so the name is BARRACK[0].
            int buildingCost = UnitConfig.GetBuildingCost(Building.GetBuildingName(i + 1, 0));
            costText.text = string.Empty + buildingCost;

            int upgradeLevel = levelConfig.GetUpgradeLevels()[i];
            // An upgrade level of 0 means the slot is locked for this level, not that it is maxed.
            isLocked = upgradeLevel == 0;

            // A button is clickable only when it is both affordable and unlocked; with cost 70 and
            // gold 50 it is disabled and gets the "_disable" icon.
            button.enabled = buildingCost <= gold && !isLocked;
            string iconName = string.Empty;
            if (isLocked)
            {
                iconName = "lock_icon";
            }
            else if (buildingCost <= gold)
            {
                iconName = buildIconNames[i];
            }
            else
            {
                iconName = buildIconNames[i] + "_disable";
            }

            UISprite sprite = button.transform.FindChild("Icon").GetComponent<UISprite>();
            sprite.spriteName = iconName;
            sprite.MakePixelPerfect();
            
            costText.gameObject.SetActive(!isLocked);
            TweenPosition tp = button.GetComponent<TweenPosition>();
            // Reset comes before Play so the slide-in starts over each time the board opens,
            // rather than resuming from where it stopped.
            tp.Reset();
            tp.Play(true);

            // Cost and its background stay hidden while the buttons slide in; OnTweenFinish turns
            // them back on for unlocked slots.
            button.transform.FindChild("cost").gameObject.SetActive(false);
            button.transform.FindChild("CostBg").gameObject.SetActive(false);
        }

        // Clearing the mark means the first click after opening always selects rather than builds.
        markButton = null;
        gameObject.SetActive(true);

        gameManager.towerDescription.gameObject.SetActive(false);
    }

    public void UpdateStatus(LevelConfig levelConfig, int gold)
    {
        for (int i = 0; i < 4; i++)
        {
            // The marked button keeps its "mark_selected" sprite; refreshing it here would
            // overwrite the selection highlight.
            if (buttons[i].gameObject == markButton)
            {
                continue;
            }

            UIImageButton button = buttons[i];

            int upgradeLevel = levelConfig.GetUpgradeLevels()[i];
            int buildingCost = UnitConfig.GetBuildingCost(Building.GetBuildingName(i + 1, 0));
            
            button.enabled = buildingCost <= gold && upgradeLevel > 0;
            string iconName = string.Empty;
            if (upgradeLevel == 0)
            {
                iconName = "lock_icon";
            }
            else if (buildingCost <= gold)
            {
                iconName = buildIconNames[i];
            }
            else
            {
                iconName = buildIconNames[i] + "_disable";
            }

            UISprite sprite = button.transform.FindChild("Icon").GetComponent<UISprite>();
            sprite.spriteName = iconName;
            sprite.MakePixelPerfect();
        }
    }

    public void OnTweenFinish()
    {
        for (int i = 0; i < 4; i++)
        {
            UIImageButton button = buttons[i];

            int upgradeLevel = levelConfig.GetUpgradeLevels()[i];
            isLocked = upgradeLevel == 0;

            button.transform.FindChild("cost").gameObject.SetActive(!isLocked);
            button.transform.FindChild("CostBg").gameObject.SetActive(!isLocked);
        }
    }

    /// <summary>
    /// Finds a button's normal icon by its position in buttons; returns null for an object that is
    /// not one of the four.
    /// </summary>
    string GetIconName(GameObject button)
    {
        for (int i = 0; i < 4; i++)
        {
            if (button == buttons[i].gameObject)
            {
                return buildIconNames[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Restores the previously marked button to its plain icon before highlighting the new one, so
    /// at most one button shows the selection sprite. The restored icon is always the normal
    /// variant, never "_disable" or "lock_icon".
    /// </summary>
    void SetMarkButton(GameObject button)
    {
        if (markButton != null)
        {
            UISprite sprite = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
            sprite.spriteName = GetIconName(markButton);
            sprite.MakePixelPerfect();
        }

        markButton = button;

        UISprite markSprite = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
        markSprite.spriteName = "mark_selected";
        markSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Fills the shared description panel from the building's display config, which must hold
    /// "name" and an "upgrade" table with a "tower" entry. Barracks list their unit's life, damage
    /// range and armor plus the respawn time; other types list the damage range and rate of fire.
    /// Values are wrapped in NGUI colour tags, so a damage of 10 to 20 shows as "Damage:
    /// [FFFFFF]10-20[-]".
    /// </summary>
    private void ShowTowerDescription(string name)
    {
        TowerDescription td = gameManager.towerDescription;
        Dictionary<string, object> display = UnitConfig.GetBuildingDisplay(name);
        string displayName = display["name"] as string;
        Dictionary<string, object> upgradeDescs = display["upgrade"] as Dictionary<string, object>;
        string upgradeDesc = upgradeDescs["tower"] as string;
        td.name.text = GameLocalization.Get(displayName);
        td.desctiption.text = GameLocalization.Get(upgradeDesc);

        string info = string.Empty;
        if (Building.GetBuildingType(name) == Building.BUILDING_BARRACK)
        {
            string unitName = UnitConfig.GetBarrackUnit(name);
            info = GameLocalization.Get("Life") + ": [FFFFFF]" + UnitConfig.GetUnitHealth(unitName);
            info += "[-]\n" + GameLocalization.Get("Damage") + ": [FFFFFF]" + UnitConfig.GetUnitDamageMin(unitName) + "-" + UnitConfig.GetUnitDamageMax(unitName);
            info += "[-]\n" + GameLocalization.Get("Armor") + ": [FFFFFF]" + UnitConfig.GetUnitArmor(unitName);
            info += "[-]\n" + GameLocalization.Get("Respawn") + ": [FFFFFF]" + UnitConfig.GetBarrackRespawn(name);
        }
        else
        {
            info = GameLocalization.Get("Damage") + ": [FFFFFF]" + UnitConfig.GetTowerDamageMin(name) + "-" + UnitConfig.GetTowerDamageMax(name);
            info += "[-]\n" + GameLocalization.Get("ROF") + ": [FFFFFF]" + UnitConfig.GetTowerRof(name);
        }

        td.info.text = info;

        td.Show(transform.localPosition);
    }

    /// <summary>
    /// A disabled button only shows the lock text, and only when its icon is the lock sprite, so
    /// this check depends on the sprite names set in Show and UpdateStatus. An enabled button is
    /// marked and previewed on the first click and built on the second.
    /// </summary>
    public void OnTowerBtnClick(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon")
            {
                gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
            }
            return;
        }

        if (markButton == button)
        {
            gameManager.SetNewBuilding(Building.TOWER[0]);
            return;
        }

        SetMarkButton(button);

        ShowTowerDescription(Building.TOWER[0]);

        gameManager.ShowRangeRing(UnitConfig.GetTowerRange(Building.TOWER[0]));
    }

    /// <summary>
    /// Same flow as the tower button, but the range ring uses the barrack range from UnitConfig.
    /// </summary>
    public void OnBarrackBtnClick(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon")
            {
                gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
            }
            return;
        }

        if (markButton == button)
        {
            gameManager.SetNewBuilding(Building.BARRACK[0]);
            return;
        }

        SetMarkButton(button);

        ShowTowerDescription(Building.BARRACK[0]);

        gameManager.ShowRangeRing(UnitConfig.GetBarrackRange(Building.BARRACK[0]));
    }

    /// <summary>
    /// Same flow for the energy building, with its ring size read as a tower range.
    /// </summary>
    public void OnEnergyBtnClick(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            if (button.transform.FindChild("Icon").GetComponent<UISprite>().spriteName == "lock_icon")
            {
                gameManager.towerDescription.ShowLockDesctiption(transform.localPosition);
            }
            return;
        }

        if (markButton == button)
        {
            gameManager.SetNewBuilding(Building.ENERGY[0]);
            return;
        }

        SetMarkButton(button);

        gameManager.ShowRangeRing(UnitConfig.GetTowerRange(Building.ENERGY[0]));

        ShowTowerDescription(Building.ENERGY[0]);
    }

    /// <summary>
    /// A click on a disabled artillery button returns without showing the lock text; enabled clicks
    /// follow the same select-then-confirm flow.
    /// </summary>
    public void OnArtilleryBtnClick(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            return;
        }

        if (markButton == button)
        {
            gameManager.SetNewBuilding(Building.ARTILLERY[0]);
            return;
        }

        SetMarkButton(button);

        ShowTowerDescription(Building.ARTILLERY[0]);

        gameManager.ShowRangeRing(UnitConfig.GetTowerRange(Building.ARTILLERY[0]));
    }

    // Update is called once per frame
    void Update()
    {

    }
}
