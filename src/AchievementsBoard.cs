/*
 * Shows the achievements as a paged grid of ten reusable rows. InitBoard builds the grid once from
 * a prefab. SetPage then rewrites each row through AchievementItem.SetAchievement for the current
 * page and hides rows past the last achievement. Numbered page buttons and wrapping next and
 * previous buttons drive the paging, and Escape or the close button hands control back to
 * MapSelect.
 */
using UnityEngine;

public class AchievementsBoard : MonoBehaviour {
    public GameObject achievementItemPref;
    public UILabel pageText;
    public Transform centerBoard;
    public Transform achievementItems;
    public Transform pageButtons;
    private AchievementItem[] items;
    public MapSelect mapSelect;
    private bool inited = false;
    private static int ROWS = 5;
    private static int COMLUMNS = 2;
    private int pageCount = 0;
    private int page = -1;
	// Use this for initialization
	void Start () {
        // Unity runs OnEnable before Start, so the first OnEnable returns early; calling it again
        // here after InitBoard shows page 0 once the rows exist.
        InitBoard();
        inited = true;
        OnEnable();
	}

    void OnEnable()
    {
        if (!inited)
        {
            return;
        }
        SetPage(0);
    }

    private void InitBoard()
    {
        Vector3 scale = centerBoard.localScale;
        scale.x = NGUIConfig.SCREEN_WIDTH - 20;
        centerBoard.localScale = scale;

        items = new AchievementItem[ROWS*COMLUMNS];
        int index = 0;
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COMLUMNS; col++)
            {
                GameObject item = GameObject.Instantiate(achievementItemPref) as GameObject;
                items[index] = item.GetComponent<AchievementItem>();
                // Column 0 sits left of centre at -(SCREEN_WIDTH/2 - 30), and column 1 sits at x =
                // 0.
                float x = (col - 1) * (NGUIConfig.SCREEN_WIDTH / 2 - 30);
                // (ROWS - 1) / 2 is 2, so rows 0 to 4 land at y = 158, 79, 0, -79 and -158,
                // centred on the middle row.
                float y = -(row - (ROWS - 1) / 2) * 79;
                items[index].transform.parent = achievementItems;
                items[index].transform.localPosition = new Vector3(x, y, 0);
                items[index].transform.localScale = new Vector3(1, 1, 1);
                UISprite button = item.transform.FindChild("Background").GetComponent<UISprite>();
                Color buttonColor = new Color(1f, 1f, 1f);
                // Odd rows get a darker background, which stripes the list.
                if (row%2 == 1)
                {
                    buttonColor = new Color(0.3f, 0.3f, 0.3f);
                }
                button.color = buttonColor;
                scale = button.transform.localScale;
                // Left-column backgrounds are mirrored horizontally and moved to a fixed offset so
                // that they face the right column.
                if (col == 0)
                {
                    scale.x = -scale.x;
                }
                if (col == 0)
                {
                    button.transform.localPosition = new Vector3(NGUIConfig.SCREEN_WIDTH/2-480-30, 0, 0);
                }
                button.transform.localScale = scale;
                index++;
            }
        }

        // A partly filled last page counts as a page. For example, 23 achievements give 3 pages
        // and 20 give 2.
        pageCount = (UnitConfig.achievementValue.Length + ROWS * COMLUMNS - 1) / (ROWS * COMLUMNS);
    }

    void UpdatePage()
    {
        int itemIndex = 0;
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COMLUMNS; col++)
            {
                AchievementItem item = items[itemIndex];
                // Slots map to ids by page, so slot 3 on page 1 shows achievement 13.
                int achievementId = itemIndex + ROWS * COMLUMNS * page;
                if (achievementId < AchievementData.ACHIEVEMENT_COUNT)
                {
                    item.gameObject.SetActive(true);
                    item.SetAchievement(achievementId);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
                itemIndex++;
            }
        }
    }

    void SetPage(int page)
    {
        this.page = page;
        pageText.text = "" + (this.page + 1) + "/" + pageCount;
        UpdatePage();
    }
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnCloseButtonClick();
        }
	}

    public void OnPageButtonClick(GameObject button)
    {
        // Each page button carries its zero-based page index as its GameObject name.
        int newPage = int.Parse(button.name);
        SetPage(newPage);
    }

    public void OnCloseButtonClick()
    {
        mapSelect.HideAchievementsBoard();
    }

    public void OnNextButtonClick()
    {
        int newPage = page + 1;
        // Next wraps from the last page back to the first, and previous wraps the other way.
        if (newPage > pageCount - 1)
        {
            newPage = 0;
        }
        SetPage(newPage);
    }

    public void OnPrevButtonClick()
    {
        int newPage = page - 1;
        if(newPage < 0)
        {
            newPage = pageCount - 1;
        }
        SetPage(newPage);
    }
}
