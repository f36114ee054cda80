using UnityEngine;
using System.Collections;

/// <summary>
/// Air strike called by the hero. It is placed Offset in front of the hero (mirrored for the foe
/// side), waits StartDelay while the warning plays, then drops Waves of projectiles on the strip
/// Width wide around it. As each wave lands every living enemy unit in the strip is hit once. The
/// strike destroys itself after the last wave.
/// </summary>
public class ArrowVolley : MonoBehaviour
{
	public _Upgrade[] Upgrades = new _Upgrade[0];

	public Team Team;

	/// <summary>
	/// One falling projectile, shown only; the hits come from the strip test.
	/// </summary>
	public Transform ProjectilePrefab;

	public int ProjectilesPerWave = 6;

	public int Waves = 3;

	public float Damage = 40f;

	public Vector3 Offset = new Vector3(1.5f, 0f, 0f);

	public float Width = 1.5f;

	public float StartDelay = 1f;

	public float WaveDelay = 0.4f;

	public float DropHeight = 1.5f;

	public float FallTime = 0.5f;

	public void Initialize(Player player, GameSaveContainer gameSaveContainer)
	{
		foreach (_Upgrade upgrade in Upgrades)
		{
			if (gameSaveContainer.ActiveSave().HasUpgrade(upgrade.IDTag))
			{
				Damage += upgrade.Damage;

				Waves += upgrade.Waves;
			}
		}

		// The strip is fixed where the hero stood when the strike was called.
		float forwardMod = Team == Team.Friend ? 1f : -1f;
		transform.position = player.transform.position + new Vector3(Offset.x * forwardMod, Offset.y, Offset.z);

		StartCoroutine(_Strike());
	}

	private IEnumerator _Strike()
	{
		yield return StartCoroutine(_Wait(StartDelay));

		for (int wave = 0; wave < Waves; wave++)
		{
			if (wave > 0)
			{
				yield return StartCoroutine(_Wait(WaveDelay));
			}

			yield return StartCoroutine(_DropWave());

			HitStrip();
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// Like WaitForSeconds, but the time stands still while the level is paused.
	/// </summary>
	private IEnumerator _Wait(float seconds)
	{
		while (seconds > 0f)
		{
			if (!LevelManager.IsPaused)
			{
				seconds -= Time.deltaTime;
			}

			yield return 0;
		}
	}

	/// <summary>
	/// Drops ProjectilesPerWave copies of the prefab from DropHeight at random points of the strip;
	/// they reach the ground together after FallTime and are removed.
	/// </summary>
	private IEnumerator _DropWave()
	{
		Transform[] drops = new Transform[ProjectilePrefab != null ? ProjectilesPerWave : 0];
		for (int i = 0; i < drops.Length; i++)
		{
			drops[i] = Instantiate(ProjectilePrefab) as Transform;
			drops[i].position = transform.position + new Vector3(Random.Range(-Width / 2f, Width / 2f), DropHeight, -0.0001f);
		}

		float fallen = 0f;
		while (fallen < FallTime)
		{
			if (!LevelManager.IsPaused)
			{
				float step = Mathf.Min(Time.deltaTime, FallTime - fallen);
				fallen += step;

				foreach (Transform drop in drops)
				{
					drop.position = drop.position - new Vector3(0f, DropHeight * step / FallTime, 0f);
				}
			}

			yield return 0;
		}

		foreach (Transform drop in drops)
		{
			Destroy(drop.gameObject);
		}
	}

	/// <summary>
	/// A ray across the strip at this object's height finds the units standing in it.
	/// </summary>
	private void HitStrip()
	{
		RaycastHit[] hits = Physics.RaycastAll(transform.position + new Vector3(-Width / 2f, 0f, 0f), Vector3.right, Width);

		foreach (RaycastHit hit in hits)
		{
			GroundUnit unit = hit.transform.GetComponent<GroundUnit>();
			if (unit != null && unit.Team != Team && unit.Health > 0f)
			{
				HitUnit(unit);
			}
		}
	}

	protected virtual void HitUnit(GroundUnit unit)
	{
		unit.TakeDamage(null, Damage, 0f, 0f);
	}

	[System.Serializable]
	public class _Upgrade
	{
		public float Damage;

		public int Waves;

		public string IDTag = string.Empty;
	}
}
