/*
 * Tower building that loads its stats from config, applies tech-tree bonuses, and aims at and
 * fires on enemies. Start orients the turret, collects the "attack" and "Stun" particles, then
 * runs UpdateUpgradeConfig before UpdateTowerConfig so that bonusRange is already set when range
 * is computed. Update runs the shot cooldown (fireTime), the stun timer (lockTime), a target
 * search throttled to every 0.2 s, turret turning and Fire. Fire hits the target and, when
 * targetCount exceeds 1, further enemies in range. Special skills are added as components named by
 * the config's "special" keys.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tower : Building
{
	
	/// <summary>
	/// When set to anything other than identity, Start uses this rotation instead of facing the
	/// path.
	/// </summary>
	public Quaternion oldRotation = Quaternion.identity;
	public Transform rotateJnt;
	
	/// <summary>
	/// Indices into animNames, which follow the Animation component's clip order.
	/// </summary>
	public const int IDLE = 0;
	public const int ATTACK = 1;
	
	protected int damageMin;
	protected int damageMax;
	protected int damageType;
	protected float rof;
	protected int aoe;
	protected bool attackGround;
	protected bool attackAir;
	
	/// <summary>
	/// Seconds left before the next shot, reset to 1/rof after each shot.
	/// </summary>
	protected float fireTime;
	
	protected float fireDelay;
	public string displayName;
	public Unit target;
	public int bonusGold;
	protected int bonusRange;
	public int bonusDamagePhysic;
	public int bonusDamage;
	
	protected int bonusCost;
	
	public int targetCount = 1;
	
	public int damageCreate;
	public int destroyArmor;
	
	protected int buildCost;
	
	protected int specialCost;
	
	public int stunRate;
	public int stunTime;
	
	public int slowRate;
	public int slowTime;
	public int slowSpeed;
	
	public int burnDamage;
	public int burnTime;
	
	public int multiTargetDamage;
	
	protected float findTargetTime;
	
	/// <summary>
	/// While positive, the tower neither searches nor fires. It is set by SetLock.
	/// </summary>
	private float lockTime;
	
	protected GameObject stunParticle;
	
	public int weaken;
	
	protected List<ParticleSystem> attackParticles = new List<ParticleSystem>();
	
	int bulletType;
	public Vector3 attackPostion;
	
	protected string[] animNames;
	
	// Use this for initialization
	public virtual void Start ()
	{
		base.Start();
		if (rotateJnt != null)
		{
			if (oldRotation != Quaternion.identity)
			{
				rotateJnt.transform.localRotation = oldRotation;
			}
			else
			{
				rotateJnt.LookAt(gameManager.GetMap().GetClosestPointInPath(transform.position));
				// This is the same 90° yaw offset that Update adds to its aim rotation.
				rotateJnt.Rotate(new Vector3(0, 90, 0));
			}
		}
		
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particle in particles)
		{
			particle.playOnAwake = false;
			if (particle.name == "attack")
			{
				attackParticles.Add(particle);
				// When several "attack" particles exist, the last one found sets attackPostion.
				attackPostion = particle.transform.position;
			}
			
			if (particle.name == "Stun")
			{
				// The stun effect is played once and then hidden until SetLock shows it.
				stunParticle = particle.gameObject;
				particle.Play();
				stunParticle.SetActive(false);
				particle.playOnAwake = true;
			}
		}
		
		UpdateUpgradeConfig();
		UpdateTowerConfig();
		
		// The fog-of-war reveal reaches 10 units beyond the attack range.
		fogOfWarRevealer.radius = range + 10;
		//Start from 0.
		findTargetTime = 0.0f;
		
		animNames = new string[GetComponent<Animation>().GetClipCount()];
		int idx = 0;
		foreach(AnimationState state in GetComponent<Animation>())
		{
			animNames[idx] = state.name;
			idx ++;
		}
		
		PlaySound("build");
	}
	
	public override void OnMouseUp()
	{		
		if (mouseDown)
		{
			rangeRing.gameObject.SetActive(true);
			rangeRing.position = transform.position + new Vector3( 0, 2, 0 );
			rangeRing.localScale = new Vector3(range/RANGE_RATE*100, 1, range/RANGE_RATE*100);
		}
		base.OnMouseUp();
	}
		
	void UpdateTowerConfig()
	{
		config = UnitConfig.GetTowerConfig(name);
		// Without a tower config, every stat keeps its default.
		if (config == null)
			return;
		
		if (config.ContainsKey("sound"))
		{
			soundConfig = config["sound"] as Dictionary<string, object>;
		}
		
		var display = UnitConfig.GetTowerDisplay(name);
		displayName = display["name"] as string;
		
		damageMin = UnitConfig.GetTowerDamageMin(name);
		damageMax = UnitConfig.GetTowerDamageMax(name);
		range = UnitConfig.GetTowerRange(name) + bonusRange;
		rof = UnitConfig.GetTowerRof(name);
		aoe = UnitConfig.GetTowerAoe(name);
		attackGround = UnitConfig.IsTowerAttackGround(name);
		attackAir = UnitConfig.IsTowerAttackAir(name);
		damageType = UnitConfig.GetTowerDamageType(name);
		targetCount = UnitConfig.GetTowerTargetCount(name);
		weaken = UnitConfig.GetTowerWeaken(name);
		bulletType = UnitConfig.GetTowerBulletType(name);
		// The first shot waits one full interval. For example, rof 2 gives 0.5 s.
		fireTime = 1/rof;
		
		if (config.ContainsKey("special"))
		{
			var skillsConfig = config["special"] as Dictionary<string, object>;
			string[] skills = new string[skillsConfig.Count];
			skillsConfig.Keys.CopyTo(skills, 0);
			specialSkills = new SpecialSkill[skills.Length];
			
			int i = 0;
			foreach (string skillType in skills)
			{
				// Each key is a class name resolved by System.Type.GetType and added as a
				// component. The order of specialSkills follows the key order, which also sets the
				// panel's button order.
				var type = System.Type.GetType(skillType);
				SpecialSkill skill = gameObject.AddComponent(type) as SpecialSkill;
				skill.skillName = skillType;
				specialSkills[i] = skill;
				
				i ++;
			}
		}
	}
	
	string GetTechName()
	{
		if (buildingType == BUILDING_RANGED)
		{
			return "ranged";
		}
		else if (buildingType == BUILDING_ENERGY)
		{
			return "energy";
		}
		else if (buildingType == BUILDING_ARTILLERY)
		{
			return "artillery";
		}
		
		// Other building types have no tech name.
		return null;
	}
	
	void UpdateUpgradeConfig()
	{
		string techName = GetTechName();
		// Without game data, no tech bonus is applied.
		if(MapSelect.gameData == null)
			return;
		int[] upgrades = MapSelect.gameData.upgrades;
		List<object> upgradeConfig = UnitConfig.GetUpgradeConfig(techName);
		{
			
			// Applies learned levels in order, up to upgrades[techId]. Range bonuses add up, so
			// learned levels giving 5 and 10 make bonusRange 15. The other keys overwrite, so the
			// last learned level wins.
			for (int i = 0; i < TechTree.MAX_LEVEL; i ++)
			{
				bool learned = i < upgrades[UnitConfig.GetTechIdByName(techName)];
				if (!learned)
					break;
				
				var levelConfig = upgradeConfig[ i ] as Dictionary<string, object>;
				if (levelConfig.ContainsKey("gold"))
				{
					bonusGold = (int)(long)levelConfig["gold"];
				}
				
				if (levelConfig.ContainsKey("range"))
				{
					bonusRange += (int)(long)levelConfig["range"];
				}
				
				if (levelConfig.ContainsKey("damagephysic"))
				{
					bonusDamagePhysic = (int)(long)levelConfig["damagephysic"];
				}
				
				if (levelConfig.ContainsKey("damagecreate"))
				{
					damageCreate = (int)(long)levelConfig["damagecreate"];
				}
				
				if (levelConfig.ContainsKey("destroyarmor"))
				{
					destroyArmor = (int)(long)levelConfig["destroyarmor"];
				}
				
				if (levelConfig.ContainsKey("buildcost"))
				{
					buildCost = (int)(long)levelConfig["buildcost"];
					// Also written into UnitConfig's tables, keyed by tech name.
					UnitConfig.buildCost[techName] = buildCost;
				}
				
				if (levelConfig.ContainsKey("specialcost"))
				{
					specialCost = (int)(long)levelConfig["specialcost"];
					UnitConfig.specialCost[techName] = specialCost;
				}
				
				if (levelConfig.ContainsKey("stun"))
				{
					stunRate = (int)(long)levelConfig["stun"];
					// Stun and slow both take their duration from the same "time" key.
					stunTime = (int)(long)levelConfig["time"];
				}
				
				if (levelConfig.ContainsKey("slow"))
				{
					slowRate = (int)(long)levelConfig["slow"];
					slowTime = (int)(long)levelConfig["time"];
					slowSpeed = (int)(long)levelConfig["speed"];
				}
			}
		}
	}
	
	public virtual void Update()
	{
		if(fireTime > 0.0f)
			fireTime -= Time.deltaTime;
		// Idle plays once more than 0.5 s has passed since the last shot, or once the cooldown is
		// over. With rof 1 that means fireTime below 0.5.
		if (fireTime < 1 / rof - 0.5f || fireTime <= 0.0f)
		{
			GetComponent<Animation>().Play(animNames[IDLE]);
		}
		
		//If current exists stun touches, tower checks next turn.
		if (lockTime > 0.0f)
		{
			// The stun check comes after the cooldown, so the cooldown keeps counting during a
			// stun.
			lockTime -= Time.deltaTime;
			if (lockTime <= 0.0f && stunParticle != null)
			{
				stunParticle.SetActive(false);
			}
			return;
		}
		
		//Tower no target, 
		if (target == null)
		{
			if (fireTime < 1 / rof - 0.5f || fireTime <= 0.0f)
			{
				GetComponent<Animation>().Play(animNames[IDLE]);
			}
			
			//Tower search some different find operators by given time, because search operator is serious time cost.
			findTargetTime -= Time.deltaTime;
			if( findTargetTime <= 0.0f)
			{
				//Find enemy in tower attack range.
				Collider[] colliders = Physics.OverlapSphere(transform.position, range, gameManager.enemyLayer.value);

				// Colliders are scanned from last to first, and the first eligible shown enemy
				// becomes the target.
				for (int i = colliders.Length - 1; i >= 0; -- i)
				{
					Collider collider = colliders[i];
					Enemy enemy = collider.gameObject.GetComponent<Enemy>();
					//Can Only attack shown enemy.
					if (enemy != null && enemy.IsShowed())
					{
						// This parses as (ground attacker and ground enemy) or (air attacker and
						// flying enemy).
						if (attackGround && !enemy.IsFly() || attackAir && enemy.IsFly())
						{
							target = enemy;
							findTargetTime = 0.0f;
							break;
						}
					}
				}
				
				findTargetTime = 0.2f;
			}
		}
		else
		{
			float distance = Vector3.Distance(target.transform.position, transform.position);
			//Attack target only if it is still in range.
			if (distance <= range + target.GetSize()/2f && ((Enemy)target).IsShowed())
			{
				Vector3 heading = target.transform.position - transform.position;
				Vector3 rotation = Quaternion.LookRotation(heading).eulerAngles+new Vector3(0, 90, 0);
				float angle = 0f;
				if (rotateJnt != null)
				{
					// The turret stays still for 0.2 s after each shot before turning again.
					if(fireTime < 1/rof - 0.2f)
						rotateJnt.transform.rotation = Quaternion.Slerp(rotateJnt.transform.rotation, Quaternion.Euler(rotation), 30*Time.deltaTime);
					// Firing needs the yaw difference within ±5° or above 355°, so 358° passes.
					// Without a rotating joint the angle stays 0 and the tower fires at once.
					angle = (rotation-rotateJnt.transform.rotation.eulerAngles).y%360.0f;
				}
				
				if (fireTime <= 0.0f)
				{
					//Reset current angle, when it is close to target, or no is Rotate animation.
					if(angle < 5 && angle > -5 || angle > 355)
					{
						Fire();
						//Tower attack function, relate to tower attack interval time variable.
						fireTime = 1/rof;
						GetComponent<Animation>().Play(animNames[ATTACK]);
					}
				}
			}
			else
			{
				// When the target leaves range or is hidden, it is dropped and a new search runs
				// next frame.
				target = null;
				findTargetTime = 0.0f;
			}
		}
	}
	
	void CreateParticle(Vector3 startPos, Vector3 endPos)
	{
		GameObject effectObj = GameObject.Instantiate(GameManager.GetParticlePrefabs("SkillOvercharge")) as GameObject;
		effectObj.transform.position = startPos;
		ParticleSystem effect = effectObj.GetComponent<ParticleSystem>();
		ParticleSystemRenderer effectPsr = effect.GetComponent<ParticleSystem>().GetComponent<Renderer>() as ParticleSystemRenderer;
		effectObj.transform.LookAt(endPos);
		effectObj.transform.Rotate(new Vector3(180, 0, 0));
		// The effect is stretched to span both points. A 12-unit gap with startSize 2 gives
		// lengthScale 6.
		effectPsr.lengthScale = Vector3.Distance(startPos, endPos) / effect.startSize;
		Destroy(effectObj, 0.5f);
	}
	
	void Fire()
	{
		if (attackParticles != null)
		{
			foreach (ParticleSystem particle in attackParticles)
			{
				// Bullet type 1 stretches each beam to the top of the target's box collider.
				if (bulletType == 1)
				{
					BoxCollider collider = target.GetBoxCollider();
					Vector3 aimPoint = target.transform.position + collider.center + new Vector3(0, collider.size.y/2, 0);
					
					ParticleSystemRenderer psr = particle.GetComponent<ParticleSystem>().GetComponent<Renderer>() as ParticleSystemRenderer;
					particle.transform.LookAt(aimPoint);
					particle.transform.Rotate(new Vector3(180, 0, 0));
					psr.lengthScale = Vector3.Distance(transform.position, aimPoint) / particle.startSize;
				}
				
				// Simulate(0) resets the particle system so each shot restarts it.
				particle.Simulate(0);
				particle.Play();
			}
		}
		
		PlaySound("attack");
		
		target.OnAttacked(this);
		
		// The mortar impact effect appears only for artillery with area damage hitting a ground
		// target.
		if (buildingType == Building.BUILDING_ARTILLERY && aoe > 0 && !target.IsFly())
		{
			GameObject effectObj = GameObject.Instantiate(GameManager.GetParticlePrefabs("MortarImp")) as GameObject;
			effectObj.transform.position = target.transform.position + new Vector3(0, 1, 0);
			Destroy(effectObj, 4);
		}
		
		// Extra targets are enemies in range other than the main target. The first three extra
		// targets take full attacks, and later ones take multiTargetDamage percent of a random
		// roll. With damage 10–20 and 50%, that is 5–10. The loop stops after targetCount-1 extra
		// targets.
		if (targetCount > 1)
		{
			Collider[] colliders = Physics.OverlapSphere(transform.position, range, gameManager.enemyLayer.value);
			
			int i = 0;
			foreach (Collider collider in colliders)
			{
				Enemy enemy = collider.gameObject.GetComponent<Enemy>();
				//Can Only attack shown enemy.
				if (enemy != null && enemy != target && enemy.IsShowed())
				{
					if (attackGround && !enemy.IsFly() || attackAir && enemy.IsFly())
					{
						CreateParticle(target.transform.position, enemy.transform.position);
						if (i <= 2)
						{
							enemy.OnAttacked(this);
						}
						else
						{
							enemy.OnAttacked((int)(Random.Range(damageMin, damageMax+1)*multiTargetDamage/100f), 1);
						}
						i++;
						if(i == targetCount-1)
							break;
					}
				}
			}
		}
	}
	
	public void SetDamage(int min, int max)
	{
		damageMin = min;
		damageMax = max;
	}
	
	public int GetDamageMin()
	{
		return damageMin;
	}
	
	public int GetDamageMax()
	{
		return damageMax;
	}
	
	public int GetDamageType()
	{
		return damageType;
	}
	
	public int GetAoe()
	{
		return aoe;
	}
	
	public void SetRof(float rof)
	{
		this.rof = rof;
	}
	
	public Unit GetTarget()
	{
		return target;
	}
	
	public void SetLock(int time)
	{
		// Lock time is in seconds.
		lockTime = time;
		if(stunParticle != null)
		{
			stunParticle.SetActive(true);
			stunParticle.GetComponent<ParticleSystem>().Play();
		}
	}
	
	public float GetRof()
	{
		return rof;
	}
	
	public override void SellSelf()
	{
		Asemble asemble = gameObject.GetComponent<Asemble>();
		if (asemble != null)
		{
			// The Asemble component is cleaned up before the base sale runs.
			asemble.OnDestroy();
		}
		
		base.SellSelf();
	}
}
