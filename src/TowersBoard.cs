/*
 * Shows the tower encyclopedia: a 4 by 5 grid of buttons, one row per building type and one column
 * per level, found under buttonsGroup as children named by type then level. Levels up to the count
 * unlocked in gameData.encyclopedia are enabled and show their icon. Selecting a button moves
 * selectedRect onto it and fills either the barrack or the tower stat panel plus name, description
 * and special text. Two pages split the levels into 1 to 3 and 4 to 5, and next and previous wrap
 * between them.
 */
using UnityEngine;
using System.Collections.Generic;

public class TowersBoard : MonoBehaviour {

    public EncyclopediaBoard encyclopediaBoard;
    /// <summary>
    /// Sprite name prefixes, indexed by type minus one.
    /// </summary>
    string[] buildingType = new string[] {"barrack", "ranged", "artillery", "energy"};
    public Transform selectedRect;
    public Transform buttonsGroup;
    public GameObject towerInfo;
    public GameObject barrackInfo;
    public UILabel pageText;
    bool inited = false;
    public InfoGroup infoGroup;
    public Transform descriptionGroup;

    UIImageButton[,] buttons;
    int pageId;

    /// <summary>
    /// True on screens at least 1.5 times as wide as tall; narrower screens get the column shift in
    /// InitButtons, after which it is set so the shift happens once.
    /// </summary>
    bool initPosition;

    void Start()
    {
        this.initPosition = Screen.width * 1f / Screen.height >= 1.5f;
        this.InitButtons();
        this.UpdateTowerBoard();
        this.SetSelectedTower(1, 1);
        this.SetPage(0);
    }

    void InitButtons()
    {
        this.buttons = new UIImageButton[4, 5];
        int idx = 0;
        for(int i = 1; i <= 4; i++)
        {
            for(int j = 1; j <= 5; j ++)
            {
                Transform button = this.buttonsGroup.FindChild("" + i).FindChild("" + j);
                if (!this.initPosition)
                {
                    // Shifts type i left by (i-1)*30, so type 4 moves 90 units.
                    button.transform.localPosition -= new Vector3((i-1)*30, 0, 0);
                }
                this.buttons[i-1, j-1] = button.GetComponent<UIImageButton>();
                idx ++;
            }
        }
        this.initPosition = true;

        this.inited = true;
    }

    /// <summary>
    /// The enable before Start is skipped. Later enables refresh the grid, show the frame and
    /// select type 2 level 1 on the first page, whereas Start selects type 1 level 1.
    /// </summary>
    void OnEnable()
    {
        if (!this.inited)
        {
            return;
        }

        this.UpdateTowerBoard();
        this.selectedRect.gameObject.SetActive(true);
        this.SetSelectedTower(2, 1);
        this.SetPage(0);
    }

