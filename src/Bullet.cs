/*
 * Moves a projectile forward each frame and destroys it after maxDist of travel. On touching an
 * object with a Damageble, it deals 5 damage, moves and plays the hit effect on that object, then
 * destroys itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour 
{
	public float speed;
	public float maxDist = 100f;
	
	public ParticleSystem hitVFX;
		
	float dist;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		float delta = speed * Time.deltaTime;
		transform.position += transform.forward * delta;
		
		dist += delta;
		if(dist > maxDist)
			Destroy(gameObject);
	}
	
	void OnTriggerEnter(Collider other)
	{
		Damageble damageble = other.GetComponent<Damageble>();
		
		if(damageble == null)
			return;
		
		damageble.ApplyDamage(5f);
		
		hitVFX.transform.SetParent(other.transform);
		hitVFX.Play();
		
		Destroy(gameObject);
	}
}
