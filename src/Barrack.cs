/*
 * Runs a building that keeps up to MAX_UNIT_COUNT ally units alive around a rally point,
 * respawning each dead one after a per-slot countdown. Start builds the slot timers and formation
 * offsets, loads config before applying saved upgrades, then takes over any units handed in by
 * OnUpgradeSelf from the building being replaced. Update drives SpawnUnits every frame, which
 * reads the units, slots and deltaPos arrays that Start fills. UpdateSpawnPoint, OnDisable,
 * OnEnable and SellSelf all walk the same units array to move, hide, show or destroy the squad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Barrack:Building {

	public static int MAX_UNIT_COUNT = 3;
	public static int DELTA_POS = 3;

	protected string unitName;
	protected int unitCount; 
	protected Vector3 spawnPoint;
	protected float spawTime;
	protected AllyUnit[] units;
	protected AllyUnit[] oldUnits;
	public bool movingFlag;
	protected float[] slots;

	protected int respawnTime = 10;
	public string displayName;

	public int bonusHealth = 0;
	public int bonusArmor = 0;
    public int bonusSpawnTime = 0;
    public float bonusRof = 0;

	/// <summary>
	/// Formation offsets from spawnPoint, one per slot, filled in Start.
	/// </summary>
	protected Vector3[] deltaPos = new Vector3[MAX_UNIT_COUNT];

    /// <summary>
    /// Guards OnEnable, which can run before Start has allocated units.
    /// </summary>
    private bool inited = false;

    public override void Start()
    {
        base.Start();

        units = new AllyUnit[MAX_UNIT_COUNT];
        slots = new float[MAX_UNIT_COUNT];
        for (int i = 0; i < MAX_UNIT_COUNT; i++)
        {
            // Staggers the first spawns by half a second per slot, so slots 0, 1 and 2 fire at 0,
            // 0.5 and 1 seconds.
            slots[i] = i * 0.5f;
            if (i == 1)
            {
                // With DELTA_POS 3 this gives (0,0,-3).
                deltaPos[i] = new Vector3(0, 0, -DELTA_POS);
            }
            else
            {
                // Slot 0 gets about (3.46,0,1.73) and slot 2 about (-3.46,0,1.73). The integer
                // product DELTA_POS*2 becomes float only on dividing by the square root.
                deltaPos[i] = new Vector3((1-i) * DELTA_POS * 2 / Mathf.Sqrt(3), 0, DELTA_POS / Mathf.Sqrt(3));
            }
        }

		if(spawnPoint == Vector3.zero){
            spawnPoint = gameManager.GetMap().GetClosestPointInPath(transform.position);
		}


        // Config must load first, since it sets respawnTime and UpdateTechTree then subtracts
        // upgrade reductions from it.
        UpdateBarrackConfig();
        UpdateTechTree();
        // Units carried over from the replaced building are upgraded in place and rebound to this
        // barrack instead of being respawned.
        if (oldUnits != null)
        {
            for (int i = 0; i < MAX_UNIT_COUNT; i++)
            {
                if (oldUnits[i] != null)
                {
                    AllyUnit oldUnit = oldUnits[i];
                    units[i] = oldUnit.UpgradeUnit(unitName);
                    units[i].SetSplash(GetComponent<Splash>());
                    units[i].SetBarrack(this);
                }
                slots[i] = spawTime;
            }
            // Cleared so a later Start does not reuse the old squad.
            oldUnits = null;
        }

        PlaySound("build");
        fogOfWarRevealer.radius = 10f;
        
        inited = true;
    }

    /// <summary>
    /// Clears any target that still points back at a unit, so nothing keeps engaging a hidden unit.
    /// </summary>
    public override void OnDisable()
    {
        if (units == null)
        {
            return;
        }

        for (int i = 0; i < MAX_UNIT_COUNT; i++)
        {
            if (units[i] != null)
            {
                units[i].gameObject.SetActive(false);
                if (units[i].target != null && units[i].target.GetTarget() == units[i])
                {
                    units[i].target.SetTarget(null);
                }
            }
        }
    }

    public void OnEnable()
    {
        if (!inited)
        {
            return;
        }

        for (int i = 0; i < MAX_UNIT_COUNT; i++)
        {
            if (units[i] != null)
            {
                units[i].gameObject.SetActive(true);
            }
        }
    }

	private void UpdateTechTree(){
		string techName = "barrack";
        if (MapSelect.gameData == null)
        {
            return;
        }
		int[] savedUpgrades = MapSelect.gameData.upgrades;
        List<object> upgradeConfig = UnitConfig.GetUpgradeConfig(techName);  
		// Walks the unlocked levels in order and stops at the first level beyond the saved count.
		// Health, armor and rate-of-fire come from the last applied level. Respawn reductions add
		// up and are clamped at zero: 10 minus 2 minus 3 leaves 5.
		for(int i = 0; i<TechTree.MAX_LEVEL; i++){
            bool affected = i < savedUpgrades[UnitConfig.GetTechIdByName(techName)];
			if(!affected){
				break;
			}
			
			Dictionary<string, object> cfg = upgradeConfig[i] as Dictionary<string, object>;
			if(cfg.ContainsKey("health")){
				// Config numbers arrive boxed as long, so they are unboxed before narrowing to
				// int.
				bonusHealth = (int)(long)cfg["health"];
			}
			if(cfg.ContainsKey("armor")){
                bonusArmor = (int)(long)cfg["armor"];
			}
			if(cfg.ContainsKey("rof")){
                bonusRof = (int)(long)cfg["rof"];
			}
			if(cfg.ContainsKey("respawn")){
				respawnTime -= (int)(long)cfg["respawn"];
				if(respawnTime<0){
					respawnTime = 0;
				}
			}
		}
	}

	private void UpdateBarrackConfig(){
        // Config is keyed by this GameObject's name. If it is missing, unit name, respawn time and
        // range keep their current values.
        config = UnitConfig.GetBarrackConfig(name);
        if (config == null)
        {
            return;
        }
		Dictionary<string, object> display = UnitConfig.GetBarrackDisplay(name);
		displayName = display["name"] as string;
        displayName = GameLocalization.Get(displayName);

		if(config.ContainsKey("sound")){
			soundConfig = config["sound"] as Dictionary<string, object>;
		}

		unitName = UnitConfig.GetBarrackUnit(name);
		respawnTime = UnitConfig.GetBarrackRespawn(name);
		range = UnitConfig.GetBarrackRange(name);
        // Each key of the special section names a component type, which is added to this
        // GameObject and recorded in specialSkills.
        if (config.ContainsKey("special"))
        {
            Dictionary<string, object> special = config["special"] as Dictionary<string, object>;
            string[] specialNames = new string[special.Count];
            special.Keys.CopyTo(specialNames, 0);
            specialSkills = new SpecialSkill[specialNames.Length];
            int i = 0;
            foreach (string skillName in specialNames)
            {
                Type t = Type.GetType(skillName);
                SpecialSkill skill = gameObject.AddComponent(t) as SpecialSkill;
                skill.skillName = skillName;
                specialSkills[i] = skill;
                i++;
            }
        }
	}
   

	// Update is called once per frame
	public override void Update () {
		if(!enabled){
			return;
		}
		SpawnUnits();
	}


	public void SpawnUnits(){
        bool playSound = true;
		// An empty slot counts down by frame time and spawns when it reaches zero. An occupied
		// slot is held at respawnTime, so a unit that dies always waits the full respawn time
		// before it returns.
		for(int i = 0; i< MAX_UNIT_COUNT; i++){
			if(units[i] == null){
				if(slots[i]<=0){
					AllyUnit unit = SpawUnit();
					unit.name = unitName;
					units[i] = unit;
		            units[i].bonusRof = bonusRof;
                    units[i].bonusArmor = bonusArmor;
		            units[i].bonusHealth = bonusHealth;
					units[i].SetSplash(GetComponent<Splash>());
					units[i].SetHighAim(GetComponent<HighAim>());
					units[i].SetEntanglement(GetComponent<Entanglement>());
					units[i].SetDualWield(GetComponent<DualWield>());
					Vector3 spawPoint = spawnPoint + deltaPos[i];
					unit.transform.LookAt(spawPoint);
					unit.SetSpawnPosition(spawPoint);
					units[i].SetBarrack(this);
					unit.transform.parent = gameManager.allyGroup;

					slots[i] = respawnTime;
                    // Plays only one ready sound per frame, even when several slots fill at once.
                    if (playSound)
                    {
                        StartCoroutine(PlaySpawSound(unit));
                        playSound = false;
                    }
				}else{
					slots[i]-=Time.deltaTime;
				}
			}else{
				slots[i] = respawnTime;
			}
		}
	}

    private IEnumerator PlaySpawSound(Unit unit)
    {
        // Waits briefly before the unit plays its sound.
        yield return new WaitForSeconds(0.05f);
        unit.PlaySound("ready");
    }

	protected virtual AllyUnit SpawUnit(){
        // The unit appears at the barrack itself and is then given its slot position through
        // SetSpawnPosition.
        GameObject obj = Instantiate(GameManager.GetPrefabs(unitName), transform.position, Quaternion.identity) as GameObject;
		gameManager.OnSpawnAllyUnit();
        return obj.GetComponent<AllyUnit>();
	}

	public AllyUnit[] GetUnits(){
		return units;
	}

	public override void OnUpgradeSelf(Building oldBuilding){
		oldUnits = (oldBuilding as Barrack).GetUnits();
	}

	public void ShowMoveRange(){
		rangeRing.gameObject.SetActive(true);
		rangeRing.position = transform.position + new Vector3(0, 2, 0);
		// Scales the ring from range, using the RANGE_RATE factor.
		rangeRing.localScale = new Vector3(range/RANGE_RATE *100, 1, range/RANGE_RATE*100);
		movingFlag = true;
	}

	/// <summary>
	/// Reapplies the current spawnPoint to living units, so SetSpawnPoint has to be called first.
	/// </summary>
	public void UpdateSpawnPoint(){
		for(int i = 0; i<MAX_UNIT_COUNT; i++){
			if(units[i] != null){
				units[i].SetSpawnPosition(spawnPoint + deltaPos[i]);
                units[i].PlaySound("move");
			}
		}
	}
	public void SetSpawnPoint(Vector3 spawPoint){
		spawnPoint = spawPoint;
	}
    public override void SellSelf()
    {
        // Destroys the squad before the building itself, so no units are left behind.
        for (int i = 0; i < MAX_UNIT_COUNT; i++)
        {
            if (units[i] != null)
            {
                units[i].DestroySelf();
            }
        }

        base.SellSelf();
    } 

	public int GetRespawnTime(){
		return respawnTime;
	}

	public string GetUnitName(){
		return unitName;
	}

	public Vector3 GetSpawnPoint(){
		return spawnPoint;
	}
}
