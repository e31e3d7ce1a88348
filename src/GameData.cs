/*
 * Holds the player's saved progress, including heroes, maps, upgrades, skills, achievements and
 * encyclopedia data, and moves it to and from PlayerPrefs. Saving builds a dictionary with
 * ToDictionary, serializes it with MiniJSON and passes the text through Aes.instance.Encrypt.
 * Loading reverses these steps and copies the values into a freshly constructed GameData. That
 * means any value missing from the save keeps the constructor's default. It also works out how
 * many stars are still unspent after the upgrades bought.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;
using System.Text;
using MiniJSON;

[System.Serializable]
public class Options{
	/// <summary>
	/// Sound, music, vibration and language settings, reachable through the static options field.
	/// </summary>
	public static Options options;
	public static string FILE_NAME = "options";
	public bool vibrate;
	public bool music = true;
	public bool sound = true;
	public string language = "English";
}

[System.Serializable]
public class GameData{
	public static MapData completedMap;
	public static GameData[] data;		
	
	public int difficult = MapSelect.NORMAL;
	public int star;
	public int mode;	
	public AchievementData achievement;
	public EncyclopediaData encyclopedia;
	public bool enabledHero = true;
	public bool[] enabledHeroes;
	public static int HERO_COUNT = 6;
	public static int LEVEL_UNLOCK_2 = 2;
	public static int LEVEL_UNLOCK_3 = 5;
	public int hero = 1;
	public MapData[] maps;
	public static int MAP_COUNT = 15;
	/// <summary>
	/// The most stars a player can earn: 5 per map across 15 maps gives 75.
	/// </summary>
	public static int STAR_MAX = 5*MAP_COUNT;
	public int[] upgrades;  //科技等级
	public string[] skills = new string[5];
	public bool bCompleteTutorial = false;
	
	public static int HERO_STAR = 0;
	public static int TECH_COUNT = 8;
	public static int TECH_LEVEL_MAX = 5;
	public Aes aes = new Aes();


	public GameData ( ){
		// The array holds 50 slots, but only the first MAP_COUNT get a MapData, and only map 0
		// starts unlocked. The remaining slots stay null.
		maps = new MapData[50];
		for (int i=0; i<MAP_COUNT; i++){
			maps[i] = new MapData();
			maps[i].id = i;
		}
		maps[0].enabled = true;

		// Only the first hero starts unlocked, and the first two skill slots start filled.
		enabledHeroes = new bool[HERO_COUNT];
		enabledHeroes[0] = true;
		upgrades = new int[TECH_COUNT];
		achievement = new AchievementData();
		encyclopedia = new EncyclopediaData();
		skills[0] = "ShockTroop";
		skills[1] = "Bombard";
	}
	
	public static void Save(GameData gameData){
		string text = MiniJSON.Json.Serialize(gameData.ToDictionary());
		string encryptedText = Encrypt(text);
		// The account-free overload writes to the key "data", while the other overload writes to
		// "data_" plus the account name.
		PlayerPrefs.SetString("data", encryptedText);
	}

	public static void Save (GameData gameData, string account)
	{
		string text = MiniJSON.Json.Serialize (gameData.ToDictionary ());
		string encryptedText = Encrypt (text);
		PlayerPrefs.SetString ("data_" + account, encryptedText);
	}

	public static string DataToString(GameData gameData){
		string text = MiniJSON.Json.Serialize(gameData.ToDictionary());
		return Encrypt(text);
	}

	public static GameData Load(){
		string text = PlayerPrefs.GetString("data", null);
		GameData gameData = new GameData();
		// Nothing saved, or text that fails to decrypt, gives a new default GameData rather than
		// null.
		if (!string.IsNullOrEmpty(text)){
			text = Decrypt(text);
			if(text==null){
				return gameData;
			}
			Dictionary<string, object> dic = Json.Deserialize(text) as Dictionary<string, object>;
			gameData.SetDictionary(dic);
		}
		
		return gameData;
		
	}

	public static GameData Load (string userName)
	{
		string text = PlayerPrefs.GetString ("data_" + userName, null);
		GameData gameData = new GameData ();
		if (!string.IsNullOrEmpty (text)) {
			text = Decrypt(text);
			if(text==null){
				return gameData;
			}
			Dictionary<string, object> dic = Json.Deserialize (text) as Dictionary<string, object>;
			gameData.SetDictionary (dic);
		}
		
		return gameData;		
	}

	public static GameData ParseGameData (string datastr)
	{
		GameData gameData = new GameData ();
		// Unlike Load, this returns null when the text cannot be decrypted.
		string text = Decrypt (datastr);
		if(text==null){
			return null;
		}
		Dictionary<string, object> dic = Json.Deserialize (text) as Dictionary<string, object>;
		gameData.SetDictionary (dic);
		return gameData;	
	}
	
	public static string Encrypt(string toEncrypt){
		
		return Aes.instance.Encrypt(toEncrypt);
	}
	
	public static string Decrypt(string toDecrypt, string key) {
		
		return Aes.instance.Decrypt(toDecrypt);
	}
	

	public static string Decrypt (string toDecrypt)
	{
		
		// Decrypt returns null if Aes.instance.Decrypt throws, or if its output does not start
		// with "{" as a JSON object would.
		try{
			string text = Aes.instance.Decrypt (toDecrypt);
			if(!text.StartsWith("{")){
				return null;
			}
			return text;
		}catch(Exception){
		}
		return null;
	}
	
	public Dictionary<string, object> ToDictionary(){
		Dictionary<string, object> dic = new Dictionary<string, object>();
		dic["difficult"] = difficult;
		dic["star"] = star;
		dic["mode"] = mode;
		dic["achievement"] = achievement.ToDictionary();
		dic["encyclopedia"] = encyclopedia.ToDictionary();
		// Arrays become lists so that MiniJSON writes them as JSON arrays. Null map slots are
		// written as JSON nulls so that list positions still match map ids.
		dic["enabledHeroes"] = new List<bool>(enabledHeroes);
		dic["enabledHero"] = enabledHero;
		dic["hero"] = hero;
		List<object> maps = new List<object>();
		for (int i=0; i<this.maps.Length; i++){
			if (this.maps[i]!=null){
				maps.Add(this.maps[i].ToDictionary());
			}else{
				maps.Add(null);
			}
		}
		dic["maps"] = maps;
		dic["upgrades"] = new List<int>(upgrades);
		dic["skills"] = new List<string>(skills);
		dic["bCompleteTutorial"] = bCompleteTutorial;
		return dic;
	}
	
	public void SetDictionary (Dictionary<string, object> data){
		// MiniJSON returns whole numbers as long, so each is unboxed to long before narrowing to
		// int. Every key read here except bCompleteTutorial must be present.
		difficult = (int) (long) data["difficult"];
		star = (int) ((long)data["star"]);
		mode = (int) (long) data["mode"];
		achievement.SetDictionary(data["achievement"] as Dictionary<string, object>);
		encyclopedia.SetDictionary(data["encyclopedia"] as Dictionary<string, object>);
		List<object> enabledHeroesData = data["enabledHeroes"] as List<object>;
		// Saved lists are copied by position into the fixed-size arrays built by the constructor,
		// so each list may be no longer than its array.
		for (int i=0; i<enabledHeroesData.Count; i++){
			enabledHeroes[i] = (bool)enabledHeroesData[i];
		}
		this.enabledHero = (bool) data["enabledHero"];
		this.hero =(int)(long)data["hero"];
		
		List<object> mapsData = data["maps"] as List<object>;
		for (int i=0; i<mapsData.Count; i++){
			// Only map slots the constructor created are restored. A saved null recreates the map
			// and unlocks it when the map before it has a star: map 3 is unlocked if map 2 holds 2
			// stars.
			if (maps[i]!=null){
				if (mapsData[i]!=null){
					maps[i].SetDictionaty(mapsData[i] as Dictionary<string, object>);
				}else{
					maps[i] = new MapData();
					maps[i].id = i;
					if (i>0 && maps[i-1].star>0){
					   maps[i].enabled = true;
					}
				}
			}
		}

		List<object> upgrades = data["upgrades"] as List<object>;
		for (int i=0; i<upgrades.Count; i++){
			this.upgrades[i] = (int) (long) upgrades[i];
		}
		
		List<object> skills = data["skills"] as List<object>;
		for (int i=0; i<skills.Count; i++){
			this.skills[i] = (string)skills[i];
		}
		
		if(data.ContainsKey("bCompleteTutorial")){
			this.bCompleteTutorial = (bool) data["bCompleteTutorial"];
		}
	}

	public static int GetUnusedStar (int slot)
	{
		GameData gameData = MapSelect.gameData;
		// This static version adds the friend reward stars, which the instance version below
		// leaves out.
		int star = gameData.star+SocialManager.instance.m_iRewardFriendStar;
		if (star == 0) {
			return 0;
		}
		
		if (gameData.enabledHero) {
			star -= HERO_STAR;
		}
		
		for (int i = 0; i < TECH_COUNT; i++) {
			string kind = UnitConfig.TECH_TREES [i];
			// Each tech tree charges the cost of every level it has reached. Level l costs
			// GetUpgradeStar(kind, l-1), so upgrades[i] = 2 subtracts the costs at indices 0 and
			// 1.
			for (int l = 1; l <= gameData.upgrades[i]; l++) {
				star -= UnitConfig.GetUpgradeStar (kind, l - 1);
			}
		}
		return star;
	}
	
		public static string GetDataPath (int index)
	{
		// Index 2 gives the persistent data path followed by "/krc2.data".
		return Application.persistentDataPath + "/krc" + index+ ".data";
	}
	
		public int GetUnusedStar ()
	{
		int star = this.star;
		if (star == 0) {
			return 0;
		}
		
		if (this.enabledHero) {
			star -= HERO_STAR;
		}
		
		for (int i = 0; i < TECH_COUNT; i++) {
			string kind = UnitConfig.TECH_TREES [i];
			for (int l = 1; l <= this.upgrades[i]; l++) {
				star -= UnitConfig.GetUpgradeStar (kind, l - 1);
			}
		}
		return star;
	}
	

}

[System.Serializable]
public class MapData{
	public int id;
	public bool enabled;
	public int star;
	public int heroic;
	public int iron;
	public int campaign;

	public override string ToString ()
	{
		Dictionary<string, object> dic = new Dictionary<string, object> ();
		dic ["id"] = this.id;
		dic ["enabled"] = this.enabled;
		dic ["star"] = this.star;
		dic ["heroic"] = this.heroic;
		dic ["iron"] = this.iron;
		dic ["campaign"] = this.campaign;
		return Json.Serialize (dic);
	}

	public object ToDictionary ()
	{
		Dictionary<string, object> dic = new Dictionary<string, object> ();
		dic ["id"] = this.id;
		dic ["enabled"] = this.enabled;
		dic ["star"] = this.star;
		dic ["heroic"] = this.heroic;
		dic ["iron"] = this.iron;
		dic ["campaign"] = this.campaign;
		return dic;
	}

	public void SetDictionaty (object obj)
	{
		var dic = obj as Dictionary<string, object>;
		id = (int)(long)dic ["id"];
		enabled = (bool)dic ["enabled"];
		star = (int)(long)dic ["star"];
		heroic = (int)(long)dic ["heroic"];
		iron = (int)(long)dic ["iron"];
		campaign = (int)(long)dic ["campaign"];
	}
}
