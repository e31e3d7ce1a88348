/*
 * Drives the hero selection panel. It lists six heroes, dims and locks the ones not yet unlocked,
 * and shows the selected hero's details and star ratings. It also switches the action button
 * between select, deselect, unlock hints and purchase. GameData.hero is a 1-based hero id, and 0
 * means no hero is chosen. SetSelectHero fills the details and then calls UpdateSelectButton,
 * which reads the selectedHero it stored.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroBoard : MonoBehaviour {
	public GameObject buttonsGroup;
	public GameObject selectButton;
	public Transform[] powerGroups;
	public static HeroBoard instance;
	public  MapSelect mapSelect;
	public UISprite markSprite;
	public UISprite rectSprite;
	public UILabel nameText;
	public UILabel descriptionText;
	public UILabel specialText;
	public UILabel priceTagText;
	public UISprite labelSprite;
	public UILabel enableHeroButtonText;
	public UILabel labelText;
	public UISprite heroIcon;
	private UISprite[] heroIcons;
	private string[] heroesNames = new string[] {"Assault", "Recon", "Engineer", "Support", "HeavyGunner", "Marksman"};
	private string selectedHero;
	public Transform heroList;
	private bool inited;
	public Transform topBoard;
	public Transform bottomBoard;
	private bool isIpad;
	// Use this for initialization
	void Start () {
		// Start calls OnEnable itself because Unity runs the first OnEnable before Start, while
		// inited is still false.
		instance = this;
		inited = true;
		// On the narrow layout, the text and the background boards are resized, and InitHeroIcons
		// pulls the hero entries inward.
		isIpad = Screen.width*1.0f/Screen.height<1.5f;
		if (isIpad) {
			descriptionText.lineWidth = 290;
			Vector3 scale = topBoard.localScale;
			scale.x = 540;
			topBoard.localScale = scale;
			scale = bottomBoard.localScale;
			scale.x = 570;
			bottomBoard.localScale = scale;
		}
		OnEnable ();
	}
	
	/// <summary>
	/// This runs lazily from UpdateData. Each name in heroesNames must match a child of heroList.
	/// </summary>
	void InitHeroIcons(){
		heroIcons = new UISprite[GameData.HERO_COUNT];
		for (int i=0; i<GameData.HERO_COUNT; i++){
			string name = heroesNames[i];
			Transform hero = heroList.FindChild(name);
			heroIcons[i] = hero.FindChild("Icon").GetComponent<UISprite>();
			if (isIpad) {
				Vector3 pos = hero.transform.localPosition;
				// The x position is scaled by 0.9 and moved 10 left: x = 200 becomes 170.
				pos.x = pos.x*9/10f-10;
				hero.transform.localPosition = pos;
			}
		}
	}
	
		
	void UpdateHeroIcons ()
	{
		for (int i=0; i<GameData.HERO_COUNT; i++){
			int gray = MapSelect.gameData.enabledHero?255:100;
			heroIcons[i].color = new Color(gray, gray, gray, 255);
		}
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)){
			OnDoneButtonClick();
		}
	}
	
	void OnEnable(){
		if (!inited){
			return;
		}
		UpdateData();
		int hero = 0;
		// GameData.hero is 1-based with 0 for none, so both "none" and hero 1 open on the first
		// entry of Hero.HERO_NAMES.
		hero = MapSelect.gameData.hero-1;
		if (hero<0){
			hero = 0;
		}
		SetSelectHero (Hero.HERO_NAMES[hero]);	
	}
	
	public void UpdateData(){
		if (heroIcons==null){
			InitHeroIcons();
		}
		GameData data = MapSelect.gameData;
		int star = GameData.GetUnusedStar(MapSelect.slot);
		// The select button is shown only in hero mode.
		selectButton.SetActive(data.enabledHero);
		
		for (int i=0; i<GameData.HERO_COUNT; i++){
			string name = heroesNames[i];
			Transform hero = heroList.FindChild(name);
			Transform lockIcon = hero.FindChild("LockIcon");
			lockIcon.gameObject.SetActive(!MapSelect.gameData.enabledHeroes[i]);
			// Locked heroes show a lock icon and are drawn at half brightness.
			float c = MapSelect.gameData.enabledHeroes[i]?1f:0.5f;
			heroIcons[i].color = new Color(c, c, c, 1f);
		}
	}
	
	public void UpdateSelectButton ()
	{
		GameData data = MapSelect.gameData;
		markSprite.gameObject.SetActive(data.hero>0);
		string spriteName;
		// The id is 1-based, so id-1 indexes enabledHeroes.
		int id = Hero.GetHeroIdByName(selectedHero);
		labelSprite.alpha = 1;
		priceTagText.alpha = 0;
		if (!MapSelect.gameData.enabledHeroes[id-1]){		
			spriteName = "text_price";
			// A locked hero 2 or 3 shows its unlock hint. Any other locked hero shows the price
			// tag and hides the label.
			if (id==2){
				spriteName = "text_unlock_hero_2";
				labelText.text = GameLocalization.Get("COMPLETE_LEVEL_3_HERO_MODE");
				labelText.alpha = 1;
			}else if (id==3){
				spriteName = "text_unlock_hero_3";
				labelText.text = GameLocalization.Get("COMPLETE_LEVEL_6_HERO_MODE");
				labelText.alpha = 1;
			}else{
				labelSprite.alpha = 0;
				priceTagText.alpha = 1;
				labelText.alpha = 0;;
			}
			
			labelText.gameObject.transform.localPosition = new Vector3(0, 3, 0);
			labelText.gameObject.transform.localScale = new Vector3(28, 28, 1);
			
		}else{
			spriteName = "text_select";
			labelText.text = GameLocalization.Get ("SELECT");
			// The label reads deselect only when the viewed hero is the current choice.
			if (data.hero>0 && id == data.hero){
				spriteName = "text_deselect";
				labelText.text = GameLocalization.Get ("DESELECT");
			}
			labelText.alpha = 1;
			labelText.gameObject.transform.localPosition = new Vector3(0, 5, 0);
			labelText.gameObject.transform.localScale = new Vector3(45, 45, 1);
		}
		if (data.hero>0){
			// The mark sits at the chosen hero's list entry, offset by (60, -40).
			markSprite.transform.localPosition = heroList.FindChild(Hero.GetHeroNameById(data.hero)).localPosition+new Vector3(60, -40, 0);
		}
		labelSprite.spriteName = spriteName;
		labelSprite.MakePixelPerfect();
		selectButton.GetComponent<UIImageButton>().SetEnabled(MapSelect.gameData.enabledHeroes[id-1]);
	}

	public void SetSelectHero (string name)
	{
		selectedHero = name;
		nameText.text = GameLocalization.Get(name);
		heroIcon.spriteName = name+"_large";
		Dictionary<string, object> dic = UnitConfig.GetHeroDescription(name);
		// If a hero has no description, the previous description and special texts stay on screen.
		if (dic!=null){
			descriptionText.text = GameLocalization.Get((string)dic["normal"]);
			specialText.text = GameLocalization.Get((string)dic["special"]);
		}
		List<object> stars = UnitConfig.GetHeroStars (name);
		UpdateStarInfo (stars);
		
		rectSprite.transform.localPosition = heroList.FindChild(name).localPosition;
		UpdateSelectButton();
	}
	
	void UpdateStarInfo (List<object> stars)
	{
		// TECH_COUNT/2 gives four rating rows. For a rating of 3 with five sprites, sprites 0 to 2
		// are lit and the other two are drawn at 20/255 grey.
		for (int i=0; i<GameData.TECH_COUNT/2; i++){
			int star = (int)(long)stars[i];
			for (int j=0; j<powerGroups[i].childCount; j++){
				UISprite sprite = powerGroups[i].GetChild(j).GetComponent<UISprite>();
				float gray = j<star?1:20/255f;
				sprite.color = new Color(gray, gray, gray, 1);
			}
		}
	}

	public void OnDoneButtonClick(){
		mapSelect.HideHeroBoard();
	}
	
	public void OnSelectButtonClick(GameObject button){
		int hero = 0;
		// A button whose UIImageButton component is disabled starts a store purchase instead.
		// Heroes 4, 5 and 6 map to the products HERO_1, HERO_2 and HERO_3, and other locked heroes
		// do nothing.
		if(!button.GetComponent<UIImageButton>().enabled)
		{
			hero = Hero.GetHeroIdByName(selectedHero);
			if (hero>=4)
			{
				string id = string.Empty;
				if(hero == 4)
				{
					id = MyStoreKitGUIManager.HERO_1;
				}
				if(hero == 5)
				{
					id = MyStoreKitGUIManager.HERO_2;
				}
				if(hero == 6)
				{
					id = MyStoreKitGUIManager.HERO_3;
				}
				MyStoreKitGUIManager.instance.PurchaseProduct(id);
			}
			return;
		}
		
		GameData gameData = MapSelect.gameData;
		if (!gameData.enabledHero){
			return;
		}
		
		hero = Hero.GetHeroIdByName(selectedHero);
		// Choosing the hero that is already picked clears the choice to 0. Choosing any other hero
		// replaces it.
		if (gameData.hero == 0 || gameData.hero != hero){
			gameData.hero = Hero.GetHeroIdByName(selectedHero);
		}else{
			gameData.hero = 0;
		}
		
		UpdateData();
		UpdateSelectButton();

	}
	
	
	public void OnHeroButtonClick(GameObject button){
		// The clicked button's name must be a hero name, since it is used both as a localization
		// key and as a child name in heroList.
		SetSelectHero(button.name);
	}
	
}