    void UpdateTowerBoard()
    {
        for(int i = 1; i <= 4; i ++)
        {
            for (int j = 1; j <= 5; j ++)
            {
                int type = i;
                int level = j;

                UIImageButton button = this.buttons[i-1, j-1];
                // With an unlocked count of 3 for a type, levels 1 to 3 are enabled and 4 to 5 are
                // disabled with their icons hidden.
                int maxLevel = MapSelect.gameData.encyclopedia.towers[type-1];
                bool enable = level <= maxLevel;
                button.SetEnabled(enable);
                button.transform.FindChild("Icon").gameObject.SetActive(enable);
            }
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Does not check whether the level is unlocked. Barrack stats come from the barrack's unit,
    /// tower stats from the building itself, and each path picks the display dictionary whose name,
    /// description and special keys are localized below.
    /// </summary>
    void SetSelectedTower(int type, int level)
    {
        Transform button = this.buttonsGroup.FindChild("" + type).FindChild("" + level);
        this.selectedRect.position = button.position;
        Dictionary<string, object> info;
        string buildingName = Building.GetBuildingName(type, level-1);
        if (type == Building.BUILDING_BARRACK)
        {
            NGUITools.SetActive(this.barrackInfo, true);
            NGUITools.SetActive(this.towerInfo, false);
            string unitName = UnitConfig.GetBarrackUnit(buildingName);
            this.barrackInfo.transform.FindChild("DamageText").GetComponent<UILabel>().text = "" + UnitConfig.GetUnitDamageMin(unitName) + "-" + UnitConfig.GetUnitDamageMax(unitName);
            this.barrackInfo.transform.FindChild("RebornText").GetComponent<UILabel>().text = "" + UnitConfig.GetBarrackRespawn(buildingName) + "s";
            this.barrackInfo.transform.FindChild("ArmorText").GetComponent<UILabel>().text = "" + UnitConfig.GetUnitArmor(unitName);
            this.barrackInfo.transform.FindChild("HealthText").GetComponent<UILabel>().text = "" + UnitConfig.GetUnitHealth(unitName);
            info = UnitConfig.GetBarrackDisplay(buildingName);

        }
        else
        {
            NGUITools.SetActive(this.barrackInfo, false);
            NGUITools.SetActive(this.towerInfo, true);
            
            this.towerInfo.transform.FindChild("DamageText").GetComponent<UILabel>().text = "" + UnitConfig.GetTowerDamageMin(buildingName) + "-" + UnitConfig.GetTowerDamageMax(buildingName);
            this.towerInfo.transform.FindChild("RangeText").GetComponent<UILabel>().text = "" + UnitConfig.GetTowerRange(buildingName);
            this.towerInfo.transform.FindChild("ReloadText").GetComponent<UILabel>().text = "" + UnitConfig.GetTowerRof(buildingName) + "";
            info = UnitConfig.GetTowerDisplay(buildingName);
        }

        UISprite sprite = this.infoGroup.transform.FindChild("Icon").GetComponent<UISprite>();
        // For example, type 3 and level 2 give artillery_2_large.
        sprite.spriteName = this.buildingType[type-1] + "_" + level + "_large";
        sprite.MakePixelPerfect();
        string name = (string)info["name"];
        this.infoGroup.transform.FindChild("Name").GetComponent<UILabel>().text = GameLocalization.Get(name);
        string description = (string)info["description"];
        this.descriptionGroup.transform.FindChild("Description").GetComponent<UILabel>().text = GameLocalization.Get(description);
        string special = (string)info["special"];
        special = GameLocalization.Get(special);
        this.descriptionGroup.transform.FindChild("SpecialText").GetComponent<UILabel>().text = special;
    }

    void SetPage(int pageId)
    {
        // Turning to the second page selects level 4 of the first type whose button is enabled; if
        // none is, the previous selection stays.
        if (pageId == 1)
        {
            for (int i = 1; i <= 4; i ++)
            {
                int level = 4;
                UIImageButton button = this.buttons[i-1, level-1];
                if (button.enabled)
                {
                    this.SetSelectedTower(i, level);
                    break;
                }
            }
        }
        this.pageId = pageId;
        for(int i = 1; i <= 4; i ++)
        {
            for (int j = 1; j <= 5; j ++)
            {
                int type = i;
                int level = j;

                UIImageButton button = this.buttons[i-1, j-1];
                // Page 0 shows levels 1 to 3, page 1 levels 4 and 5; pageText then reads 1/2 or
                // 2/2.
                button.gameObject.SetActive((pageId == 0 && j <= 3) || ( pageId == 1 && j > 3));
            }
        }
        this.pageText.text = "" + (this.pageId+1) + "/2";
    }

    public void OnNextButtonClick()
    {
        // Only two pages exist, so next from page 1 and previous from page 0 wrap around. The
        // selection frame is hidden on turning a page, even when SetPage moves it.
        int page = this.pageId+1;
        if (page > 1) {
            page = 0;
        }
        this.selectedRect.gameObject.SetActive(false);
        this.SetPage(page);
    }
    
    public void OnPrevButtonClick()
    {
        int page = this.pageId-1;
        if (page < 0) {
            page = 1;
        }
        this.selectedRect.gameObject.SetActive(false);
        this.SetPage(page);
    }

    public void OnTowerButtonClick(GameObject button)
    {
        if (!button.GetComponent<UIImageButton>().enabled)
        {
            return;
        }
        // Level and type are parsed from the button's name and its parent's name, so both must
        // stay plain integers.
        int level = int.Parse(button.name);
        int type = int.Parse(button.transform.parent.name);
        this.selectedRect.gameObject.SetActive(true);
        this.SetSelectedTower(type, level);
    }

    public void OnBackButtonClick()
    {
        // Hides this board, then calls the encyclopedia board's HideBoards.
        this.gameObject.SetActive(false);
        this.encyclopediaBoard.HideBoards();
    }

}
