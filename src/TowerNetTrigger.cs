/*
 * Passes each collider entering this child's trigger to the parent TowerNet's TrapSprung.
 */
using UnityEngine;

public class TowerNetTrigger : MonoBehaviour
{
	private TowerNet parentTower;
	
	private void Start()
	{
		// The parent tower is looked up once, when Start runs.
		this.parentTower = transform.parent.GetComponent<TowerNet>();	
	}
	
	private void OnTriggerEnter(Collider other)
	{
		this.parentTower.TrapSprung(other);
	}
}
