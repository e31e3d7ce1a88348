/*
 * Drives the skill panel for a selected building. Show fills one button per special skill with its
 * next-level cost and an icon, adds "_disable" to the icon when the skill is unaffordable, sets
 * level checkboxes, hides the leftover buttons and configures the move and sell buttons. Upgrade
 * and sell clicks take two steps: the first click marks the button, swaps its icon for
 * "mark_selected" and shows a description, and a second click on the same marked button acts
 * through GameManager. The shared markButton field carries that state; Show clears it and
 * UpdateStatus skips it, so the marked icon stays.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialSkillBoard : MonoBehaviour
{
	public GameManager gameManager;
	public GameObject moveButton;
	public GameObject[] buttons;
	/// <summary>
	/// The button awaiting a confirming second click, or null when none is marked.
	/// </summary>
	GameObject markButton;
	public GameObject sellButton;
	// Use this for initialization
	void Start () {
		
	}
	
	public void Show(Building building, int gold)
	{
		int level = building.GetLevel();
		int type = building.GetBuildingType();
		UISprite iconSprite;
		
		int i = 0;
		foreach (SpecialSkill skill in building.specialSkills)
		{
			
			// The cost is for the next level. A skill at level 1 is priced at level 2.
			int cost = UnitConfig.GetTowerSpecialCost(building.name, skill.skillName, skill.GetLevel() + 1);
			
			buttons[i].transform.FindChild("cost").GetComponent<UILabel>().text = "" + cost;
			// With type 2, building level 4 and the second skill, the name is "ic_special_2_2_2",
			// or "ic_special_2_2_2_disable" when cost exceeds gold.
			string iconName = "ic_special_"+type+"_"+(level-2)+"_"+(i+1);
			iconSprite = buttons[i].transform.FindChild("Icon").GetComponent<UISprite>();
			if (cost > gold)
			{
				iconName += "_disable";
			}
			iconSprite.spriteName = iconName;
			buttons[i].SetActive(true);	
			// The icon name is stored as the button name so GetIconName can restore the icon after
			// a mark moves elsewhere.
			buttons[i].name = iconName;
			iconSprite.MakePixelPerfect();
			
			int maxLevel = UnitConfig.GetSpecialMaxLevel(building.name, skill.skillName);
			
			// At max level the cost label and background are hidden. The button stays clickable
			// only while the skill is both affordable and below max.
			buttons[i].transform.FindChild("cost").gameObject.SetActive(skill.level < maxLevel);
			buttons[i].transform.FindChild("CostBg").gameObject.SetActive(skill.level < maxLevel);
			buttons[i].GetComponent<UIImageButton>().enabled = (cost <= gold && skill.level < maxLevel);
			// With maxLevel 2 and skill level 1, Checkbox1 is checked, Checkbox2 is shown
			// unchecked and Checkbox3 is hidden.
			for (int j = 0; j < 3; j++)
			{
				var level_button = buttons[i].transform.FindChild("Checkbox" + (j+1)).gameObject;
				level_button.SetActive( j < maxLevel );
				if (level_button.activeSelf)
					level_button.GetComponent<UICheckbox>().isChecked = ( j < skill.level );
			}
			
			i++;
		}
		
		for (int j = i; j < buttons.Length; j ++)
		{
			buttons[j].SetActive(false);
		}
		
		// The move button appears for barracks or for any building that carries an Asemble
		// component.
		bool isMoveEnabled = false;
		isMoveEnabled = isMoveEnabled || ( type == Building.BUILDING_BARRACK);
		var asemble = building.GetComponent<Asemble>();
		isMoveEnabled = isMoveEnabled || ( asemble != null );
		moveButton.SetActive(isMoveEnabled);
		
		gameObject.SetActive(true);
		// Reopening the panel drops any pending mark, so the next click is again a first click.
		markButton = null;

		// A building in the root slot cannot be sold, so the sell icon switches to its disabled
		// variant and the button is disabled. This needs the building's parent to hold an
		// EmptySlot.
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
	
	/// <summary>
	/// Refreshes affordability as gold changes, without touching checkbox state or button
	/// visibility.
	/// </summary>
	public void UpdateStatus(Building building, int gold)
	{
		int level = building.GetLevel();
		int type = building.GetBuildingType();
		int i = 0;
		foreach (SpecialSkill skill in building.specialSkills)
		{
			// The marked button is skipped so its "mark_selected" icon is not overwritten.
			if (buttons[i].gameObject == markButton)
			{
				i++;
				continue;
			}
			
			int cost = UnitConfig.GetTowerSpecialCost(building.name, skill.skillName, skill.GetLevel() + 1);
			
			string iconName = "ic_special_"+type+"_"+(level-2)+"_"+(i+1);
			UISprite iconSprite = buttons[i].transform.FindChild("Icon").GetComponent<UISprite>();
			if (cost > gold)
			{
				iconName += "_disable";
			}
			iconSprite.spriteName = iconName;
			buttons[i].name = iconName;
			
			iconSprite.MakePixelPerfect();
			
			int maxLevel = UnitConfig.GetSpecialMaxLevel(building.name, skill.skillName);
			buttons[i].GetComponent<UIImageButton>().enabled = (cost <= gold && skill.level < maxLevel);

			buttons[i].transform.FindChild("cost").gameObject.SetActive(skill.level < maxLevel);
			buttons[i].transform.FindChild("CostBg").gameObject.SetActive(skill.level < maxLevel);
			
			i++;
		}
	}
	
	string GetIconName(GameObject button)
	{
		// The sell button's name is not set to its icon, so its normal icon name is returned
		// directly.
		if (button == sellButton)
		{
			return "sell_icon";
		}
		return button.name;
	}
	
	void SetMarkButton(GameObject button)
	{
		UISprite iconSprite;
		// The previously marked button gets its normal icon back before the new button takes the
		// mark.
		if (markButton != null)
		{
			iconSprite = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
			iconSprite.spriteName = GetIconName(markButton);
			iconSprite.MakePixelPerfect();
		}
					
		markButton = button;
		//	selected button
		iconSprite = markButton.transform.FindChild("Icon").GetComponent<UISprite>();
		iconSprite.spriteName = "mark_selected";
		iconSprite.MakePixelPerfect();
	}
	
	void ShowTowerDescription(int index)
	{
		var building = gameManager.selectedObject.GetComponent<Building>();
		// Reads the display config entry upgrade.skill[index], where index matches the button
		// order.
		var display = UnitConfig.GetBuildingDisplay(building.name);
		var upgrade = display["upgrade"] as Dictionary<string, object>;
		var skillArray = upgrade["skill"] as List<object>;
		var skill = skillArray[index] as Dictionary<string, object>;
		
		TowerDescription towerDescription = gameManager.towerDescription;
		towerDescription.name.text = GameLocalization.Get(skill["name"] as string);
		towerDescription.desctiption.text = GameLocalization.Get(skill["description"] as string);
		towerDescription.info.text = string.Empty;
		towerDescription.Show(this.transform.localPosition);
	}
	
	public void OnUpgradeBtnClick(GameObject button)
	{
		// Disabled buttons ignore clicks, covering both unaffordable and maxed skills.
		if( !button.GetComponent<UIImageButton>().enabled)
			return;
		
		for (int i = 0; i < 3; i++)
		{
			if (button == buttons[i])
			{
				// A second click on the already-marked button performs the upgrade of skill i.
				if (markButton == button)
				{
					gameManager.UpgradeSpecialSkill(i);
				}
				else
				{
					SetMarkButton(button);
					//Show the attack range circle.
					gameManager.selectRing.gameObject.SetActive(true);
					ShowTowerDescription(i);
				}
				
				return;
			}
		}
	}
	
	public void OnSellBtnClick(GameObject button)
	{
		//This is root. Cannot be removed
		if (!button.GetComponent<UIImageButton>().enabled)
		{
			gameManager.towerDescription.ShowCannotSellDesctiption(this.transform.localPosition);
			return;
		}
		
		if (markButton == button)
		{
			gameManager.SellCurrentBuilding();
			
		}
		else
		{
			SetMarkButton(button);
			//Hide the attack range circle.
			gameManager.selectRing.gameObject.SetActive(false);
			
			var building = gameManager.selectedObject.GetComponent<Building>();
			
			// The refund is the building cost times the sell rate, truncated. For example, 150 ×
			// 0.6 gives 90.
			int cost = (int)(building.GetCost()*UnitConfig.GetSellRate());
			gameManager.towerDescription.ShowSellDescription(cost, this.transform.localPosition);
		}
	}
	
	public void OnMoveBtnClick()
	{
		gameManager.OnMoveBarrackClick();
		gameManager.towerDescription.ShowMoveDesctiption(this.transform.localPosition);
	}

	void Update () {
	}
}
