/*
 * Drives one spinning blade through its Rigidbody, either as the touch- or mouse-controlled player
 * or as a bot. FixedUpdate turns input or a NavMesh path into steering torque and a capped forward
 * force, and Update runs dash cooldowns, double-tap detection and a push that frees a stuck blade.
 * Equipped parts add their BladeStats into stats, and RefreshEquippedItems turns those totals into
 * speed, steering and hit-point limits and picks the animal spirit. Each spirit is set up once in
 * Start and then ticked from FixedUpdate, Dash, Damage or EnemyDestroyed, with all spirits sharing
 * timer, effectShown, tr and ps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Analytics;

/// <summary>
/// The object needs a Rigidbody, read in Start, and a SphereCollider, and its first child needs an
/// S_ConstantRotate; Die uses the last two.
/// </summary>
public class S_PlayerController : MonoBehaviour
{
	public Rigidbody Rig
	{
		get
		{
			return this.rig;
		}
	}

	public bool Alive
	{
		get
		{
			return this.alive;
		}
		set
		{
			this.alive = value;
		}
	}

	public string BotName
	{
		get
		{
			return this.botName;
		}
		set
		{
			this.botName = value;
		}
	}

	/// <summary>
	/// The first non-garaged controller to wake claims the static _instance and is flagged as main
	/// player, and bots later pick _instance as their periodic override target. equippedItems and
	/// desiredPath are created here rather than in Start so that SetupBot, EquipAll and the tick
	/// coroutines can rely on them.
	/// </summary>
	private void Awake()
	{
		if (S_PlayerController._instance == null && !this.garaged)
		{
			S_PlayerController._instance = this;
			this.mainPlayer = true;
		}
		this.equippedItems = new int[4];
		this.desiredPath = new NavMeshPath();
	}

	public void UpdateLegacyControls()
	{
		// True means steering by screen half (left or right touch, mouse or A/D keys). False means
		// steering toward the ground point under the pointer.
		this.directionalMovement = !DataManager.player.NewControls;
	}

	/// <summary>
	/// The order matters: parts must be refreshed before SetupAnimalSpirit, because the refresh
	/// sets spirit and rechargeRate and resets the hit points that the spirit branches then read or
	/// change.
	/// </summary>
	private void Start()
	{
		this.UpdateLegacyControls();
		// Starting the target at the blade's own position gives the first arena path zero length,
		// so the blade does not steer until the player clicks the ground.
		this.desiredMovePosition = transform.position;
		this.TurnDashParticles(false);
		if (this.mainPlayer)
		{
			S_GUIManager.instance.UpdateDashIconCooldown(1f);
			S_GUIManager.instance.DashReady();
		}
		this.alive = true;
		this.rig = GetComponent<Rigidbody>();
		// Until the first dash after a first steer has been recorded, the blade runs in tutorial
		// mode. The spirit timer stays frozen and the dash button is hidden.
		if (!DataManager.player.CrashedForFirstTime)
		{
			this.tutorial = true;
			S_GUIManager.instance.ShowTutorial();
			S_GUIManager.instance.HideDash();
		}
		// Players load their saved parts and bots roll random ones. Both then refresh so that the
		// summed stats become speed, steering and HP limits.
		if (!this.garaged)
		{
			if (!this.isBot)
			{
				this.EquipAll();
				this.RefreshEquippedItems();
				S_GUIManager.instance.UpdateIngameHPBar(1f);
			}
			else
			{
				print("randomized");
				this.SetupRandomParts();
				this.RefreshEquippedItems();
			}
		}
		this.timer = 0f;
		// Garaged blades skip spirit setup entirely; they are display models, made kinematic
		// below, and FixedUpdate returns at once for them.
		if (!this.garaged)
		{
			this.SetupAnimalSpirit();
		}
		if (this.garaged)
		{
			this.rig.useGravity = false;
			this.rig.isKinematic = true;
		}
		// Only the arena player needs a periodic path toward desiredMovePosition. Bots compute
		// their own path in AITick, and the lane mode steers directly.
		if (S_GameHandler.instance.IsArena && !this.isBot)
		{
			StartCoroutine(this.PlayerTick());
		}
	}

	/// <summary>
	/// Turns this controller into a bot. Every other controller in the list becomes a possible
	/// target, and the 0.25-second AI loop starts. This must be called before Start, because Start
	/// picks random parts only when isBot is already set.
	/// </summary>
	public void SetupBot(List<S_PlayerController> players)
	{
		this.isBot = true;
		this.enemies = new List<S_PlayerController>(5);
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i] != this)
			{
				this.enemies.Add(players[i]);
			}
		}
		// Random.Range on ints excludes the upper bound, so the count starts between -100 and -51;
		// GetNearestEnemy counts it up once per AI tick.
		this.overrideTargetWithPlayerTicks = UnityEngine.Random.Range(-100, -50);
		StartCoroutine(this.AITick());
	}

	/// <summary>
	/// Re-schedules itself every 0.25 s while alive, so the loop ends by itself after Die. The path
	/// it fills is followed by the arena branch of FixedUpdate.
	/// </summary>
	private IEnumerator PlayerTick()
	{
		yield return new WaitForSeconds(0.25f);
		if (this.alive)
		{
			// An area mask of -1 lets the path cross every NavMesh area.
			NavMesh.CalculatePath(transform.position, this.desiredMovePosition, -1, this.desiredPath);
			StartCoroutine(this.PlayerTick());
		}
	}

	/// <summary>
	/// Re-targets and re-paths every 0.25 s while alive. The bot dashes only when the target is
	/// closer than 13 units and lies within 5 degrees of straight ahead, so it never dashes
	/// sideways into empty space.
	/// </summary>
	private IEnumerator AITick()
	{
		yield return new WaitForSeconds(0.25f);
		if (this.alive)
		{
			this.botTarget = this.GetNearestEnemy();
			if (this.botTarget != null)
			{
				NavMesh.CalculatePath(transform.position, this.botTarget.transform.position, -1, this.desiredPath);
				Vector3 toTarget = this.botTarget.transform.position - transform.position;
				if (toTarget.magnitude < 13f && Vector3.Angle(toTarget.normalized, transform.forward) < 5f)
				{
					this.Dash();
				}
			}
			StartCoroutine(this.AITick());
		}
	}

	/// <summary>
	/// Returns the closest living enemy while the counter is negative, and otherwise the main
	/// player. Traced from -60: 60 ticks (15 s) at the nearest enemy, then the values 0 through 9
	/// give 10 ticks (2.5 s) on the player, and on reaching 10 the counter re-rolls. The result is
	/// null when every enemy is dead.
	/// </summary>
	private S_PlayerController GetNearestEnemy()
	{
		S_PlayerController result = null;
		if (this.overrideTargetWithPlayerTicks < 0)
		{
			int count = this.enemies.Count;
			float nearestSqrDistance = float.PositiveInfinity;
			for (int i = 0; i < count; i++)
			{
				if (this.enemies[i].Alive)
				{
					float sqrDistance = (this.enemies[i].transform.position - transform.position).sqrMagnitude;
					if (sqrDistance < nearestSqrDistance)
					{
						nearestSqrDistance = sqrDistance;
						result = this.enemies[i];
					}
				}
			}
		}
		else
		{
			result = S_PlayerController._instance;
		}
		this.overrideTargetWithPlayerTicks++;
		if (this.overrideTargetWithPlayerTicks == 10)
		{
			this.overrideTargetWithPlayerTicks = UnityEngine.Random.Range(-100, -50);
		}
		return result;
	}

	/// <summary>
	/// Shows only the child whose index matches each slot; an index past the child count hides
	/// every child in that root. The method then recomputes limits from the summed stats and
	/// refills HP, so calling it mid-fight also heals to full.
	/// </summary>
	public void RefreshEquippedItems()
	{
		if (gameObject != null && transform != null)
		{
			for (int i = 0; i < this.bottomsRoot.childCount; i++)
			{
				if (this.equippedItems[0] == i)
				{
					this.bottomsRoot.GetChild(i).gameObject.SetActive(true);
				}
				else
				{
					this.bottomsRoot.GetChild(i).gameObject.SetActive(false);
				}
			}
			for (int i = 0; i < this.bladesRoot.childCount; i++)
			{
				if (this.equippedItems[1] == i)
				{
					this.bladesRoot.GetChild(i).gameObject.SetActive(true);
				}
				else
				{
					this.bladesRoot.GetChild(i).gameObject.SetActive(false);
				}
			}
			for (int i = 0; i < this.topsRoot.childCount; i++)
			{
				if (this.equippedItems[2] == i)
				{
					this.topsRoot.GetChild(i).gameObject.SetActive(true);
					// The visible top's renderer is kept because the animal choice is shown as a
					// material on that top.
					this.animalsItem = this.topsRoot.GetChild(i).GetComponent<MeshRenderer>();
				}
				else
				{
					this.topsRoot.GetChild(i).gameObject.SetActive(false);
				}
			}
			// The animal slot's index doubles as the AnimalSpirit value. An index outside
			// animalMats leaves both the material and the spirit unchanged.
			for (int i = 0; i < S_PrefabManager.instance.animalMats.Length; i++)
			{
				if (this.equippedItems[3] == i)
				{
					// sharedMaterials returns an array copy, so the slots are changed on a new
					// array and then assigned back whole. The top's renderer must have at least
					// two material slots.
					Material[] materials = new Material[this.animalsItem.sharedMaterials.Length];
					for (int j = 0; j < materials.Length; j++)
					{
						materials[j] = this.animalsItem.sharedMaterials[j];
					}
					materials[1] = S_PrefabManager.instance.animalMats[i];
					this.animalsItem.sharedMaterials = materials;
					this.spirit = (AnimalSpirit)i;
				}
			}
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateAvatar();
			}
			// A summed stat of 1 gives maxSpeed 30, maxSteering 3 and 10 HP. A stat of 0 gives 15,
			// 0.6 and 5.
			this.maxSpeed = 30f * (0.5f + 0.5f * this.stats.topSpeed);
			this.maxSteering = 3f * (0.2f + 0.8f * this.stats.steering);
			this.maxHitPoints = 10f * (0.5f + 0.5f * this.stats.hitPoints);
			this.rechargeRate = this.stats.rechargeRate;
			// startingHP keeps the HP at refresh time as the base that the Bear and Bull bonuses
			// scale from.
			this.hitPoints = this.maxHitPoints;
			this.startingHP = this.maxHitPoints;
		}
	}

	/// <summary>
	/// Copies the saved part indices and adds each part's stats. Stats only accumulate, so calling
	/// this again without first calling UnequipAll counts every part twice.
	/// </summary>
	public void EquipAll()
	{
		if (this.equippedItems == null)
		{
			this.equippedItems = new int[4];
		}
		this.equippedItems[0] = DataManager.player.EquippedItems[0];
		this.equippedItems[1] = DataManager.player.EquippedItems[1];
		this.equippedItems[2] = DataManager.player.EquippedItems[2];
		this.equippedItems[3] = DataManager.player.EquippedItems[3];
		this.EquipItem(S_PrefabManager.instance.GetPart(PartType.Bottom, DataManager.player.EquippedItems[0]).GetComponent<S_ItemStats>(), PartType.Bottom, DataManager.player.EquippedItems[0]);
		this.EquipItem(S_PrefabManager.instance.GetPart(PartType.Blade, DataManager.player.EquippedItems[1]).GetComponent<S_ItemStats>(), PartType.Blade, DataManager.player.EquippedItems[1]);
		this.EquipItem(S_PrefabManager.instance.GetPart(PartType.Top, DataManager.player.EquippedItems[2]).GetComponent<S_ItemStats>(), PartType.Top, DataManager.player.EquippedItems[2]);
		this.EquipItem(S_PrefabManager.instance.GetPart(PartType.Animal, DataManager.player.EquippedItems[3]).GetComponent<S_ItemStats>(), PartType.Animal, DataManager.player.EquippedItems[3]);
	}

	/// <summary>
	/// Picks each slot uniformly from 0 up to, but not including, that part type's upgrade count.
	/// EquipItem does not write these back to the save because isBot is already set.
	/// </summary>
	private void SetupRandomParts()
	{
		this.equippedItems[0] = UnityEngine.Random.Range(0, S_PrefabManager.instance.GetUpgradesLen(PartType.Bottom));
		this.EquipItem(S_PrefabManager.instance.GetPart(PartType.Bottom, this.equippedItems[0]).GetComponent<S_ItemStats>(), PartType.Bottom, this.equippedItems[0]);
		this.equippedItems[1] = UnityEngine.Random.Range(0, S_PrefabManager.instance.GetUpgradesLen(PartType.Blade));
		this.EquipItem(S_PrefabManager.instance.GetPart(PartType.Blade, this.equippedItems[1]).GetComponent<S_ItemStats>(), PartType.Blade, this.equippedItems[1]);
		this.equippedItems[2] = UnityEngine.Random.Range(0, S_PrefabManager.instance.GetUpgradesLen(PartType.Top));
		this.EquipItem(S_PrefabManager.instance.GetPart(PartType.Top, this.equippedItems[2]).GetComponent<S_ItemStats>(), PartType.Top, this.equippedItems[2]);
		this.equippedItems[3] = UnityEngine.Random.Range(0, S_PrefabManager.instance.GetUpgradesLen(PartType.Animal));
		this.EquipItem(S_PrefabManager.instance.GetPart(PartType.Animal, this.equippedItems[3]).GetComponent<S_ItemStats>(), PartType.Animal, this.equippedItems[3]);
	}

	/// <summary>
	/// Subtracts the stats of the parts whose indices are currently saved, so it must run before
	/// those indices change, or it removes the wrong part's stats.
	/// </summary>
	public void UnequipAll()
	{
		this.UnequipItem(S_PrefabManager.instance.GetPart(PartType.Bottom, DataManager.player.EquippedItems[0]).GetComponent<S_ItemStats>(), PartType.Bottom);
		this.UnequipItem(S_PrefabManager.instance.GetPart(PartType.Blade, DataManager.player.EquippedItems[1]).GetComponent<S_ItemStats>(), PartType.Blade);
		this.UnequipItem(S_PrefabManager.instance.GetPart(PartType.Top, DataManager.player.EquippedItems[2]).GetComponent<S_ItemStats>(), PartType.Top);
		this.UnequipItem(S_PrefabManager.instance.GetPart(PartType.Animal, DataManager.player.EquippedItems[3]).GetComponent<S_ItemStats>(), PartType.Animal);
	}

	/// <summary>
	/// Adds the part's stats and, for the player, records the index in the saved slot chosen by the
	/// part type's numeric value.
	/// </summary>
	public void EquipItem(S_ItemStats item, PartType type, int index)
	{
		this.AddStats(item.stats);
		if (!this.isBot)
		{
			DataManager.player.EquippedItems[(int)type] = index;
		}
	}

	public void UnequipItem(S_ItemStats item, PartType type)
	{
		this.RemoveStats(item.stats);
	}

	/// <summary>
	/// Only sums into the running totals; the derived limits change only on the next
	/// RefreshEquippedItems.
	/// </summary>
	public void AddStats(BladeStats stats)
	{
		this.stats.topSpeed += stats.topSpeed;
		this.stats.steering += stats.steering;
		this.stats.hitPoints += stats.hitPoints;
		this.stats.rechargeRate += stats.rechargeRate;
	}

	public void RemoveStats(BladeStats stats)
	{
		this.stats.topSpeed -= stats.topSpeed;
		this.stats.steering -= stats.steering;
		this.stats.hitPoints -= stats.hitPoints;
		this.stats.rechargeRate -= stats.rechargeRate;
	}

	/// <summary>
	/// Raises the cap but keeps the current fill ratio. For example, 5 of 10 HP plus 3 becomes 6.5
	/// of 13.
	/// </summary>
	private void AddMaxHP(float amount)
	{
		float hpRatio = Mathf.Clamp01(this.hitPoints / this.maxHitPoints);
		this.maxHitPoints += amount;
		this.hitPoints = this.maxHitPoints * hpRatio;
	}

	/// <summary>
	/// Heals without exceeding the cap, and updates the HP bar only for the main player.
	/// </summary>
	private void RestoreHP(float amount)
	{
		this.hitPoints = Mathf.Min(this.maxHitPoints, this.hitPoints + amount);
		if (this.mainPlayer)
		{
			S_GUIManager.instance.UpdateIngameHPBar(this.hitPoints / this.maxHitPoints);
		}
	}

	/// <summary>
	/// Runs once from Start for the equipped spirit. Most branches enable that spirit's effect
	/// holder, in which child 0 is a trail, child 1 a particle system and child 2 a charge visual.
	/// They store these in the shared tr and ps, start the visuals empty and read tuning values
	/// from the spirit item's description text.
	/// </summary>
	private void SetupAnimalSpirit()
	{
		if (this.spirit == AnimalSpirit.Fox)
		{
			this.foxEffectsHolder.gameObject.SetActive(true);
			this.tr = this.foxEffectsHolder.GetChild(0).GetComponent<TrailRenderer>();
			this.ps = this.foxEffectsHolder.GetChild(1).GetComponent<ParticleSystem>();
			this.tr.time = 0f;
			ParticleSystem.EmissionModule emission = this.ps.emission;
			emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
			this.foxEffectsHolder.GetChild(2).localScale = Vector3.zero;
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(0f);
			}
			return;
		}
		if (this.spirit == AnimalSpirit.Bear)
		{
			this.bearEffectsHolder.gameObject.SetActive(true);
			this.tr = this.bearEffectsHolder.GetChild(0).GetComponent<TrailRenderer>();
			this.ps = this.bearEffectsHolder.GetChild(1).GetComponent<ParticleSystem>();
			this.tr.time = 0f;
			ParticleSystem.EmissionModule emission = this.ps.emission;
			emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
			this.bearEffectsHolder.GetChild(2).localScale = Vector3.zero;
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(0f);
			}
			// The description is read as an invariant-culture number and treated as a percentage;
			// "3" gives 0.03.
			this.bearIncrement = float.Parse(S_PrefabManager.instance.GetPart(PartType.Animal, (int)AnimalSpirit.Bear).GetComponent<S_ItemStats>().shortItemDescription, CultureInfo.InvariantCulture) / 100f;
			return;
		}
		if (this.spirit == AnimalSpirit.Snake)
		{
			this.snakeReadySystem = Instantiate(S_PrefabManager.instance.snakeReadyPrefab, transform.position, Quaternion.identity).GetComponent<ParticleSystem>();
			this.snakeReadySystem.transform.parent = transform;
			// Starting the timer at the full charge time makes the snake strike ready as soon as
			// the game begins, at a recharge rate of 1.
			this.timer = 10f;
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(1f);
			}
			// The Snake shortens the dash cooldown by 2 s, for example from 7 to 5; the Deer
			// branch below lengthens it by 2 s.
			this.dashCooldown -= 2f;
			return;
		}
		if (this.spirit == AnimalSpirit.Turtle)
		{
			this.turtleShield = Instantiate(S_PrefabManager.instance.turtleShieldPrefab, transform.position, Quaternion.identity).GetComponent<S_TurtleShield>();
			this.turtleShield.transform.SetParent(transform);
			this.timer = 15f;
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(1f);
				return;
			}
		}
		else
		{
			if (this.spirit == AnimalSpirit.Eagle)
			{
				this.eagleEffectsHolder.gameObject.SetActive(true);
				this.tr = this.eagleEffectsHolder.GetChild(0).GetComponent<TrailRenderer>();
				this.ps = this.eagleEffectsHolder.GetChild(1).GetComponent<ParticleSystem>();
				this.tr.time = 0f;
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
				this.eagleEffectsHolder.GetChild(2).localScale = Vector3.zero;
				if (this.mainPlayer)
				{
					S_GUIManager.instance.UpdateIngameEPBar(0f);
				}
				this.turnCounter = 0f;
				// A timer far past the active window keeps the eagle boost off until two full
				// turns reset the timer.
				this.timer = 1000f;
				this.effectShown = false;
				// Both stats are scaled by 1.05 times the recharge total and then refreshed into
				// maxSpeed and maxSteering. With rechargeRate 1, a topSpeed of 1 becomes 1.05.
				this.stats.topSpeed *= 1.05f * this.stats.rechargeRate;
				this.stats.steering *= 1.05f * this.stats.rechargeRate;
				this.eagleParticleMain = this.ps.main;
				this.eagleIncrement = float.Parse(S_PrefabManager.instance.GetPart(PartType.Animal, (int)AnimalSpirit.Eagle).GetComponent<S_ItemStats>().shortItemDescription, CultureInfo.InvariantCulture) / 100f;
				this.RefreshEquippedItems();
				return;
			}
			if (this.spirit == AnimalSpirit.Wolf)
			{
				this.hungerStacks = 0;
				this.wolfEffectsHolder.gameObject.SetActive(true);
				this.tr = this.wolfEffectsHolder.GetChild(0).GetComponent<TrailRenderer>();
				this.ps = this.wolfEffectsHolder.GetChild(1).GetComponent<ParticleSystem>();
				this.tr.time = 0f;
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
				this.wolfEffectsHolder.GetChild(2).GetChild(0).gameObject.SetActive(false);
				this.wolfEffectsHolder.GetChild(2).GetChild(1).gameObject.SetActive(false);
				this.wolfEffectsHolder.GetChild(2).GetChild(2).gameObject.SetActive(false);
				if (this.mainPlayer)
				{
					S_GUIManager.instance.UpdateIngameEPBar(0f);
					return;
				}
			}
			else
			{
				if (this.spirit == AnimalSpirit.Dragon)
				{
					this.dragonEffectsHolder.gameObject.SetActive(true);
					this.tr = this.dragonEffectsHolder.GetChild(0).GetComponent<TrailRenderer>();
					this.ps = this.dragonEffectsHolder.GetChild(1).GetComponent<ParticleSystem>();
					// The dragon trail length follows the recharge rate rather than a charge
					// level, since the dragon heals continuously.
					this.tr.time = this.rechargeRate;
					this.dragonIncrement = float.Parse(S_PrefabManager.instance.GetPart(PartType.Animal, (int)AnimalSpirit.Dragon).GetComponent<S_ItemStats>().shortItemDescription, CultureInfo.InvariantCulture) / 100f;
					return;
				}
				if (this.spirit == AnimalSpirit.Boar)
				{
					this.boarEffectsHolder.gameObject.SetActive(true);
					this.tr = this.boarEffectsHolder.GetChild(0).GetComponent<TrailRenderer>();
					// Raises the summed HP stat by 15% at a recharge rate of 1. The refresh then
					// turns it into a higher maxHitPoints and refills HP.
					this.stats.hitPoints *= 1.15f * this.stats.rechargeRate;
					this.boarGhostAddition.gameObject.SetActive(true);
					this.RefreshEquippedItems();
					return;
				}
				if (this.spirit == AnimalSpirit.Bull)
				{
					this.bullEffectsHolder.gameObject.SetActive(true);
					this.tr = this.bullEffectsHolder.GetChild(0).GetComponent<TrailRenderer>();
					this.ps = this.bullEffectsHolder.GetChild(1).GetComponent<ParticleSystem>();
					this.tr.time = 0f;
					ParticleSystem.EmissionModule emission = this.ps.emission;
					emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
					this.bullEffectsHolder.GetChild(2).localScale = Vector3.zero;
					if (this.mainPlayer)
					{
						S_GUIManager.instance.UpdateIngameEPBar(0f);
					}
					this.bullIncrement = float.Parse(S_PrefabManager.instance.GetPart(PartType.Animal, (int)AnimalSpirit.Bull).GetComponent<S_ItemStats>().shortItemDescription, CultureInfo.InvariantCulture) / 100f;
					return;
				}
				if (this.spirit == AnimalSpirit.Deer)
				{
					this.deerEffectsHolder.gameObject.SetActive(true);
					this.tr = this.deerEffectsHolder.GetChild(0).GetComponent<TrailRenderer>();
					this.deerIncrement = float.Parse(S_PrefabManager.instance.GetPart(PartType.Animal, (int)AnimalSpirit.Deer).GetComponent<S_ItemStats>().shortItemDescription, CultureInfo.InvariantCulture) / 100f;
					this.dashCooldown += 2f;
					if (this.mainPlayer)
					{
						S_GUIManager.instance.UpdateIngameEPBar(1f);
						S_GUIManager.instance.ActivateFire();
					}
					this.deerReadyEffect.Play();
					return;
				}
				if (this.spirit == AnimalSpirit.Horse)
				{
					this.horseEffect.gameObject.SetActive(true);
					this.tr = this.horseEffect.transform.GetChild(0).GetComponent<TrailRenderer>();
					this.horseIncrement = float.Parse(S_PrefabManager.instance.GetPart(PartType.Animal, (int)AnimalSpirit.Horse).GetComponent<S_ItemStats>().shortItemDescription, CultureInfo.InvariantCulture) / 100f;
					// The second description value is not divided by 100; it is the pulse interval
					// in seconds used just after a dash.
					this.horseDashedCD = float.Parse(S_PrefabManager.instance.GetPart(PartType.Animal, (int)AnimalSpirit.Horse).GetComponent<S_ItemStats>().shortItemDescription2, CultureInfo.InvariantCulture);
				}
			}
		}
	}

	/// <summary>
	/// Charges with elapsed game time scaled by the recharge rate. Below 70 s, speed grows 1% per
	/// whole second, so 35 s gives a multiplier of 1.35 and a trail of 1 s. At 70 s it locks once
	/// to a doubled top speed with a one-off burst.
	/// </summary>
	private void UpdateFoxEffect(float time)
	{
		if (!this.alive)
		{
			return;
		}
		time *= this.rechargeRate;
		if (time < 70f)
		{
			this.maxSpeedMultiplier = 1f + 0.01f * Mathf.Floor(time);
			this.tr.time = time / 35f;
			ParticleSystem.EmissionModule emission = this.ps.emission;
			emission.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Clamp(time, 0f, 70f));
			this.foxEffectsHolder.GetChild(2).localScale = Vector3.one * Mathf.Clamp01(time / 70f);
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(time / 70f);
				return;
			}
		}
		else if (!this.effectShown)
		{
			this.effectShown = true;
			this.maxSpeedMultiplier = 2f;
			this.foxEffectsHolder.GetChild(3).GetComponent<ParticleSystem>().Emit(10);
			if (this.mainPlayer)
			{
				S_GUIManager.instance.ActivateFire();
				S_GUIManager.instance.UpdateIngameEPBar(1f);
			}
			S_GUIManager.instance.PlaySoundPowerup();
		}
	}

	/// <summary>
	/// stacks is the game-wide destroyed-enemy count, not a count kept here. Each count up to
	/// bearMaxStacks adds max HP, and any count past it heals instead.
	/// </summary>
	private void UpdateBearEffect(int stacks)
	{
		if (!this.alive)
		{
			return;
		}
		if (stacks <= this.bearMaxStacks)
		{
			// With startingHP 10, an increment of 0.03 and rate 1, each stack adds 0.3 max HP, so
			// 15 stacks add 4.5.
			this.AddMaxHP(this.startingHP * this.bearIncrement * this.rechargeRate);
			this.tr.time = (float)stacks / this.bearMaxStacks * 2f;
			ParticleSystem.EmissionModule emission = this.ps.emission;
			emission.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Clamp(stacks * 2, 0, 70));
			this.bearEffectsHolder.GetChild(2).localScale = Vector3.one * Mathf.Clamp01((float)stacks / this.bearMaxStacks);
			if (stacks == this.bearMaxStacks)
			{
				this.bearEffectsHolder.GetChild(3).GetComponent<ParticleSystem>().Emit(10);
				if (this.mainPlayer)
				{
					S_GUIManager.instance.ActivateFire();
					S_GUIManager.instance.UpdateIngameEPBar(1f);
				}
				S_GUIManager.instance.PlaySoundPowerup();
				return;
			}
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(Mathf.Clamp01((float)stacks / this.bearMaxStacks));
				return;
			}
		}
		else
		{
			// Heals a share of the missing HP: with 4 of 10 HP and 0.03, this restores 0.18.
			this.RestoreHP((this.maxHitPoints - this.hitPoints) * this.bearIncrement * this.rechargeRate);
		}
	}

	/// <summary>
	/// Ready once the timer reaches 10 / rechargeRate seconds, which is 8 s at a rate of 1.25. A
	/// shot goes only to the first living enemy inside 10 units, and the timer resets only when a
	/// shot is fired.
	/// </summary>
	private void UpdateSnakeEffect(float time)
	{
		if (!this.alive)
		{
			return;
		}
		if (this.timer >= 10f / this.rechargeRate)
		{
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(1f);
			}
			if (!this.effectShown)
			{
				ParticleSystem.EmissionModule emission = this.snakeReadySystem.emission;
				emission.rateOverTime = 2f;
				this.effectShown = true;
				if (this.mainPlayer)
				{
					S_GUIManager.instance.ActivateFire();
				}
			}
			// No shot is fired while a dash is running.
			if (this.dashTimer <= 0f)
			{
				Collider[] colliders = Physics.OverlapSphere(transform.position, 10f, this.enemiesMask);
				if (colliders.Length > 0)
				{
					for (int i = 0; i < colliders.Length; i++)
					{
						if (colliders[i].GetComponent<S_EnemyScriptCar>().Alive)
						{
							this.timer = 0f;
							S_Projectile projectile = Instantiate(S_PrefabManager.instance.snakeProjectile, transform.position, Quaternion.identity).GetComponent<S_Projectile>();
							projectile.SetTarget(colliders[i].GetComponent<S_EnemyScriptCar>());
							return;
						}
					}
					// If none of the overlapped enemies are alive, the timer is kept, so the
					// search repeats on the next physics tick.
					return;
				}
			}
		}
		else
		{
			if (this.effectShown)
			{
				ParticleSystem.EmissionModule emission = this.snakeReadySystem.emission;
				emission.rateOverTime = 0f;
				this.effectShown = false;
				if (this.mainPlayer)
				{
					S_GUIManager.instance.DeactivateFire();
				}
			}
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(time / (10f / this.rechargeRate));
			}
		}
	}

	/// <summary>
	/// Shows the shield once charged. The shield is spent in Damage, which also resets the timer,
	/// so effectShown marks that a charged shield is up.
	/// </summary>
	private void UpdateTurtleEffect(float time)
	{
		if (!this.alive)
		{
			return;
		}
		if (time >= 15f / this.rechargeRate)
		{
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(1f);
			}
			if (!this.effectShown)
			{
				this.turtleShield.ShowShield();
				this.effectShown = true;
				if (this.mainPlayer)
				{
					S_GUIManager.instance.ActivateFire();
				}
				S_GUIManager.instance.PlaySoundPowerup();
				return;
			}
		}
		else if (this.mainPlayer)
		{
			S_GUIManager.instance.UpdateIngameEPBar(time / (15f / this.rechargeRate));
		}
	}

	/// <summary>
	/// Two net full turns (720 degrees, either direction) reset the timer and heal. While the
	/// timer, divided by the rate, stays within eagleIncrement × 100 seconds, the eagle boost runs.
	/// </summary>
	private void UpdateEagleEffect(float time)
	{
		if (!this.alive)
		{
			return;
		}
		// Outside play, the counter and the reference heading are reset, so turning before the
		// game starts does not count.
		if (!S_GameHandler.instance.Ingame)
		{
			this.turnCounter = 0f;
			this.lastOrientation = transform.rotation.eulerAngles.y;
		}
		// DeltaAngle wraps the difference, so crossing 0/360 degrees counts as a small turn, not a
		// near-full one.
		float turn = Mathf.DeltaAngle(transform.rotation.eulerAngles.y, this.lastOrientation);
		this.lastOrientation = transform.rotation.eulerAngles.y;
		this.turnCounter += turn;
		if (Mathf.Abs(this.turnCounter) >= 720f)
		{
			time = this.timer = 0f;
			this.turnCounter = 0f;
			this.RestoreHP(this.maxHitPoints * this.eagleIncrement * this.rechargeRate);
		}
		time /= this.rechargeRate;
		// With eagleIncrement 0.05 and rate 1, the boost of 1.3 times speed and steering lasts 5 s
		// after each double turn.
		if (!(time > this.eagleIncrement * 100f))
		{
			if (!this.effectShown)
			{
				this.effectShown = true;
				if (this.mainPlayer)
				{
					S_GUIManager.instance.ActivateFire();
				}
				this.maxSpeedMultiplier = this.steeringMultiplier = 1.3f;
				this.tr.time = 1f;
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = 5f;
				this.eagleEffectsHolder.GetChild(2).localScale = Vector3.one;
			}
			if (this.mainPlayer)
			{
				// The bar drains from full to empty over the window: at 2 s into a 5 s window it
				// shows 0.6.
				S_GUIManager.instance.UpdateIngameEPBar((this.eagleIncrement * 100f - time) / this.eagleIncrement / 100f);
			}
			// The particle rotation is set from the blade's heading so emitted particles line up
			// with its facing.
			this.eagleParticleMain.startRotation = Mathf.Deg2Rad * transform.rotation.eulerAngles.y;
			return;
		}
		if (this.effectShown)
		{
			if (this.mainPlayer)
			{
				S_GUIManager.instance.DeactivateFire();
			}
			this.maxSpeedMultiplier = this.steeringMultiplier = 1f;
			this.tr.time = 0f;
			ParticleSystem.EmissionModule emission = this.ps.emission;
			emission.rateOverTime = 0f;
			this.eagleEffectsHolder.GetChild(2).localScale = Vector3.zero;
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(0f);
			}
			this.effectShown = false;
		}
	}

	/// <summary>
	/// Gains a hunger stack every 20 / rechargeRate seconds, up to 3. At 3 the timer is held at 0.
	/// Stacks are consumed in Damage.
	/// </summary>
	private void UpdateWolfEffect(float time)
	{
		if (!this.alive)
		{
			return;
		}
		// The stack icons orbit at 30 degrees per second of game time.
		this.wolfEffectsHolder.GetChild(2).rotation = Quaternion.Euler(0f, Time.time * 30f, 0f);
		if (this.hungerStacks >= 3)
		{
			this.timer = 0f;
			if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(0f);
				return;
			}
		}
		else if (this.timer >= 20f / this.rechargeRate)
		{
			if (this.hungerStacks < 3)
			{
				this.timer = 0f;
				this.hungerStacks++;
				if (this.mainPlayer)
				{
					S_GUIManager.instance.ActivateFire();
				}
				S_GUIManager.instance.PlaySoundPowerup();
				this.wolfEffectsHolder.GetChild(3).GetComponent<ParticleSystem>().Emit(3);
				this.tr.time = this.hungerStacks * 0.5f;
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = new ParticleSystem.MinMaxCurve(this.hungerStacks * 3);
				for (int i = 0; i < 3; i++)
				{
					if (i < this.hungerStacks)
					{
						this.wolfEffectsHolder.GetChild(2).GetChild(i).gameObject.SetActive(true);
					}
					else
					{
						this.wolfEffectsHolder.GetChild(2).GetChild(i).gameObject.SetActive(false);
					}
				}
				if (this.mainPlayer)
				{
					S_GUIManager.instance.UpdateIngameEPBar(0f);
					return;
				}
			}
		}
		else if (this.mainPlayer)
		{
			// Shows charge toward the next stack: 10 s into a 20 s cycle at a rate of 1 gives 0.5.
			S_GUIManager.instance.UpdateIngameEPBar(this.timer / 20f * this.rechargeRate);
		}
	}

	/// <summary>
	/// Heals every physics tick. The fire indicator shows while HP is below half, and in that state
	/// Update also runs the dash cooldown at double speed.
	/// </summary>
	private void UpdateDragonEffect(float time)
	{
		if (!this.alive)
		{
			return;
		}
		// Per second this restores dragonIncrement of max HP: 0.01 at 10 max HP is 0.1 HP per
		// second at a rate of 1.
		this.RestoreHP(this.maxHitPoints * this.dragonIncrement * Time.fixedDeltaTime * this.stats.rechargeRate);
		if (this.hitPoints < 0.5f * this.maxHitPoints)
		{
			if (!this.effectShown)
			{
				this.effectShown = true;
				S_GUIManager.instance.PlaySoundPowerup();
				if (this.mainPlayer)
				{
					S_GUIManager.instance.ActivateFire();
					S_GUIManager.instance.UpdateIngameEPBar(1f);
					return;
				}
			}
		}
		else if (this.effectShown)
		{
			this.effectShown = false;
			if (this.mainPlayer)
			{
				S_GUIManager.instance.DeactivateFire();
				S_GUIManager.instance.UpdateIngameEPBar(0f);
			}
		}
	}

	/// <summary>
	/// Called with true on taking a hit while not ready, and with false when a dash ends or a ready
	/// dash absorbs a big hit. Becoming ready also cuts 2.5 s from the current dash cooldown,
	/// clamped to 0.
	/// </summary>
	private void UpdateBoarEffect(bool ready)
	{
		if (this.alive && ready)
		{
			this.boarReadyEffect.Play();
			this.boarReady = true;
			// A 4 s remaining cooldown drops to 1.5 s; 2 s drops to 0.
			this.dashCooldownTimer = Mathf.Clamp(this.dashCooldownTimer - 2.5f, 0f, this.dashCooldown);
			if (this.mainPlayer)
			{
				S_GUIManager.instance.ActivateFire();
				S_GUIManager.instance.UpdateIngameEPBar(1f);
				S_GUIManager.instance.UpdateDashIconCooldown(1f - this.dashCooldownTimer / (this.dashCooldown / Mathf.Max(this.stats.rechargeRate, 1f)));
				return;
			}
		}
		else
		{
			this.boarReadyEffect.Stop();
			this.boarReady = false;
			if (this.mainPlayer)
			{
				S_GUIManager.instance.DeactivateFire();
				S_GUIManager.instance.UpdateIngameEPBar(0f);
			}
		}
	}

	/// <summary>
	/// Called on each dash. Each call adds a percentage bonus until it reaches 50, and it always
	/// heals afterward.
	/// </summary>
	private void UpdateBullEffect(int increase)
	{
		if (!this.alive)
		{
			return;
		}
		if (this.bullBonus < 50f)
		{
			// With an increment of 0.03 and rate 1, each dash adds 3, so the cap is crossed on the
			// 17th dash at 51. The speed multiplier then stands 0.51 above its previous value, and
			// max HP has grown by 17 × 0.3.
			this.bullBonus += this.bullIncrement * this.rechargeRate * 100f;
			this.AddMaxHP(this.startingHP * this.bullIncrement * this.rechargeRate);
			this.maxSpeedMultiplier += this.bullIncrement * this.rechargeRate;
			this.tr.time = this.bullBonus / 50f;
			ParticleSystem.EmissionModule emission = this.ps.emission;
			emission.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Clamp(this.bullBonus / 5f, 0f, 70f));
			this.bullEffectsHolder.GetChild(2).localScale = Vector3.one * Mathf.Clamp01(this.bullBonus / 50f);
			if (this.bullBonus >= 50f)
			{
				this.bullEffectsHolder.GetChild(3).GetComponent<ParticleSystem>().Emit(10);
				if (this.mainPlayer)
				{
					S_GUIManager.instance.ActivateFire();
					S_GUIManager.instance.UpdateIngameEPBar(1f);
				}
				S_GUIManager.instance.PlaySoundPowerup();
			}
			else if (this.mainPlayer)
			{
				S_GUIManager.instance.UpdateIngameEPBar(Mathf.Clamp01(this.bullBonus / 50f));
			}
		}
		// The heal applies on every dash, including dashes after the bonus is capped.
		this.RestoreHP(this.maxHitPoints * this.bullIncrement * this.rechargeRate);
	}

	/// <summary>
	/// Pulses every 6 / rechargeRate seconds. Within 2 s after a dash it pulses on the shorter
	/// horseDashedCD interval instead. Each pulse damages living enemies within 4 units and heals
	/// once per enemy hit.
	/// </summary>
	private void UpdateHorseEffect(float time)
	{
		if (!this.alive)
		{
			return;
		}
		if (this.secondsSinceLastDash < 2f)
		{
			if (this.mainPlayer)
			{
				S_GUIManager.instance.ActivateFire();
				S_GUIManager.instance.UpdateIngameEPBar(this.timer / (this.horseDashedCD / this.rechargeRate));
			}
		}
		else if (this.mainPlayer)
		{
			S_GUIManager.instance.DeactivateFire();
			S_GUIManager.instance.UpdateIngameEPBar(this.timer / 6f * this.rechargeRate);
		}
		if (this.timer >= 6f / this.rechargeRate || (this.secondsSinceLastDash < 2f && this.timer >= this.horseDashedCD / this.rechargeRate))
		{
			this.timer = 0f;
			this.horseEffect.Play();
			Collider[] colliders = Physics.OverlapSphere(transform.position, 4f, this.enemiesMask);
			if (colliders.Length > 0)
			{
				for (int i = 0; i < colliders.Length; i++)
				{
					S_EnemyScriptCar enemy = colliders[i].GetComponent<S_EnemyScriptCar>();
					if (enemy.Alive)
					{
						enemy.Damage();
						this.RestoreHP(this.maxHitPoints * this.horseIncrement * this.stats.rechargeRate);
					}
				}
			}
		}
	}

	/// <summary>
	/// Physics step for steering, the spirit ticks and the forward drive.
	/// </summary>
	private void FixedUpdate()
	{
		if (this.garaged)
		{
			return;
		}
		float speed = this.rig.velocity.magnitude;
		if (S_GameHandler.instance.Ingame)
		{
			// The lane mode for the player: steering comes straight from input, not from a path.
			if (!this.isBot && !S_GameHandler.instance.IsArena)
			{
				if (this.directionalMovement)
				{
					// Each touch steers by itself, so two touches on the same half apply double
					// torque in one step.
					for (int i = 0; i < Input.touchCount; i++)
					{
						if (Input.GetTouch(i).position.x > Screen.width / 2)
						{
							this.rig.angularDrag = 2f;
							this.SteerRight(1f);
						}
						else if (Input.GetTouch(i).position.x < Screen.width / 2)
						{
							this.rig.angularDrag = 2f;
							this.SteerLeft(1f);
						}
					}
					// Keys and mouse are read only when there are no touches.
					if (Input.touchCount <= 0)
					{
						if (Input.GetKey(KeyCode.D) || (Input.GetMouseButton(0) && Input.mousePosition.x > Screen.width / 2))
						{
							this.rig.angularDrag = 2f;
							this.SteerRight(1f);
						}
						else if (Input.GetKey(KeyCode.A) || (Input.GetMouseButton(0) && Input.mousePosition.x < Screen.width / 2))
						{
							this.rig.angularDrag = 2f;
							this.SteerLeft(1f);
						}
						else
						{
							// With no input, the high angular drag stops the spin quickly; while
							// steering it is lowered to 2.
							this.rig.angularDrag = 20f;
						}
					}
				}
				else
				{
					RaycastHit raycastHit;
					// The ray is cast up to the length of its direction vector times 300
					// (normalized, so 300 units) to find the ground point under the pointer.
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					if (Input.GetMouseButton(0))
					{
						if (Physics.Raycast(ray.origin, ray.direction * 300f, out raycastHit))
						{
							this.rig.angularDrag = 2f;
							this.desiredMovePosition = raycastHit.point;
							Vector3 direction = (this.desiredMovePosition - transform.position).normalized;
							// A negative angle means the target lies to the right of forward.
							float angle = Vector3.SignedAngle(direction, transform.forward, Vector3.up);
							if (angle < 0f)
							{
								// Steering scales with the angle and saturates at 45 degrees; a
								// target 15 degrees off gives a third of full torque.
								this.SteerRight(Mathf.Clamp01(Mathf.Abs(angle) / 45f));
							}
							else
							{
								this.SteerLeft(Mathf.Clamp01(Mathf.Abs(angle) / 45f));
							}
						}
					}
					else
					{
						this.rig.angularDrag = 20f;
					}
				}
			}
			else
			{
				// The arena player and all bots steer along a NavMesh path; the player only
				// changes the path's goal by clicking.
				if (!this.isBot)
				{
					RaycastHit raycastHit;
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					if (Input.GetMouseButton(0) && Physics.Raycast(ray.origin, ray.direction * 300f, out raycastHit))
					{
						this.desiredMovePosition = raycastHit.point;
					}
				}
				this.rig.angularDrag = 2f;
				// corners[0] is the path start, so corners[1] is the next waypoint. Full torque is
				// reached at 30 degrees off.
				if (this.desiredPath != null && this.desiredPath.corners.Length >= 2)
				{
					Vector3 direction = (this.desiredPath.corners[1] - transform.position).normalized;
					float angle = Vector3.SignedAngle(direction, transform.forward, Vector3.up);
					if (!this.isBot)
					{
						print(angle);
					}
					if (angle < 0f)
					{
						this.SteerRight(Mathf.Clamp01(Mathf.Abs(angle) / 30f));
					}
					else
					{
						this.SteerLeft(Mathf.Clamp01(Mathf.Abs(angle) / 30f));
					}
				}
			}
			// The spirit timer stays frozen during the first tutorial step, so charges start only
			// after the first steer.
			if (!this.tutorial)
			{
				this.timer += Time.fixedDeltaTime;
			}
			// lastHitTimer counts down only during play, so the 0.2 s hit guard set in
			// OnCollisionEnter lasts longer when play is paused.
			this.lastHitTimer -= Time.fixedDeltaTime;
			// Only these spirits are time-driven. Bear, Bull, Boar and Deer are driven from
			// EnemyDestroyed, Dash, Damage and Update.
			if (this.spirit == AnimalSpirit.Fox)
			{
				this.UpdateFoxEffect(this.timer);
			}
			else if (this.spirit == AnimalSpirit.Snake)
			{
				this.UpdateSnakeEffect(this.timer);
			}
			else if (this.spirit == AnimalSpirit.Turtle)
			{
				this.UpdateTurtleEffect(this.timer);
			}
			else if (this.spirit == AnimalSpirit.Eagle)
			{
				this.UpdateEagleEffect(this.timer);
			}
			else if (this.spirit == AnimalSpirit.Wolf)
			{
				this.UpdateWolfEffect(this.timer);
			}
			else if (this.spirit == AnimalSpirit.Dragon)
			{
				this.UpdateDragonEffect(this.timer);
			}
			else if (this.spirit == AnimalSpirit.Horse)
			{
				this.UpdateHorseEffect(this.timer);
			}
		}
		else
		{
			// Before play starts in lane mode, the blade turns toward a point on the game
			// handler's x, 50 units further along z than itself.
			if (!S_GameHandler.instance.IsArena)
			{
				Vector3 forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
				// Adding the z offset back to the handler's z gives the blade's own z plus 50, so
				// only the x difference and the fixed 50 set the heading.
				Vector3 destination = Vector3.ProjectOnPlane(S_GameHandler.instance.transform.position + new Vector3(0f, 0f, (transform.position - S_GameHandler.instance.transform.position).z + 50f) - transform.position, Vector3.up);
				float theta = Mathf.Acos(Vector3.Dot(forward, destination) / (forward.magnitude * destination.magnitude));
				float crossY = Vector3.Cross(forward, destination).y;
				float angle = ((crossY > 0f) ? theta : (-theta)) * 180f / Mathf.PI;
				// acos can return NaN for a zero-length target vector or a rounded dot product
				// past ±1, so that torque is skipped.
				if (!float.IsNaN(angle))
				{
					this.rig.AddTorque(new Vector3(0f, angle, 0f));
				}
			}
			if (this.spirit == AnimalSpirit.Fox)
			{
				this.UpdateFoxEffect(0f);
			}
			else if (this.spirit == AnimalSpirit.Snake)
			{
				this.UpdateSnakeEffect(0f);
			}
		}
		// The drive force fades as speed nears the cap. Held by WaitForBattle, the blade gets no
		// forward force.
		if (!this.waitingForBattle)
		{
			// A slowdown, such as from a collision, pulls currentSpeed down to the actual speed,
			// never below 1. It then eases back toward acceleration: at 2 with a 0.02 s step it
			// becomes 2.16.
			this.currentSpeed = Mathf.Min(Mathf.Max(speed, 1f), this.currentSpeed);
			this.currentSpeed = Mathf.Lerp(this.currentSpeed, this.acceleration, Time.fixedDeltaTime);
			// With a cap of 30 and a speed of 15, (15/30)² × 30 gives 7.5, which is then scaled by
			// currentSpeed. At the cap or above, the force is 0.
			float accelSpeed = Mathf.Max(this.maxSpeed * this.maxSpeedMultiplier - speed, 0f) / (this.maxSpeed * this.maxSpeedMultiplier);
			accelSpeed = accelSpeed * accelSpeed * (this.maxSpeed * this.maxSpeedMultiplier);
			Vector3 force = transform.forward * accelSpeed * this.currentSpeed;
			this.rig.AddForce(force);
		}
	}

	/// <summary>
	/// WaitForBattle and StartBattle gate both the drive force in FixedUpdate and all of Update's
	/// dash and stuck handling.
	/// </summary>
	public void WaitForBattle()
	{
		this.waitingForBattle = true;
	}

	public void StartBattle()
	{
		this.waitingForBattle = false;
	}

	private void Update()
	{
		if (this.alive && !this.waitingForBattle && S_GameHandler.instance.Ingame)
		{
			// After the blade has been nearly still for velocityTimeTreshold seconds, it is kicked
			// backward and, at random, also left, right or straight.
			if (this.rig.velocity.sqrMagnitude < this.velocityTreshold)
			{
				this.velocityNullTimer += Time.deltaTime;
				if (this.velocityNullTimer > this.velocityTimeTreshold)
				{
					this.velocityNullTimer = 0f;
					// The int Random.Range returns -1, 0 or 1. The force is the reversed forward
					// plus that many right vectors, times 1000.
					this.rig.AddForce((transform.forward + UnityEngine.Random.Range(-1, 2) * transform.right) * -1000f);
				}
			}
			else
			{
				this.velocityNullTimer = 0f;
			}
			// The first click opens a 0.33 s window; a second click inside that window dashes. The
			// window shrinks only on frames without a click.
			if (Input.GetMouseButtonDown(0) && !this.isBot)
			{
				if (this.doubleTapCooldown <= 0f)
				{
					this.doubleTapCooldown += 0.33f;
				}
				else
				{
					this.doubleTapCooldown = 0f;
					this.Dash();
				}
			}
			else if (this.doubleTapCooldown > 0f)
			{
				this.doubleTapCooldown -= Time.deltaTime;
				if (this.doubleTapCooldown < 0f)
				{
					this.doubleTapCooldown = 0f;
				}
			}
			if (Input.GetKeyDown(KeyCode.W) && !this.isBot)
			{
				this.Dash();
			}
			// Counts up without limit; Horse reads it to tell whether a dash was under 2 s ago.
			this.secondsSinceLastDash += Time.deltaTime;
			if (this.dashCooldownTimer > 0f)
			{
				this.dashCooldownTimer -= Time.deltaTime;
				// The dragon's low-HP state doubles the cooldown's tick rate.
				if (this.spirit == AnimalSpirit.Dragon && this.hitPoints <= this.maxHitPoints * 0.5f)
				{
					this.dashCooldownTimer -= Time.deltaTime;
				}
				if (this.mainPlayer)
				{
					// The icon fill uses the same denominator as Dash, so it runs from 0 right
					// after a dash up to 1 when the cooldown is ready.
					S_GUIManager.instance.UpdateDashIconCooldown(1f - this.dashCooldownTimer / (this.dashCooldown / Mathf.Max(this.stats.rechargeRate, 1f)));
				}
				if (this.dashCooldownTimer <= 0f)
				{
					this.dashCooldownTimer = 0f;
					if (this.mainPlayer)
					{
						S_GUIManager.instance.DashReady();
					}
				}
				// For the Deer the dash itself is the spirit ability, so its energy bar follows
				// the dash cooldown and the ready effect replays each time the cooldown ends.
				if (this.spirit == AnimalSpirit.Deer)
				{
					if (this.mainPlayer)
					{
						S_GUIManager.instance.UpdateIngameEPBar(1f - this.dashCooldownTimer / this.dashCooldown);
					}
					if (this.dashCooldownTimer <= 0f)
					{
						if (this.mainPlayer)
						{
							S_GUIManager.instance.ActivateFire();
						}
						this.deerReadyEffect.Play();
					}
				}
			}
			// When the 0.5 s dash window ends, the dash particles stop and a ready Boar loses its
			// ready state.
			if (this.dashTimer > 0f)
			{
				this.dashTimer -= Time.deltaTime;
				if (this.dashTimer <= 0f)
				{
					this.TurnDashParticles(false);
					if (this.spirit == AnimalSpirit.Boar)
					{
						this.UpdateBoarEffect(false);
					}
				}
			}
		}
		// Draws the current path in the Scene view each frame: white for bots, red for the player.
		if (this.desiredPath != null)
		{
			for (int i = 1; i < this.desiredPath.corners.Length; i++)
			{
				if (this.isBot)
				{
					Debug.DrawLine(this.desiredPath.corners[i - 1], this.desiredPath.corners[i]);
				}
				else
				{
					Debug.DrawLine(this.desiredPath.corners[i - 1], this.desiredPath.corners[i], Color.red);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing while cooling down. The first successful dash during tutorial step two
	/// completes the tutorial, sets the saved flag, sends the analytics event and saves.
	/// </summary>
	public void Dash()
	{
		if (this.dashCooldownTimer <= 0f)
		{
			if (this.tutorial2)
			{
				this.tutorial2 = false;
				S_GUIManager.instance.HideTutorial2();
				DataManager.player.CrashedForFirstTime = true;
				S_GUIManager.instance.AnimateDrive();
				Analytics.CustomEvent("tutorial_complete", new Dictionary<string, object>
				{
					{ "time", Time.time },
					{ "app_version", DataManager.instance.AppVersion }
				});
				DataManager.Save();
			}
			// Recharge rates above 1 shorten the cooldown and rates below 1 do not lengthen it: 7
			// s at a rate of 1.4 gives 5 s, and at 0.8 it stays 7 s.
			this.dashCooldownTimer = this.dashCooldown / Mathf.Max(this.stats.rechargeRate, 1f);
			if (this.mainPlayer)
			{
				S_GUIManager.instance.DashUsed();
			}
			this.secondsSinceLastDash = 0f;
			S_GUIManager.instance.PlaySoundDash();
			// Non-Deer spirits lunge forward and open a 0.5 s dash window in which steering is
			// locked and hits are absorbed. The Deer instead blasts living enemies within 15
			// units.
			if (this.spirit != AnimalSpirit.Deer)
			{
				this.rig.AddForce(transform.forward * 2500f);
				// The window is added rather than set, so a dash started before the previous
				// window runs out extends it.
				this.dashTimer += 0.5f;
				this.TurnDashParticles(true);
				if (this.boarReady)
				{
					this.boarGhostAddition.gameObject.SetActive(true);
				}
				else
				{
					this.boarGhostAddition.gameObject.SetActive(false);
				}
				if (this.spirit == AnimalSpirit.Bull)
				{
					this.UpdateBullEffect(1);
				}
				if (this.spirit == AnimalSpirit.Horse)
				{
					S_GUIManager.instance.PlaySoundPowerup();
				}
			}
			else
			{
				if (this.mainPlayer)
				{
					S_GUIManager.instance.DeactivateFire();
				}
				this.deerReadyEffect.Stop();
				Collider[] colliders = Physics.OverlapSphere(transform.position, 15f, this.enemiesMask);
				if (colliders.Length > 0)
				{
					for (int i = 0; i < colliders.Length; i++)
					{
						S_EnemyScriptCar enemy = colliders[i].GetComponent<S_EnemyScriptCar>();
						if (enemy.Alive)
						{
							enemy.Damage();
							this.RestoreHP(this.deerIncrement * this.maxHitPoints * this.rechargeRate);
							S_GameHandler.instance.ShowDeerExplosion(enemy.transform.position);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Steering is locked during a dash. Torque is added only while the yaw spin is below the cap,
	/// so held input cannot spin the blade past maxSteering times steeringMultiplier.
	/// </summary>
	public void SteerLeft(float multiplier)
	{
		if (this.dashTimer <= 0f)
		{
			if (this.rig.angularVelocity.y > -this.maxSteering * this.steeringMultiplier)
			{
				this.rig.AddTorque(new Vector3(0f, -this.steering * this.steeringMultiplier * Time.fixedDeltaTime * multiplier, 0f));
			}
			// The first steer in tutorial step one moves the tutorial on to step two and reveals
			// the dash button.
			if (this.tutorial)
			{
				this.tutorial = false;
				this.tutorial2 = true;
				S_GUIManager.instance.ShowDash();
				S_GUIManager.instance.HideTutorial();
				S_GUIManager.instance.ShowTutorial2();
			}
		}
	}

	/// <summary>
	/// Mirror of SteerLeft with positive torque. It also advances the tutorial.
	/// </summary>
	public void SteerRight(float multiplier)
	{
		if (this.dashTimer <= 0f)
		{
			if (this.rig.angularVelocity.y < this.maxSteering * this.steeringMultiplier)
			{
				this.rig.AddTorque(new Vector3(0f, this.steering * this.steeringMultiplier * Time.fixedDeltaTime * multiplier, 0f));
			}
			if (this.tutorial)
			{
				this.tutorial = false;
				this.tutorial2 = true;
				S_GUIManager.instance.ShowDash();
				S_GUIManager.instance.HideTutorial();
				S_GUIManager.instance.ShowTutorial2();
			}
		}
	}

	/// <summary>
	/// The default hit costs 1 HP.
	/// </summary>
	public void Damage()
	{
		this.Damage(1f);
	}

	/// <summary>
	/// A hit during a dash only ends the dash, plus a Boar heal for big hits. Otherwise a charged
	/// Turtle shield or a Wolf hunger stack can absorb the hit, and any remaining hit lowers HP and
	/// can kill.
	/// </summary>
	public void Damage(float amount)
	{
		if (this.dashTimer <= 0f)
		{
			// The shield blast damages living enemies within 10 units, pushes them away, restarts
			// the charge timer and absorbs all the damage.
			if (this.spirit == AnimalSpirit.Turtle && this.timer > 15f / this.stats.rechargeRate && this.effectShown)
			{
				this.effectShown = false;
				this.turtleShield.Explode();
				if (this.mainPlayer)
				{
					S_GUIManager.instance.DeactivateFire();
				}
				Collider[] colliders = Physics.OverlapSphere(transform.position, 10f, this.enemiesMask);
				if (colliders.Length > 0)
				{
					for (int i = 0; i < colliders.Length; i++)
					{
						S_EnemyScriptCar enemy = colliders[i].GetComponent<S_EnemyScriptCar>();
						if (enemy.Alive)
						{
							enemy.Damage();
							enemy.GetComponent<Rigidbody>().AddForce((enemy.transform.position - transform.position).normalized * 500f);
						}
					}
				}
				this.timer = 0f;
				return;
			}
			else
			{
				// Only hits above 3 use a stack: an enemy collision of 4 does, but a wall hit of
				// 2.5 does not. The stack turns the hit into healing of a third of its amount.
				if (this.spirit == AnimalSpirit.Wolf && this.hungerStacks > 0 && amount > 3f)
				{
					this.hungerStacks--;
					if (this.hungerStacks == 0 && this.mainPlayer)
					{
						S_GUIManager.instance.DeactivateFire();
					}
					this.tr.time = this.hungerStacks * 0.5f;
					ParticleSystem.EmissionModule emission = this.ps.emission;
					emission.rateOverTime = new ParticleSystem.MinMaxCurve(this.hungerStacks * 3);
					for (int i = 0; i < 3; i++)
					{
						if (i < this.hungerStacks)
						{
							this.wolfEffectsHolder.GetChild(2).GetChild(i).gameObject.SetActive(true);
						}
						else
						{
							this.wolfEffectsHolder.GetChild(2).GetChild(i).gameObject.SetActive(false);
						}
					}
					this.RestoreHP(amount / 3f);
					return;
				}
				// Any hit taken while not ready readies the Boar, and the hit still does damage.
				if (this.spirit == AnimalSpirit.Boar && !this.boarReady)
				{
					this.UpdateBoarEffect(true);
				}
				this.hitPoints -= amount;
				if (this.hitPoints <= 0f)
				{
					this.hitPoints = 0f;
					this.Die();
				}
				if (this.mainPlayer)
				{
					S_GUIManager.instance.UpdateIngameHPBar(this.hitPoints / this.maxHitPoints);
				}
			}
		}
		else
		{
			// A ready Boar dashing into a hit above 3 spends its ready state to heal 20% of max HP
			// at a rate of 1.
			this.dashTimer = 0f;
			this.TurnDashParticles(false);
			if (this.boarReady && amount > 3f)
			{
				this.UpdateBoarEffect(false);
				this.RestoreHP(this.maxHitPoints * 0.2f * this.stats.rechargeRate);
			}
		}
	}

	/// <summary>
	/// Clamped so that an HP value past the cap still reads as at most 1.
	/// </summary>
	public float GetHPRatio()
	{
		return Mathf.Clamp01(this.hitPoints / this.maxHitPoints);
	}

	/// <summary>
	/// Runs only once per life, and undying blades ignore it. Disabling the component stops Update
	/// and FixedUpdate, and the freed Rigidbody then tumbles under gravity.
	/// </summary>
	public void Die()
	{
		if (this.alive && !this.undying)
		{
			this.alive = false;
			if (DataManager.player.Effects)
			{
				Destroy(Instantiate(S_PrefabManager.instance.explosionEffect, transform.position, Quaternion.Euler(new Vector3(270f, 0f, 0f))), 5f);
			}
			if (!this.isBot)
			{
				S_GameHandler.instance.PlayerDead();
				S_GUIManager.instance.PlaySoundPlayerDead(transform);
			}
			else
			{
				S_GameHandler.instance.BotDead(this);
			}
			enabled = false;
			GetComponent<SphereCollider>().enabled = false;
			this.rig.constraints = RigidbodyConstraints.None;
			this.rig.useGravity = true;
			this.rig.angularDrag = 1f;
			transform.GetChild(0).GetComponent<S_ConstantRotate>().SlowDown();
			// Each spirit's effect holder is detached and destroyed after 5 s, so its trail can
			// fade out where the blade died.
			if (this.spirit == AnimalSpirit.Fox)
			{
				this.foxEffectsHolder.SetParent(null);
				Destroy(this.foxEffectsHolder.gameObject, 5f);
				this.foxEffectsHolder.GetChild(0).gameObject.AddComponent<S_FadeOutTrail>();
				this.foxEffectsHolder.GetChild(0).tag = "SFX";
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
				this.foxEffectsHolder.GetChild(2).localScale = Vector3.zero;
				return;
			}
			if (this.spirit == AnimalSpirit.Bear)
			{
				this.bearEffectsHolder.SetParent(null);
				Destroy(this.bearEffectsHolder.gameObject, 5f);
				this.bearEffectsHolder.GetChild(0).gameObject.AddComponent<S_FadeOutTrail>();
				this.bearEffectsHolder.GetChild(0).tag = "SFX";
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
				this.bearEffectsHolder.GetChild(2).localScale = Vector3.zero;
				return;
			}
			if (this.spirit == AnimalSpirit.Snake)
			{
				ParticleSystem.EmissionModule emission = this.snakeReadySystem.emission;
				emission.rateOverTime = 0f;
				return;
			}
			if (this.spirit == AnimalSpirit.Eagle)
			{
				this.eagleEffectsHolder.SetParent(null);
				Destroy(this.eagleEffectsHolder.gameObject, 5f);
				this.eagleEffectsHolder.GetChild(0).gameObject.AddComponent<S_FadeOutTrail>();
				this.eagleEffectsHolder.GetChild(0).tag = "SFX";
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
				this.eagleEffectsHolder.GetChild(2).localScale = Vector3.zero;
				return;
			}
			if (this.spirit == AnimalSpirit.Wolf)
			{
				this.wolfEffectsHolder.SetParent(null);
				Destroy(this.wolfEffectsHolder.gameObject, 5f);
				this.wolfEffectsHolder.GetChild(0).gameObject.AddComponent<S_FadeOutTrail>();
				this.wolfEffectsHolder.GetChild(0).tag = "SFX";
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
				for (int i = 0; i < 3; i++)
				{
					this.wolfEffectsHolder.GetChild(2).GetChild(i).gameObject.SetActive(false);
				}
				return;
			}
			if (this.spirit == AnimalSpirit.Dragon)
			{
				this.dragonEffectsHolder.SetParent(null);
				Destroy(this.dragonEffectsHolder.gameObject, 5f);
				this.dragonEffectsHolder.GetChild(0).gameObject.AddComponent<S_FadeOutTrail>();
				this.dragonEffectsHolder.GetChild(0).tag = "SFX";
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
				Destroy(this.dragonEffectsHolder.GetChild(2).gameObject);
				if (this.mainPlayer)
				{
					S_GUIManager.instance.DeactivateFire();
					return;
				}
			}
			else if (this.spirit == AnimalSpirit.Bull)
			{
				this.bullEffectsHolder.SetParent(null);
				Destroy(this.bullEffectsHolder.gameObject, 5f);
				this.bullEffectsHolder.GetChild(0).gameObject.AddComponent<S_FadeOutTrail>();
				this.bullEffectsHolder.GetChild(0).tag = "SFX";
				ParticleSystem.EmissionModule emission = this.ps.emission;
				emission.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
				this.bullEffectsHolder.GetChild(2).localScale = Vector3.zero;
				return;
			}
			else if (this.spirit == AnimalSpirit.Horse)
			{
				this.horseEffect.transform.SetParent(null);
				Destroy(this.horseEffect.gameObject, 5f);
				this.horseEffect.transform.GetChild(0).gameObject.AddComponent<S_FadeOutTrail>();
				this.horseEffect.transform.GetChild(0).tag = "SFX";
			}
		}
	}

	/// <summary>
	/// Ground contacts are ignored, and a 0.2 s guard keeps one impact from counting several times.
	/// Hitting something whose root is tagged Enemy costs 4 HP; anything else costs 2.5 HP and adds
	/// a random sideways kick.
	/// </summary>
	private void OnCollisionEnter(Collision other)
	{
		if (S_GameHandler.instance.Ingame && other.gameObject.tag != "Ground" && this.lastHitTimer < 0f)
		{
			if (other.transform.root.tag == "Enemy")
			{
				this.Damage(4f);
				this.rig.AddForce((transform.position - other.transform.position).normalized * 1000f);
			}
			else
			{
				if (this.mainPlayer)
				{
					S_GUIManager.instance.PlaySoundEnemyDead(transform);
				}
				this.Damage(2.5f);
				this.rig.AddForce((transform.position - other.transform.position + transform.right * ((UnityEngine.Random.value < 0.5f) ? 1 : -1)).normalized * 1000f);
			}
			this.lastHitTimer = 0.2f;
		}
	}

	/// <summary>
	/// Feeds Bear stacks only from kills within 20 units (400 is 20 squared).
	/// </summary>
	public void EnemyDestroyed(Transform enemyTransform)
	{
		if (this.spirit == AnimalSpirit.Bear && (enemyTransform.position - transform.position).sqrMagnitude < 400f)
		{
			this.UpdateBearEffect(S_GameHandler.instance.GetEnemiesDestroyed());
		}
	}

	public void TurnDashParticles(bool on)
	{
		if (on)
		{
			for (int i = 0; i < this.dashParticles.Length; i++)
			{
				this.dashParticles[i].Play();
			}
			return;
		}
		for (int i = 0; i < this.dashParticles.Length; i++)
		{
			this.dashParticles[i].Stop();
		}
	}

	/// <summary>
	/// The first non-garaged controller set in Awake; bots target it periodically.
	/// </summary>
	public static S_PlayerController _instance;

	/// <summary>
	/// Target value that currentSpeed eases toward; it scales the forward drive.
	/// </summary>
	public float acceleration = 10f;

	/// <summary>
	/// Torque per second at full input; the torque added also scales with steeringMultiplier and
	/// the input fraction.
	/// </summary>
	public float steering = 1000f;

	/// <summary>
	/// Display-only blade: no spirit, no parts from the save, no physics step.
	/// </summary>
	public bool garaged;

	public LayerMask whatIsGround;

	public bool undying;

	/// <summary>
	/// Drive scale that drops on slowdowns and recovers toward acceleration.
	/// </summary>
	private float currentSpeed;

	private bool alive;

	private Rigidbody rig;

	private bool tutorial;

	private bool tutorial2;

	/// <summary>
	/// Trail of the active spirit's effect holder, shared by every spirit branch.
	/// </summary>
	private TrailRenderer tr;

	/// <summary>
	/// Particle system of the active spirit's effect holder, shared like tr.
	/// </summary>
	private ParticleSystem ps;

	public Transform bottomsRoot;

	public Transform bladesRoot;

	public Transform topsRoot;

	public MeshRenderer animalsItem;

	[Header("Stats")]
	public BladeStats stats;

	public AnimalSpirit spirit;

	public LayerMask enemiesMask;

	/// <summary>
	/// Spirit charge timer in seconds; its meaning and reset points differ per spirit.
	/// </summary>
	[SerializeField]
	private float timer;

	/// <summary>
	/// Collision guard; negative means the next impact counts.
	/// </summary>
	private float lastHitTimer;

	private Vector3 lastMousePos;

	/// <summary>
	/// Squared speed below which the blade counts as stuck.
	/// </summary>
	public float velocityTreshold;

	public float velocityTimeTreshold;

	private float velocityNullTimer;

	/// <summary>
	/// Base dash cooldown in seconds, adjusted by Snake and Deer and divided by recharge rates
	/// above 1.
	/// </summary>
	[Header("Dash Setup")]
	public float dashCooldown = 7f;

	/// <summary>
	/// Seconds left until the next dash is allowed.
	/// </summary>
	private float dashCooldownTimer;

	/// <summary>
	/// Remaining dash window; while positive, steering is locked and hits are absorbed.
	/// </summary>
	private float dashTimer;

	public ParticleSystem[] dashParticles;

	/// <summary>
	/// Shared "effect active" flag whose meaning depends on the spirit: fox burst done, snake
	/// ready, turtle shield up, eagle boost on or dragon low HP.
	/// </summary>
	[Header("Spirits")]
	[SerializeField]
	private bool effectShown;

	[Header("Fox")]
	public Transform foxEffectsHolder;

	[Header("Bear")]
	public Transform bearEffectsHolder;

	/// <summary>
	/// Number of kill counts that add max HP before Bear switches to healing.
	/// </summary>
	public int bearMaxStacks = 15;

	/// <summary>
	/// Replaced in setup by the value parsed from the item description.
	/// </summary>
	private float bearIncrement = 0.03f;

	[Header("Snake")]
	private ParticleSystem snakeReadySystem;

	[Header("Turtle")]
	private S_TurtleShield turtleShield;

	[Header("Eagle")]
	public Transform eagleEffectsHolder;

	/// <summary>
	/// Net yaw in degrees since the last reset; ±720 triggers the eagle heal.
	/// </summary>
	[SerializeField]
	private float turnCounter;

	private float lastOrientation;

	private float eagleIncrement;

	private ParticleSystem.MainModule eagleParticleMain;

	[Header("Wolf")]
	public Transform wolfEffectsHolder;

	/// <summary>
	/// Wolf stacks from 0 to 3; each absorbs one hit above 3.
	/// </summary>
	private int hungerStacks;

	[Header("Dragon")]
	public Transform dragonEffectsHolder;

	private float dragonIncrement = 0.01f;

	[Header("Boar")]
	public Transform boarEffectsHolder;

	public ParticleSystem boarGhostAddition;

	public ParticleSystem boarReadyEffect;

	private bool boarReady;

	[Header("Bull")]
	public Transform bullEffectsHolder;

	private float bullIncrement = 0.03f;

	/// <summary>
	/// Percentage bonus from Bull dashes, growing until it reaches at least 50.
	/// </summary>
	private float bullBonus;

	[Header("Deer")]
	public Transform deerEffectsHolder;

	private float deerIncrement = 0.03f;

	public ParticleSystem deerReadyEffect;

	[Header("Horse")]
	public ParticleSystem horseEffect;

	private float horseIncrement = 0.03f;

	/// <summary>
	/// Horse pulse interval in seconds just after a dash, read in setup.
	/// </summary>
	private float horseDashedCD = 1f;

	private bool waitingForBattle;

	/// <summary>
	/// Part indices by slot as EquipAll fills them: 0 bottom, 1 blade, 2 top, 3 animal.
	/// </summary>
	private int[] equippedItems;

	private bool isBot;

	private S_PlayerController botTarget;

	private NavMeshPath desiredPath;

	private List<S_PlayerController> enemies;

	/// <summary>
	/// Negative values mean the bot chases the nearest enemy; 0 through 9 mean it chases the main
	/// player.
	/// </summary>
	private int overrideTargetWithPlayerTicks;

	private Vector3 desiredMovePosition;

	/// <summary>
	/// Set true in Awake for the first non-garaged controller; it gates all GUI bar and icon
	/// updates.
	/// </summary>
	[SerializeField]
	private bool mainPlayer = true;

	private bool directionalMovement;

	/// <summary>
	/// Time left in which a second click counts as a double tap.
	/// </summary>
	private float doubleTapCooldown;

	/// <summary>
	/// These defaults are overwritten by RefreshEquippedItems for every non-garaged blade.
	/// </summary>
	private float maxSpeed = 10f;

	private float maxSteering = 7f;

	private float maxHitPoints = 10f;

	private float rechargeRate = 1f;

	private float maxSpeedMultiplier = 1f;

	private float steeringMultiplier = 1f;

	/// <summary>
	/// Current HP; the value 0 triggers Die.
	/// </summary>
	private float hitPoints = 1f;

	private float startingHP = 1f;

	/// <summary>
	/// Starts high so that no dash counts as recent at spawn.
	/// </summary>
	private float secondsSinceLastDash = 500f;

	private string botName = string.Empty;
}
