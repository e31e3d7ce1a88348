/*
 * Moves a projectile toward its target each frame, aiming 10 units above the target and following
 * it while it exists. Within 4 units it damages a target that still exists and destroys itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
	
	public int damage;
	
	public int speed;
	
	public Vector3 targetPos;
	
	public Unit target;
	
	public int aoe;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if (target != null) {
			targetPos = target.transform.position + new Vector3(0, 10, 0);
		}
		
		float distanceThisFrame = speed * Time.deltaTime;
		float distanceAway = Vector3.Distance(transform.position, targetPos);
		Vector3 bulletTravelVector = targetPos - transform.position;
		
		
		transform.LookAt(targetPos);
		
		// The step is capped at the remaining distance so the bullet never overshoots the aim
		// point.
		if (distanceAway < distanceThisFrame) {
			distanceThisFrame = distanceAway;	
		}
		
		transform.position += distanceThisFrame * bulletTravelVector.normalized;
		if (distanceAway <= 4) {
            Explode(); 
		}
	}
    
    private void Explode() {       
        if (target != null) {
            target.OnAttacked(damage);
        }
        Destroy(gameObject);       
    }
}
