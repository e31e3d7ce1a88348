/*
 * Fills one achievement row: it reads the localized name and description for an id from the
 * config, and picks a white or grey text colour and a normal or disabled icon by whether the saved
 * game data marks that id complete.
 */
using UnityEngine;

public class AchievementItem : MonoBehaviour {
    public UISprite icon;
    public UILabel name;
    public UILabel description;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetAchievement(int id)
    {
        name.text = GameLocalization.Get(UnitConfig.GetAchievementName(id));
        description.text = GameLocalization.Get(UnitConfig.GetAchievementDescription(id));
        bool completed = MapSelect.gameData.achievement.completed[id];
        // Icon sprites are named by one-based id, so id 0 uses "1", or "1_disable" while it is not
        // complete.
        string spriteName = "" + (id + 1);
        Color textColor = new Color(1f, 1f, 1f);
        if (!completed)
        {
            textColor = new Color(0.5f, 0.5f, 0.5f);
            spriteName = spriteName + "_disable";
        }
        name.color = textColor;
        description.color = textColor;
        icon.spriteName = spriteName;
        icon.MakePixelPerfect();

    }
}
