/*
 * Drives the pre-battle panel for the level chosen in MapSelect. It shows the map's earned stars,
 * lets the player pick a campaign, heroic or iron mode, cycles the game difficulty, and starts the
 * battle. Each time the panel is enabled it resets MapSelect.mode and reselects campaign. Every
 * mode change reruns UpdateCompleteText and UpdateModesDescription, which read the shared static
 * MapSelect.mode and MapSelect.level. Progress for the map comes from the mapData field.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleBoard : MonoBehaviour {
    public MapSelect mapSelect;
    public Transform starGroup;
    public Transform buttonGroup;
    public MapData mapData;
    public UILabel completeLabel;
    public UILabel lbDifficultText;
    private List<object> mapConfigs;
    public UILabel nameText;
    public UILabel desctiptionText;
    public UISprite miniMap;
    public UILabel showMoreText;
    public GameObject iconGroup;
    public GameObject fullDesGroup;
    public UILabel fullDesName;
    public UILabel fullDesDescription;
    private float descriptionX;
    public static string[] BUTTON_LABELS = new string[] { "CAMPAIGN", "HEROIC", "IRON" };
    public Transform leftBoard;
    private bool inited = false;
    void Start()
    {
        inited = true;
        // Screens narrower than 3:2 count as tablet-shaped: 1024x768 gives 1.33 and sets the left
        // board's x scale to 500, while 1136x640 gives 1.78 and leaves it unchanged.
        isIpad = Screen.width * 1.0f / Screen.height < 1.5f;
        // The label's starting x is stored so that each mode offsets from it rather than from an
        // already shifted position.
        descriptionX = desctiptionText.transform.localPosition.x;
        if (isIpad)
        {
            leftBoard.transform.localScale = new Vector3(500, leftBoard.transform.localScale.y, 1);
        }
        // Unity calls OnEnable before Start, so the first call returned early; this call repeats
        // it once setup is done.
        OnEnable();
    }
    bool isIpad;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnCloseButtonClick();
        }
    }

    private void OnEnable()
    {
        if (!inited)
        {
            return;
        }
        UpdateStarGroup();
        UpdateButtonGroup();
        // Setting mode to -1 makes SetSelectMode below skip both its same-mode early return and
        // the reset of a previous button.
        MapSelect.mode = -1;
        SetSelectMode(MapSelect.CAMPAIGN);
        UpdateCompleteText();
        UpdateModesDescription();
        lbDifficultText.text = GameLocalization.Get(MapSelect.GAME_DIFFICULT[MapSelect.gameData.difficult].ToUpper());
        OnCloseFullDesClick();
    }

    private void UpdateStarGroup()
    {
        Color highColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        Color lowColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        for (int i = 0; i < starGroup.childCount; i++ )
        {
            // Children 0 to 2 light up for the map's star count, child 3 for a heroic clear and
            // child 4 for an iron clear.
            if (i < 3)
            {
                starGroup.GetChild(i).gameObject.GetComponent<UISprite>().color = i < mapData.star ? highColor : lowColor;
            }
            if (i == 3)
            {
                starGroup.GetChild(i).gameObject.GetComponent<UISprite>().color = mapData.heroic > 0 ? highColor : lowColor;

            }
            if (i == 4)
            {
                starGroup.GetChild(i).gameObject.GetComponent<UISprite>().color = mapData.iron > 0 ? highColor : lowColor;
            }
        }
    }
    private void UpdateButtonGroup()
    {
        // The loop starts at 1, so child 0 is left as it is; children 1 and 2 are enabled only
        // once the map has at least one star.
        for (int i = 1; i < buttonGroup.childCount; i++)
        {
            if (i < 3)
            {
                Transform button = buttonGroup.GetChild(i);
                UISprite label = button.FindChild("Label").GetComponent<UISprite>();
                UISprite background = button.FindChild("Background").GetComponent<UISprite>();
                bool enabled = mapData.star > 0;

                Color color = new Color(255, 255, 255, 255);
                if(!enabled) {
                    color = new Color(0.5f, 0.5f, 0.5f, 255);
                }
                label.color = color;
                background.color = color;
                
                button.GetComponent<UIToggleButton>().SetEnabled(enabled);
                button.GetComponent<UIToggleButton>().SetActive(false);
            }
        }
    }

    private void UpdateModesDescription()
    {
        string description = string.Empty;
        showMoreText.gameObject.SetActive(false);
        mapConfigs = UnitConfig.GetMapConfig();

        float descriptionPos = descriptionX;
        iconGroup.SetActive(false);
        Dictionary<string, object> mapConfig = mapConfigs[MapSelect.level] as Dictionary<string, object>;
        if (MapSelect.mode == MapSelect.CAMPAIGN)
        {

            description = GameLocalization.Get(mapConfig["description"] as string);
            // The full description panel always gets the untruncated campaign text.
            fullDesDescription.text = description;
            // Long campaign text is cut at the last space, Chinese full stop or Chinese comma at
            // or before maxLength. A 100-character text whose last break is at 75 keeps 75
            // characters plus "..." and shows the show-more link. If no break is found, the text
            // stays whole.
            int maxLength = 80;
            if (GameLocalization.language == "Chinese")
            {
                maxLength = 50;
            }
            if (description.Length > maxLength)
            {
                for (int i = maxLength; i >= 0; i--)
                {
                    if (description[i] == ' ' ||
                        description[i] == '。' ||
                        description[i] == '，')
                    {
                        description = description.Substring(0, i) + "...";
                        showMoreText.gameObject.SetActive(true);
                        break;
                    }
                }
            }

            
        }
        if (MapSelect.mode == MapSelect.HEROIC)
        {
            description = GameLocalization.Get(mapConfig["heroic"] as string);
            // Heroic and iron text is moved 40 units right to make room for the icon group.
            descriptionPos += 40;
            iconGroup.SetActive(true);
        }
        if (MapSelect.mode == MapSelect.IRON)
        {
            description = GameLocalization.Get(mapConfig["iron"] as string);
            descriptionPos += 40;
            iconGroup.SetActive(true);
        }
        if (iconGroup.activeSelf)
        {
            string[] lines = description.Split('\n');
            // The icon group's third child is shown only when the description runs to more than
            // two lines.
            iconGroup.transform.GetChild(2).gameObject.SetActive(lines.Length > 2);
        }
        desctiptionText.text = description;
        desctiptionText.transform.localPosition = new Vector3(descriptionPos, desctiptionText.transform.localPosition.y, desctiptionText.transform.localPosition.z);
        miniMap.spriteName = "map" + (MapSelect.level + 1);

        // The config name must hold at least two space-separated words: the first is localized and
        // the second is parsed as a number, so "Level 3" becomes the localized first word plus "
        // 3". A non-numeric second word gives 0.
        string nameStr = mapConfig["name"] as string;
        string[] nameArray = nameStr.Split(' ');
        int level = 0;
        int.TryParse(nameArray[1], out level);
        nameText.text = GameLocalization.Get(nameArray[0]) + " " + level;
        fullDesName.text = nameText.text;
    }

    private void UpdateCompleteText()
    {
        bool complete = false;
        int difficult = 0;
        if (MapSelect.mode == MapSelect.CAMPAIGN)
        {
            difficult = mapData.campaign;
        }
        if (MapSelect.mode == MapSelect.HEROIC)
        {
            difficult = mapData.heroic;
        }
        if (MapSelect.mode == MapSelect.IRON)
        {
            difficult = mapData.iron;
        }
        // The mode's stored value serves as the done flag and, when it is above zero, as the index
        // into GAME_DIFFICULT for the label.
        complete = difficult > 0;

        completeLabel.gameObject.SetActive(complete);
        if (complete)
        {
            completeLabel.text = GameLocalization.Get(MapSelect.GAME_DIFFICULT[difficult]) + ": [00FF00]" + GameLocalization.Get("Done")+"[-]";
        }
        else
        {
            completeLabel.text = string.Empty;
        }
    }
    private void SetSelectMode(int mode)
    {
        if (MapSelect.mode == mode)
        {
            return;
        }
        if (MapSelect.mode >= 0)
        {
            // The previously selected button is deactivated and re-enabled so it can be clicked
            // again, and the new one is disabled so it cannot.
            buttonGroup.GetChild(MapSelect.mode).GetComponent<UIToggleButton>().SetActive(false);
            buttonGroup.GetChild(MapSelect.mode).GetComponent<UIToggleButton>().SetEnabled(true);
        }
        // The mode must be stored before the refresh calls below, because they read it.
        MapSelect.mode = mode;
        buttonGroup.GetChild(MapSelect.mode).GetComponent<UIToggleButton>().SetEnabled(false);

        UpdateCompleteText();
        UpdateModesDescription();
        SocialManager.instance.RefreshLeaderBoard();
    }
    public void OnCampaignButtonClick(GameObject button)
    {
        if (button.GetComponent<UIToggleButton>().enabled)
        {
            SetSelectMode(MapSelect.CAMPAIGN);
        }

    }

    public void OnHeroicButtonClick(GameObject button)
    {
        if (button.GetComponent<UIToggleButton>().enabled)
        {
            SetSelectMode(MapSelect.HEROIC);
        }
    }
    public void OnIronButtonClick(GameObject button)
    {
        if (button.GetComponent<UIToggleButton>().enabled)
        {
            SetSelectMode(MapSelect.IRON);
        }
    }

    public void OnBattleButtonClick()
    {
        UnitConfig.UpdateGameDifficulty();
        // Sets the panel that the loading group goes to after fading in.
        LoadingGroup.nextPanelId = 8;
        LoadingGroup.instance.FadeIn();
    }

    public void OnCloseButtonClick()
    {
        mapSelect.HideBattleBoard();
    }

    public void OnDifficultButtonClick()
    {
        MapSelect.gameData.difficult++;
        // Difficulty cycles from NORMAL up to HARD and then back to NORMAL.
        if (MapSelect.gameData.difficult > MapSelect.HARD)
        {
            MapSelect.gameData.difficult = MapSelect.NORMAL;
        }
        lbDifficultText.text = GameLocalization.Get(MapSelect.GAME_DIFFICULT[MapSelect.gameData.difficult].ToUpper());
    }

    public void OnShowMoreClick()
    {
        NGUITools.SetActive(fullDesGroup.gameObject, true);
    }

    public void OnCloseFullDesClick()
    {
        NGUITools.SetActive(fullDesGroup.gameObject, false);
    }
}
