/*
 * Tower special skill that, every reload seconds, gathers up to count shown, non-boss enemies
 * inside the tower's range and sends each back along its path by a random distance. UpdateLevel
 * loads count, the distance bounds and reload from the tower's "special" config for the current
 * level. Update counts attackTime down and triggers TeleportUnits. Each teleported enemy is frozen
 * at speed 0, moved by the TeleportEnemy coroutine after half a second, and then gets its old
 * speed back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Teleport : SpecialSkill
{
	
	Tower tower;
	
	protected int reload;
	protected int distanceMin;
	protected int distanceMax;
	protected int count;
	public float attackTime;
	GameManager gameManager;
	
	// Use this for initialization
	public override void Start()
	{
		tower = gameObject.GetComponent<Tower>();
		gameManager = tower.GetGameManager();
	}
	
	protected override void UpdateLevel()
	{
		var towerConfig = tower.GetConfig();
		var specialConfig = towerConfig["special"] as Dictionary<string, object>;
		var skillArray = specialConfig[skillName] as List<object>;
		// A level outside 1..Count keeps the previously loaded values.
		if (level > skillArray.Count || level <= 0)
			return;
		
		skillConfig = skillArray[level-1] as Dictionary<string, object>;
		count = (int)(long)skillConfig["count"];
		var distance = skillConfig["distance"] as List<object>;
		distanceMin = (int)(long)distance[0];
		distanceMax = (int)(long)distance[1];
		reload = (int)(long)skillConfig["reload"];
		// Changing level restarts the cooldown, so the first teleport comes a full reload later.
		attackTime = reload;
	}
	// Update is called once per frame
	public override void Update()
	{
		// Level 0 means the skill has not been learned.
		if (level == 0)
			return;
		
		if( attackTime > 0.0f )
			attackTime -= Time.deltaTime;
		
		if (attackTime <= 0.0f)
		{
			ArrayList units = new ArrayList();
			Collider[] colliders = Physics.OverlapSphere(transform.position, tower.GetRange(), gameManager.enemyLayer.value);
			foreach( Collider collider in colliders ) {
				Enemy enemy = collider.gameObject.GetComponent<Enemy>();
				if (enemy != null && !enemy.IsBoss() && enemy.IsShowed())
				{
					units.Add(enemy);
					if(units.Count == count)
						break;
				}
			}
			
			// Random.Range with ints excludes its upper bound, so the +1 makes distanceMax
			// reachable. Bounds [3,5] yield 3, 4 or 5.
			int distance = Random.Range(distanceMin, distanceMax+1);

			TeleportUnits(units, distance);
			// The cooldown restarts even when no enemy was found.
			attackTime = reload;
		}
	}
	
	public void TeleportUnits(ArrayList list, int distance)
	{
		if(list.Count == 0)
			return;
		
		foreach (Unit unit in list)
		{
			Enemy enemy = unit as Enemy;
			GameObject obj = GameObject.Instantiate(GameManager.GetParticlePrefabs(skillName)) as GameObject;
			obj.transform.position = enemy.transform.position;
			GameObject.Destroy(obj, 1.0f);
			
			// An enemy already at speed 0, such as one mid-teleport, is not queued again. It still
			// gets the effect and is counted.
			if (enemy.GetSpeed() != 0) {
				int speed = enemy.GetSpeed();
				enemy.SetSpeed(0);
				StartCoroutine(TeleportEnemy(enemy, distance, speed));
			}
			
		}
		
		if (skillConfig.ContainsKey("sound"))
		{
			gameManager.PlaySound(skillConfig["sound"] as string, transform.position);
		}
		gameManager.OnTeleportEnemies(list.Count);
	}
	
	IEnumerator TeleportEnemy(Enemy enemy, int distance, int oldSpeed)
	{
		yield return new WaitForSeconds (0.5f);
		
		// This also catches an enemy that Unity destroyed during the wait.
		if (enemy != null)
		{
			// The random offset stays within a third of the path radian on x and z.
			Vector3 deltaPos = new Vector3(Random.Range(-enemy.GetPath().radian/3, enemy.GetPath().radian/3),0,
			                               Random.Range(-enemy.GetPath().radian/3, enemy.GetPath().radian/3));
			
			//Move enemy back along the path by the given distance.
			int index = enemy.GetPathIndex();
			int i = index;
			float totalDistance = 0;
			Vector3 originPoint = enemy.transform.position;
			// Walks backward through path points from the current index, adding up segment
			// lengths. With distance 10 and segments of 4 then 8, the running total is 4 after the
			// first point, and 4+8 exceeds 10, so the enemy stops 6 units along the second
			// segment.
			for (i = index; i >= 0; -- i)
			{
				Vector3 nextPoint = enemy.GetPath().points[i];
				float d = Vector3.Distance(originPoint, nextPoint);
				if (totalDistance + d > distance)
				{
					originPoint = originPoint + (nextPoint - originPoint).normalized * (distance-totalDistance);
					break;
				}
				
				totalDistance += d;
				originPoint = nextPoint;
			}
			
			enemy.transform.position = originPoint + deltaPos;
			enemy.SetPathIndex (i);
			enemy.ApplyPathIndex();
			
			// Breaks any melee lock. The enemy and its ally target both drop their targets, and
			// other allies within 50 units that target this enemy are cleared too.
			if (enemy.GetTarget() != null)
			{
				Unit allyUnit = enemy.GetTarget();
				enemy.SetTarget(null);
				allyUnit.SetTarget(null);
				Collider[] nearCollider = Physics.OverlapSphere(allyUnit.transform.position, 50);
				foreach (Collider col in nearCollider)
				{
					AllyUnit unit = col.GetComponent<AllyUnit>();
					if (unit != null && unit.GetTarget() == enemy)
					{
						unit.SetTarget(null);
					}
				}
			}
			
			GameObject obj = GameObject.Instantiate(GameManager.GetParticlePrefabs(skillName)) as GameObject;
			obj.transform.position = enemy.transform.position;
			enemy.SetSpeed(oldSpeed);
			GameObject.Destroy(obj, 1.0f);
		}
	}
}
