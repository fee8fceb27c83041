/*
 * Builds the endless level as a series of blocks. Each block is a random run of Sector prefabs
 * stacked upward, followed by one break sector, and each block is marked with pickup spawn flags.
 * Start needs its steps in order: easy sectors are collected before the first block is drawn from
 * them, and leaderboard markers are placed along the height. After that, SetupBlock destroys the
 * current block's sectors and generates the next one, harder as blockCount rises. The class also
 * keeps the powerup lists, the gem and credit timers that Update advances during a run, and
 * StartFromPanel, which launches a run by firing any stored boost.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

public class EndlessController : MonoBehaviour
{
	public enum BLOCK_DIFFICULTY
	{
		NONE,
		EASY,
		MEDIUM,
		HARD,
		MIX_EM,
		MIX_EH,
		MIX_MH,
		MIX_EMH
	}

	public static EndlessController ec;

	/// <summary>
	/// Static instance set in Start; StartFromPanel reaches the powerup lists through it.
	/// </summary>
	public Sector currentSector;

	public BLOCK_DIFFICULTY block_difficulty = BLOCK_DIFFICULTY.EASY;

	public RevivePanel rev_panel;

	public int GEM_SPAWN_TIME;

	public int CREDIT_SPAWN_TIME;

	public List<PowerUp> buyablePowerups;

	public List<PowerUp> spawnablePowerups;

	public PowerUp gem_pickup;

	public PowerUp credit_pickup;

	public List<PowerUp> playerInactivePowerups;

	public List<PowerUp> playerActivePowerups;

	public List<PowerUp> levelActivePowerups;

	public bool endlessStarted;

	public float gemTime;

	public float creditsTime;

	public List<Sector> sectors;

	private List<Sector> ez_sectors;

	public List<Sector> currentBlock;

	public List<Sector> nextBlock;

	public List<Sector> SpawnPickups;

	public Sector breakSector;

	public int blockSize;

	public int blockCount;

	public bool rareThisSector;

	public GemNotification GemPickupDisplay;

	public CreditNotification CreditsPickupDisplay;

	/// <summary>
	/// Where the next block's first sector is placed; GenerateBlock moves it to the end of the
	/// break sector it places.
	/// </summary>
	public Vector3 spawnLocation;

	public AudioClip deathSFX;

	public GameObject best_daily_prefab;

	private void Start()
	{
		ec = this;
		gemTime = Controller.c.endless_gem_time;
		creditsTime = Controller.c.endless_credits_time;
		FindEzSectors();
		SetupFirstBlock();
		SetMarkers();
	}

	/// <summary>
	/// Gem and credit timers run on unscaled time, and only while the score controller exists and
	/// is measuring, so menus and pauses don't count.
	/// </summary>
	private void Update()
	{
		if ((bool)ScoreController.sc && ScoreController.sc.score_type == ScoreController.SCORE_TYPE.MEASURING)
		{
			gemTime += Time.unscaledDeltaTime;
			creditsTime += Time.unscaledDeltaTime;
		}
	}

	private void SetMarkers()
	{
		// Markers use the first ten endless leaderboard entries; with no list, or fewer than ten
		// entries, none are placed.
		if (PlayFabController.playfab_control.endless_leaderboard == null)
		{
			return;
		}
		int num = 0;
		List<PlayerLeaderboardEntry> list = new List<PlayerLeaderboardEntry>();
		if (PlayFabController.playfab_control.endless_leaderboard.Count >= 10)
		{
			list = PlayFabController.playfab_control.endless_leaderboard.GetRange(0, 10);
		}
		else
		{
			return;
		}
		foreach (PlayerLeaderboardEntry item in list)
		{
			// Skips scores of 50 or less, and any score within 5 of the last marker placed, so
			// markers don't overlap. Example: 120, 118, 100 place markers at y 125 and 105, and
			// 118 is skipped because it is 2 from 120.
			if (item.StatValue > 50 && Mathf.Abs(item.StatValue - num) > 5)
			{
				num = item.StatValue;
				// A score is a height, so the marker sits 5 units above it at x 4, the same column
				// the sectors use.
				GameObject gameObject = UnityEngine.Object.Instantiate(best_daily_prefab, new Vector2(4f, item.StatValue + 5), Quaternion.identity);
				EndlessPlayerMarker component = gameObject.GetComponent<EndlessPlayerMarker>();
				component.Setup(item);
			}
		}
	}

	private void FindEzSectors()
	{
		ez_sectors = new List<Sector>();
		foreach (Sector sector in sectors)
		{
			if (sector.difficulty == Sector.Diff_lvl.EASY)
			{
				ez_sectors.Add(sector);
			}
		}
	}

	public void Resart()
	{
		Controller.c.LoadLevel(Controller.c.current_level.scene_name);
	}

	public void EndRun()
	{
		Player.p.CheckPowerups(Player.p.transform.position);
	}

	/// <summary>
	/// Picks blockSize easy sectors at random, with repeats allowed; ez_sectors must be filled
	/// first, and must be non-empty, or indexing it throws.
	/// </summary>
	private void SetupFirstBlock()
	{
		nextBlock = new List<Sector>();
		int index = 0;
		for (int i = 0; i < blockSize; i++)
		{
			index = UnityEngine.Random.Range(0, ez_sectors.Count);
			nextBlock.Add(ez_sectors[index]);
		}
		GenerateBlock();
	}

	/// <summary>
	/// Each sector goes at the previous sector's y plus the previous sector's endPos local y. Example:
	/// previous at 0 with endPos.y 20, so the new one goes at 20. The break sector follows the last
	/// one, and spawnLocation moves to the break sector's end so the next block continues from
	/// there.
	/// </summary>
	private void GenerateBlock()
	{
		float num = 0f;
		float num2 = 0f;
		// Only the first sector uses spawnLocation. The break sector placed below is not added to
		// currentBlock, so SetupBlock does not destroy it.
		Sector sector = UnityEngine.Object.Instantiate(nextBlock[0], spawnLocation, Quaternion.identity, base.transform);
		currentBlock.Add(sector);
		for (int i = 1; i < nextBlock.Count; i++)
		{
			num = sector.transform.position.y;
			num2 = num + sector.endPos.localPosition.y;
			sector = UnityEngine.Object.Instantiate(nextBlock[i], new Vector3(4f, num2, 0f), Quaternion.identity, base.transform);
			currentBlock.Add(sector);
		}
		Sector breakSector = UnityEngine.Object.Instantiate(this.breakSector, new Vector3(4f, sector.transform.position.y + sector.endPos.localPosition.y, 0f), Quaternion.identity, base.transform);
		spawnLocation = new Vector3(4f, breakSector.endPos.position.y, 0f);
		SpawnPickups = new List<Sector>();
		foreach (Sector item in currentBlock)
		{
			if (!(item is BreakSector))
			{
				SpawnPickups.Add(item);
			}
		}
		// Blocks alternate. A plain block flags one sector for a common pickup and makes the next
		// block rare-eligible. A rare-eligible block has a 1-in-3 chance (num3 == 1) of a rare
		// pickup plus an extra common one; otherwise it gets one common.
		if (rareThisSector)
		{
			int num3 = UnityEngine.Random.Range(0, 3);
			if (num3 == 1)
			{
				// Random.Range with ints excludes the upper bound, so indices run from 1 to
				// Count-2; with blockSize 5 only sectors 1 to 3 can be chosen.
				int index = UnityEngine.Random.Range(1, currentBlock.Count - 1);
				SpawnPickups[index].spawnRare = true;
			}
			else
			{
				int index2 = UnityEngine.Random.Range(1, currentBlock.Count - 1);
				SpawnPickups[index2].spawnCommon = true;
			}
			int num4 = UnityEngine.Random.Range(0, 2);
			if (num3 == 1)
			{
				int index3 = UnityEngine.Random.Range(1, currentBlock.Count - 1);
				SpawnPickups[index3].spawnCommon = true;
			}
			rareThisSector = false;
		}
		else
		{
			int index4 = UnityEngine.Random.Range(1, currentBlock.Count - 1);
			SpawnPickups[index4].spawnCommon = true;
			rareThisSector = true;
		}
		// Gems never appear in the first block (blockCount 0) and need the gem timer to reach
		// GEM_SPAWN_TIME; credits need only their own timer.
		if (gemTime >= (float)GEM_SPAWN_TIME && blockCount > 0)
		{
			int index5 = UnityEngine.Random.Range(0, currentBlock.Count - 1);
			SpawnPickups[index5].spawnGems = true;
		}
		if (creditsTime >= (float)CREDIT_SPAWN_TIME)
		{
			int index6 = UnityEngine.Random.Range(0, currentBlock.Count - 1);
			SpawnPickups[index6].spawnCredits = true;
		}
		// GenerateBlock raises blockCount, so SetupBlock's first call sees 1.
		blockCount++;
	}

	public void SetupBlock()
	{
		// Difficulty follows blockCount: the first and second blocks are easy, the third mixes
		// easy and hard, and every later block is hard.
		if (blockCount <= 1)
		{
			block_difficulty = BLOCK_DIFFICULTY.EASY;
		}
		else if (blockCount == 2)
		{
			block_difficulty = BLOCK_DIFFICULTY.MIX_EH;
		}
		else
		{
			block_difficulty = BLOCK_DIFFICULTY.HARD;
		}
		foreach (Sector item in currentBlock)
		{
			// Destroyed Unity objects compare equal to null, so sectors already gone are skipped.
			if (item != null)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		currentBlock.Clear();
		nextBlock.Clear();
		int index = 0;
		List<Sector> list = new List<Sector>();
		if (block_difficulty == BLOCK_DIFFICULTY.EASY)
		{
			list = sectors.FindAll((Sector sec) => sec.difficulty == Sector.Diff_lvl.EASY);
		}
		else if (block_difficulty == BLOCK_DIFFICULTY.MIX_EH)
		{
			list = sectors.FindAll((Sector sec) => sec.difficulty == Sector.Diff_lvl.EASY || sec.difficulty == Sector.Diff_lvl.HARD);
		}
		else if (block_difficulty == BLOCK_DIFFICULTY.HARD)
		{
			list = sectors.FindAll((Sector sec) => sec.difficulty == Sector.Diff_lvl.HARD);
		}
		else
		{
			list = sectors;
		}
		// The chosen pool must be non-empty: Random.Range(0, 0) returns 0, and indexing an empty
		// list throws.
		for (int i = 0; i < blockSize; i++)
		{
			index = UnityEngine.Random.Range(0, list.Count);
			nextBlock.Add(list[index]);
		}
		GenerateBlock();
	}

	public PowerUp GetPowerUp(PowerUp.POWERUP_TYPE pup_type)
	{
		// Picks one spawnable powerup of the given type at random; at least one must match, or the
		// indexing throws.
		List<PowerUp> list = spawnablePowerups.FindAll((PowerUp type) => type.powerup_type == pup_type);
		int index = UnityEngine.Random.Range(0, list.Count);
		return list[index];
	}

	public void ClearActivePowerUps()
	{
		print("clear active powerups");
		// Only stops each powerup's actions; the list itself is not cleared.
		foreach (PowerUp playerActivePowerup in playerActivePowerups)
		{
			print("killing actions on" + playerActivePowerup.name);
			playerActivePowerup.KillActions();
		}
	}

	public void ClearLevelPowerUps()
	{
		foreach (PowerUp levelActivePowerup in levelActivePowerups)
		{
			UnityEngine.Object.Destroy(levelActivePowerup.gameObject);
		}
		levelActivePowerups.Clear();
	}

	public void StartFromPanel()
	{
		// Loops over a copied array, because removing from playerInactivePowerups inside a foreach
		// over that list would throw.
		PowerUp[] array = ec.playerInactivePowerups.ToArray();
		foreach (PowerUp powerUp in array)
		{
			if (powerUp is BoostPU)
			{
				// Each boost found sets the player moving, starts endless scoring, then activates
				// and uses the boost and drops it from the inactive list.
				Player.p.current_state = Player.State.MOVING;
				ScoreController.sc.StartEndless();
				powerUp.gameObject.SetActive(value: true);
				powerUp.Use();
				ec.playerInactivePowerups.Remove(powerUp);
			}
		}
	}
}
