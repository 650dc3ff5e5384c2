using UnityEngine;

/// <summary>
/// Something that bullets damage; each hit lowers health by the amount.
/// </summary>
public class Damageble : MonoBehaviour 
{
	public float health = 100f;
	
	public void ApplyDamage(float amount)
	{
		health -= amount;
	}
}
