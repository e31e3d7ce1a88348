/*
 * Fills and places a tooltip panel. Each Show...Desctiption method sets the title, info and
 * localized body text for one case, such as a locked item, selling, moving, or citadel repair or
 * rent, and then calls Show. Show measures the body text to size the background and positions the
 * panel beside the given point, so it has to run after the texts are set.
 */
using UnityEngine;

public class TowerDescription : MonoBehaviour {

    public UISprite bg;
    public UILabel name;
    public UILabel desctiption;
    public UILabel info;

    void Start()
    {
    }

    void Update()
    {        
    }

    public void SetTowerSkill(string towerName, int skillId)
    {
    }

    public void ShowLockDesctiption(Vector3 pos)
    {
        this.name.text = GameLocalization.Get("LOCKED");
        this.info.text = "";
        this.desctiption.text = GameLocalization.Get("THIS_ITEM_IS_LOCKED");
        this.Show(pos);
    }

    public void ShowCannotSellDesctiption(Vector3 pos)
    {
        this.name.text = GameLocalization.Get("SELL");
        this.info.text = "";
        this.desctiption.text = GameLocalization.Get("THIS_IS_THE_1ST_TOWER_THE_TOWER_CANNOT_BE_SELL_1ST_TOWER_IS_A_ROOT");
        this.Show(pos);
    }

    public void ShowMoveDesctiption(Vector3 pos)
    {
        this.name.text = "";
        this.info.text = "";
        this.desctiption.text = GameLocalization.Get("CLICK_POINT_ON_MAP_TO_MOVE_SOLIDERS");
        this.Show(pos);
    }

    public void ShowSellDescription(int gold, Vector3 pos)
    {
        this.name.text = GameLocalization.Get("SELL");
        this.info.text = "";
        // The refund gold is spliced between two localized strings, and the warning after the line
        // break carries an NGUI color tag.
        this.desctiption.text = GameLocalization.Get("SELL_TOWER_AND_GET") + gold + GameLocalization.Get("GOLD_REFUND") + "\n[FF0000]: " + GameLocalization.Get("WARNING_SELL_TOWER_CAN_DISABLE_OTHER_TOWER_IN_THIS_GRID");
        this.Show(pos);
    }

    public void ShowCitaldelFixDesctiption(Vector3 pos)
    {
        this.name.text = GameLocalization.Get("REPAIR");
        this.info.text = "";
        this.desctiption.text = GameLocalization.Get("REPAIR_THE_CITADEL_YOU_CAN_RENT_CITADEL_SOLDIER_HERE");
        this.Show(pos);
    }

    public void ShowCitaldelBuyDesctiption(Vector3 pos)
    {
        this.name.text = GameLocalization.Get("RENT_SOLIDER");
        this.info.text = "";
        this.desctiption.text = GameLocalization.Get("RENT_CITADEL_SOLDIER");
        this.Show(pos);
    }

    public void Show(Vector3 pos)
    {
        // Height starts at 50, grows by the body lines times the body's x scale plus 20, then by
        // the info height plus 10. The line count is the printed width over lineWidth plus 1,
        // rounded down. A width of 30 at scale 20 with lineWidth 400 gives 1.5 + 1, so 2 lines;
        // the info label then sits 60 below the body and the height gains 60.
        float height = 50.0f;
        Vector2 size = this.desctiption.font.CalculatePrintedSize(this.desctiption.text, false, UIFont.SymbolStyle.None);
        int lines = Mathf.FloorToInt(size.x * this.desctiption.transform.localScale.x / this.desctiption.lineWidth + 1);
        Vector3 infoPos = this.info.transform.localPosition;
        infoPos.y = this.desctiption.transform.localPosition.y - this.desctiption.transform.localScale.x * lines - 20;
        height += this.desctiption.transform.localScale.x * lines + 20;
        this.info.transform.localPosition = infoPos;
        size = this.info.font.CalculatePrintedSize(this.info.text, false, UIFont.SymbolStyle.None);
        height += size.y * this.info.transform.localScale.y + 10;
        Vector3 bgScale = this.bg.transform.localScale;
        bgScale.y = height;
        this.bg.transform.localScale = bgScale;
        pos.y += height/2;

        // Points within 300 of the right edge put the panel 400 to the left; others put it 100 to
        // the right.
        if (pos.x >= NGUIConfig.SCREEN_WIDTH - 300)
        {
            pos.x -= 400;
        }
        else
        {
            pos.x += 100;
        }
        
        this.transform.localPosition = pos;
        this.gameObject.SetActive(true);
    }

    public void SetTower(string towerName)
    {
    }
}
