/*
 * Shows enemy units as a paged grid of 3 rows by 4 columns and fills the detail panels for the
 * selected unit from UnitConfig and GameLocalization. SetPage rebuilds the grid through
 * UpdateEnemyBoard and then selects the page's first slot. Button GameObjects are named by row,
 * and their parents by column, both counted from 1; SetSelectedEnemy turns these names back into a
 * unit id. Prev and Next wrap around four pages.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

public class EnemiesBoard : MonoBehaviour {
	public const int ROWS = 3;
	public const int COLUMNS = 4;
	public EncyclopediaBoard encyclopediaBoard;
	public GameObject enemyButton;
	public Transform selectedRect;
	public Transform buttonsGroup;
	public UILabel pageText;
	private bool inited;
	public InfoGroup infoGroup;
	public Transform powerGroup;
	private int page;
	private int totalPage;
	public Transform descriptionGroup;
	private bool initPosition;
	// Use this for initialization
	void Start () {
		// This must be set before the first SetPage, because UpdateEnemyBoard reads it to decide
		// whether to shift the buttons.
		initPosition = Screen.width*1.0f/Screen.height>=1.5f;
		// With 12 slots per page, 4 pages give 48 slots, and slots past
		// EncyclopediaData.UNIT_COUNT are hidden.
		totalPage = 4;
		SetPage (0);
		inited = true;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnEnable() {
		// Start already builds page 0, so this only resets to page 0 when the board is re-enabled
		// later.
		if (inited) {
			SetPage (0);
		}
	}
	
	UIImageButton UpdateEnemyBoard ()
	{
		int i;
		UIImageButton first = null;
		// Button children are named by column, then by row, both counted from 1.
		for (i=0; i<ROWS*COLUMNS; i++){
			// Slot i on a page maps to a unit id: page 1, i = 5 gives index 17, row 2, column 2.
			int index = page*ROWS*COLUMNS+i;
		    int row = i/COLUMNS+1;
			int col = i%COLUMNS+1;
			
			UIImageButton button = buttonsGroup.FindChild(""+col).FindChild(""+row).GetComponent<UIImageButton>();
			// On the narrow layout, each column moves left by (col-1)*30 (column 4 moves 90).
			// Because initPosition is set true at the end of the loop, this shift happens only on
			// the first build.
			if (!initPosition) {
				button.transform.localPosition-=new Vector3((col-1)*30, 0,0);
			}
			if (i==0){
				first = button;
			}
			button.gameObject.SetActive(index<EncyclopediaData.UNIT_COUNT);
			if (button.gameObject.activeSelf){
				// Unit 0 always counts as unlocked. Other units use the encyclopedia's units flag,
				// and a locked unit hides its icon.
				bool isEnabled = index==0 || MapSelect.gameData.encyclopedia.units[index];
				UISprite iconSprite = button.transform.FindChild("Icon").GetComponent<UISprite>();
				if(isEnabled){
					iconSprite.gameObject.SetActive(true);					
					string name = UnitConfig.GetUnitNameById(index)+"";
					iconSprite.MakePixelPerfect();
					iconSprite.spriteName = name;
				}else{
					iconSprite.gameObject.SetActive(false);
				}
				button.SetEnabled(isEnabled);
			}
		}
		initPosition = true;
		return first;
	}
	
	void SetPage (int page)
	{
		this.page = page;
		UIImageButton first = UpdateEnemyBoard ();
		// The grid must have a first button. If that slot is locked, SetSelectedEnemy returns at
		// once and the detail panels keep their earlier contents.
		SetSelectedEnemy(first.gameObject);
		// The label is 1-based, so page 1 of 4 reads "2/4".
		pageText.text = ""+(this.page+1)+"/"+totalPage;
	}
	
	void SetSelectedEnemy (GameObject button)
	{
		if (button.GetComponent<UIImageButton>().enabled == false){
			return;
		}
		selectedRect.position = button.transform.position;
		selectedRect.gameObject.SetActive (true);
		// The button name gives the row and its parent's name gives the column, both 1-based. For
		// example, button "2" under "3" on page 0 gives row 1, column 2, and id 0*12 + 4*1 + 2 =
		// 6.
		int row = int.Parse(button.name)-1;
		int col = int.Parse(button.transform.parent.name)-1;
		int selectedEnemyId = page*ROWS*COLUMNS+COLUMNS*row+col;
		
		string name = UnitConfig.GetUnitNameById(selectedEnemyId);
		powerGroup.FindChild("DamageText").GetComponent<UILabel>().text = ""+UnitConfig.GetUnitDamageMin(name)+"-"+UnitConfig.GetUnitDamageMax(name);
		powerGroup.FindChild("ResistText").GetComponent<UILabel>().text = ""+UnitConfig.GetUnitResist(name);
		powerGroup.FindChild("ArmorText").GetComponent<UILabel>().text = ""+UnitConfig.GetUnitArmor(name);
		powerGroup.FindChild("HealthText").GetComponent<UILabel>().text = ""+UnitConfig.GetUnitHealth(name);
		powerGroup.FindChild("SpeedText").GetComponent<UILabel>().text = ""+UnitConfig.GetUnitSpeed(name);
		powerGroup.FindChild("LifeText").GetComponent<UILabel>().text = ""+UnitConfig.GetUnitLive(name);
		
		string bigName = UnitConfig.GetUnitNameById(selectedEnemyId);
		UISprite sprite = infoGroup.transform.FindChild("Icon").GetComponent<UISprite>();
		sprite.spriteName = bigName+"_large";
		sprite.MakePixelPerfect();
		
		// The display dictionary must contain the keys name, description and special. Each value
		// is a localization key passed to GameLocalization.Get.
		Dictionary<string, object> display = UnitConfig.GetUnitDisplay(bigName);
		string unitName = (string)display["name"];
		unitName = GameLocalization.Get(unitName);
		infoGroup.transform.FindChild("Name").GetComponent<UILabel>().text = unitName;
		
		string description = (string)display["description"];
		description = GameLocalization.Get(description);
		descriptionGroup.transform.FindChild("Description").GetComponent<UILabel>().text = description;
		
		string special = (string)display["special"];
		special  = GameLocalization.Get(special);
		descriptionGroup.transform.FindChild("SpecialText").GetComponent<UILabel>().text = special;
	}
	
	
	
	
	public void OnEnemiesButtonClick(GameObject button){
		SetSelectedEnemy(button);
	}
	
	public void OnBackButtonClick(){
		gameObject.SetActive (false);
		// The board hides itself and then reactivates the parent's tab buttons.
		encyclopediaBoard.HideBoards();
	}
	
	bool IsOpenedEnemy(int id){
		return id==0 || MapSelect.gameData.encyclopedia.units[id];
	}
	
	public void OnPrevButtonClick ()
	{
		// Page 0 wraps back to the last page, 3.
		int p = page - 1;
		if (p < 0) {
			p = totalPage - 1;
		}
		// The selection frame is hidden first, and SetSelectedEnemy shows it again only if the new
		// page's first slot is unlocked.
		selectedRect.gameObject.SetActive (false);
		SetPage (p);
	}

	public void OnNextButtonClick ()
	{
		// The last page, 3, wraps to page 0.
		int p = page + 1;
		if (p == totalPage) {
			p = 0;
		}
		selectedRect.gameObject.SetActive (false);
		SetPage (p);
	}
}
