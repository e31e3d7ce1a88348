/*
 * Drives one tech-tree upgrade button. TechTree sets its tree name, level, star cost and its
 * upgraded, locked and can-upgrade flags, and the button renders them on its child sprites and
 * label. The setters only record state; UpdateButton applies it. UpdateButton does nothing until
 * Start has looked up the child widgets and set inited, so state set earlier appears once Start
 * runs.
 */
using UnityEngine;

public class TechButton : MonoBehaviour {

    public TechTree techTree;
    UILabel starText;
    UISprite starSprite;
    UISprite background;
    UISprite lockIcon;
    int level;
    string techName;
    BoxCollider boxCollider;
    bool upgraded;
    bool canUpgrade;
    int star = 0;
    bool locked = false;
    public bool inited;
    // Use this for initialization
    void Start () {
        // Needs children named Background, Lock and Sprite under this button.
        this.background = this.transform.FindChild("Background").GetComponent<UISprite>();
        this.lockIcon = this.transform.FindChild("Lock").GetComponent<UISprite>();
        this.starSprite = this.transform.FindChild("Sprite").GetComponent<UISprite>();
        this.starText = this.GetComponentInChildren<UILabel>();
        this.boxCollider = this.GetComponent<BoxCollider>();
        this.inited = true;
        this.UpdateButton();
    }

    void Awake()
    {
    }

    public void SetUpgraded(bool upgraded) 
    {
        this.upgraded = upgraded;
    }

    public void UpdateButton()
    {
        if (!this.inited)
        {
            return;
        }
        // An upgraded button shows a full white background and hides its star cost; otherwise the
        // background is dimmed to 60 percent grey.
        this.starText.text = ""+this.star;
        if (this.upgraded)
        {
            this.background.color = new Color(1, 1, 1, 1);
        }
        else
        {
            this.background.color = new Color(0.6f, 0.6f, 0.6f, 1);            
        }
        this.starSprite.gameObject.SetActive(!this.upgraded);
        this.starText.gameObject.SetActive(!this.upgraded);
        this.lockIcon.gameObject.SetActive(this.locked);

        // A locked button swaps to the disabled star bar sprite and light grey cost text instead
        // of the gold default.
        string bgSpriteName = "star_bar";
        this.starText.color = new Color(0.9882353f, 0.8352941f, 0.2509804f, 1);
        if (this.locked)
        {
            bgSpriteName = "star_bar_disable";
            this.starText.color = new Color(0.8f, 0.8f, 0.8f, 1);
        }

        this.starSprite.spriteName = bgSpriteName;
    }

    public bool IsUpgraded()
    {
        return this.upgraded;
    }

    public void SetLocked(bool locked)
    {
        this.locked = locked;
    }

    public bool IsLocked()
    {
        return this.locked;
    }

    /// <summary>
    /// Needs Start to have run, since the collider and widgets are looked up there. Disabling
    /// paints background, star and text dark grey. Enabling copies the current background color
    /// onto the star and text, replacing the gold cost color set by UpdateButton.
    /// </summary>
    public void SetEnable(bool enable)
    {
        this.boxCollider.enabled = enable;
        Color textColor = this.background.color;
        if (!enable)
        {
            textColor = new Color(0.3f, 0.3f, 0.3f, 1);
        }
        this.background.color = textColor;
        this.starSprite.color = textColor;
        this.starText.color = textColor;
        this.starText.text = ""+this.star;
        this.background.OnUpdate();
    }

    public bool IsCanUpgrade()
    {
        return this.canUpgrade;
    }

    public void SetCanUpgrade(bool canUpgrade)
    {
        this.canUpgrade = canUpgrade;
    }

    void Update()
    {
    }

    public int GetStar()
    {
        return this.star;
    }

    /// <summary>
    /// Level is 1-based, matching TechTree's button array index plus one.
    /// </summary>
    public void SetLeveL(int level)
    {
        this.level = level;
    }

    public void SetTechName(string name)
    {
        this.techName = name;
    }

    public string GetTechName()
    {
        return this.techName;
    }

    public int GetLevel()
    {
        return this.level;
    }

    public void SetStar(int star)
    {
        this.star = star;
    }
}
