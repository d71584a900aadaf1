/*
 * Turns the player's physics contacts into game-state changes on the player controller and on
 * shared managers. A trigger contact with an entrance-tagged collider switches that collider off
 * and enters the instant dungeon. Solid collisions are ignored while the player is dead or waiting
 * for input; otherwise they are dispatched by the other object's tag. Stepstone hits find the tile
 * controller, record the revive position, advance the tile index and progress UI, and then set a
 * state that depends on the tile type. Hitting the game-over collider starts a one-frame-delayed
 * death check, and boss-floor hits either recover the player or start the boss action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class PlayerCollisionController : MonoBehaviour
{
	/// <summary>
	/// Both fields are cached in Start, and both collision handlers rely on them, so a
	/// PlayerController must sit on the same GameObject.
	/// </summary>
	private PlayerController	_playerCtrl;
	private Transform			_playerTransform;

	void Start ()
	{
		_playerTransform = this.transform;
		_playerCtrl = GetComponent<PlayerController> ();
	}

	void OnTriggerEnter(Collider coll)
	{
		if (coll.tag == "PlayerEntranceTag") {
			// Switching the collider off stops another overlap with the same entrance from
			// entering the dungeon again.
			coll.enabled = false;
			_playerCtrl.EntranceInstantDungeon (coll.transform.position);
		}
	}

	void OnCollisionEnter(Collision coll)
	{
		if (_playerCtrl._playerState == PlayerController.PlayerState.Death ||
			_playerCtrl._playerState == PlayerController.PlayerState.WaitInput) {
			return;
		}

		switch (coll.gameObject.tag) {
		case "StepstoneTag":
			// The tile controller is read from the root of the hit object's hierarchy, so the
			// stepstone collider can be a nested child of the tile.
			TargetTileController		targetTile = coll.transform.root.GetComponent<TargetTileController> ();

			// The revive position is the player's position at the moment of touching any
			// stepstone, whatever its tile type.
			_playerCtrl._revivePos = _playerCtrl.transform.position;

			switch (targetTile._tileType) {
			case TargetTileController.TileType.MonsterTile:

				AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");
				_playerCtrl._currTileIndex = targetTile._index;

				PlayUIController._sharedInstance.SetProgressUI();

				_playerCtrl.SetNextTarget (targetTile._monsterObj.transform);

				float distance = Vector3.Distance (_playerTransform.position, targetTile._monsterObj.transform.position);
				// The reach is the player's fatality radius times its bonus, plus the monster's
				// bound radius. For example, with radius 1, bonus 1.5 and bound 0.5 the reach is
				// 2. A distance of 0.4 gives 1.6 < 2, so a haymaker follows. A distance of 1 gives
				// 4, which is not below 2, so a plain fatality follows. A distance of 2.5 falls
				// outside the reach and gives a normal attack.
				float fatalityRadius = _playerCtrl._fatalityRadius * _playerCtrl._fatalityBonus + targetTile._monsterObj.GetComponent<MonsterController> ()._boundRadius;

				if (distance <= fatalityRadius) {

					if (distance * 4.0f < fatalityRadius) {
						_playerCtrl._haymakerCnt++;
						_playerCtrl.FatalityAttackState (true);
					} else {
						++_playerCtrl._fatalityCnt;
						_playerCtrl.FatalityAttackState (false);
					}

					Analytics.CustomEvent ("Game", new Dictionary<string, object> {
						{ "Fatality Success", true },
					});

				} else {

					++_playerCtrl._normalAttackCnt;
					_playerCtrl.SetAttackState ();

					Analytics.CustomEvent ("Game", new Dictionary<string, object> {
						{ "Fatality Success", false },
					});
				}


				GameUIController._sharedInstance._questUICtrl.ProcessReachStepStoneQuestClear (targetTile._index);

				break;

			case TargetTileController.TileType.Waypoint:

				AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");

				targetTile.transform.Find ("WaypointEffectParticle").GetComponent<ParticleSystem> ().Play ();

				GameDataManager.AddGameData (GameDataManager.GameDataID.WaypointLevel, 1);
				// The level is read back after the increment, so the first waypoint reached yields
				// level 1.
				int waypointLevel = (int)GameDataManager.GetGameData (GameDataManager.GameDataID.WaypointLevel);

				Analytics.CustomEvent ("Game", new Dictionary<string, object> {
					{ "Waypoint Level", waypointLevel.ToString() },
				});

				// The distance grows by 5 per level, from 15 at level 1 to 95 at level 17, and
				// stays at 100 from level 18 on.
				if (waypointLevel < 18)
					GameDataManager.SetGameData (GameDataManager.GameDataID.WaypointDistance, (10 + waypointLevel * 5));
				else
					GameDataManager.SetGameData (GameDataManager.GameDataID.WaypointDistance, (10 + 90));

				GameDataManager.SetGameData (GameDataManager.GameDataID.WaypointPos, targetTile._index);
				GameManager._sharedIntance._isGetWaypoint = true;

				_playerCtrl._currTileIndex = targetTile._index;

				PlayUIController._sharedInstance.SetProgressUI();

				_playerCtrl.SetNextTarget (targetTile._monsterObj.transform);
				_playerCtrl.WaypointState ();

				GameUIController._sharedInstance._questUICtrl.ProcessReachStepStoneQuestClear (targetTile._index);

				break;

			case TargetTileController.TileType.Shrine:

				AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");

				if (GameDataManager.GetQuestShrineType () == targetTile._shrineType) {
					GameUIController._sharedInstance._questUICtrl.ProcessQuestClear (GameManager.QuestType.GetShrine, 1);
				}

				_playerCtrl._currTileIndex = targetTile._index;

				PlayUIController._sharedInstance.SetProgressUI();

				_playerCtrl.SetNextTarget (targetTile._monsterObj.transform);
				_playerCtrl.ShrineState (targetTile._shrineType);

				GameUIController._sharedInstance._questUICtrl.ProcessReachStepStoneQuestClear (targetTile._index);

				break;

			case TargetTileController.TileType.Chest:

				AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");
				_playerCtrl._currTileIndex = targetTile._index;

				PlayUIController._sharedInstance.SetProgressUI();

				_playerCtrl.SetNextTarget (targetTile._monsterObj.transform);
				_playerCtrl.FindChestState (targetTile._chestType);

				GameUIController._sharedInstance._questUICtrl.ProcessReachStepStoneQuestClear (targetTile._index);

				break;

			case TargetTileController.TileType.Portal:

				// Unlike the other tiles, a portal switches off its own stepstone collider and
				// sets no next target, because the boss portal tile is stored on the game manager
				// instead.
				coll.gameObject.GetComponent<Collider>().enabled = false;

				AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");
				_playerCtrl._currTileIndex = targetTile._index;

				PlayUIController._sharedInstance.SetProgressUI();

				_playerCtrl.PortalGetState ();
				GameManager._sharedIntance._bossPortalTile = targetTile;

				GameUIController._sharedInstance._questUICtrl.ProcessReachStepStoneQuestClear (targetTile._index);

				break;

			case TargetTileController.TileType.TutorialEmptyTile:

				AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");
				_playerCtrl._currTileIndex = targetTile._index;

				PlayUIController._sharedInstance.SetProgressUI();

				_playerCtrl.SetNextTarget (targetTile._monsterObj.transform);
				_playerCtrl.ClearTutorial (true, false);

				// Hiding the guide arrow marks the tutorial tile as done.
				targetTile.transform.Find ("Arrow").gameObject.SetActive (false);

				break;

			case TargetTileController.TileType.TutorialMonsterTile:

				AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");
				_playerCtrl._currTileIndex = targetTile._index;

				PlayUIController._sharedInstance.SetProgressUI();

				_playerCtrl.SetNextTarget (targetTile._monsterObj.transform);

				float distance2 = Vector3.Distance (_playerTransform.position, targetTile._monsterObj.transform.position);
				float fatalityRadius2 = _playerCtrl._fatalityRadius * _playerCtrl._fatalityBonus + targetTile._monsterObj.GetComponent<MonsterController> ()._boundRadius;

				// The tutorial uses the same reach as monster tiles but has no haymaker tier:
				// landing is just inside or outside.
				if (distance2 <= fatalityRadius2)
					_playerCtrl.ClearTutorial (false, true);
				else
					_playerCtrl.ClearTutorial (false, false);

				targetTile.transform.Find ("Arrow").gameObject.SetActive (false);

				break;

			case TargetTileController.TileType.KeyTile:

				AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");
				_playerCtrl._currTileIndex = targetTile._index;

				PlayUIController._sharedInstance.SetProgressUI();

				_playerCtrl.SetNextTarget (targetTile._monsterObj.transform);
				// Key tiles grant one ticket and, unlike the other gameplay tiles, do not report
				// quest progress.
				_playerCtrl.TicketGetState (1);

				break;

			case TargetTileController.TileType.WheelOfFortune:

				// A wheel tile is scored only when the player is in the Jumping state; any other
				// state lands with no effect.
				if (_playerCtrl._playerState == PlayerController.PlayerState.Jumping) {

					AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");
					_playerCtrl._currTileIndex = targetTile._index;

					PlayUIController._sharedInstance.SetProgressUI();

					_playerCtrl.SetNextTarget (targetTile._monsterObj.transform);

					Vector3 originPoint = this.transform.position;
					Vector3 centerPoint = targetTile.transform.Find ("CenterPoint").position;

					// Each pass tests one triangle made from the centre point and two neighbouring
					// hexagon corners, wrapping from corner 5 back to 0. The corners are flattened
					// to the player's height. The three angles seen from the player add up to
					// about 360 degrees only when the player lies inside that triangle.
					for (int index = 0; index < 6; ++index) {
						
						Vector3 hexaPoint = targetTile.transform.Find ("Anchor/HexaPoint" + index).position;
						Vector3 otherHexaPoint = targetTile.transform.Find ("Anchor/HexaPoint" + ((index + 1) == 6 ? 0 : index + 1)).position;
						hexaPoint = new Vector3 (hexaPoint.x, originPoint.y, hexaPoint.z);
						otherHexaPoint = new Vector3 (otherHexaPoint.x, originPoint.y, otherHexaPoint.z);

						Vector3 pp = centerPoint - originPoint;
						Vector3 e1 = hexaPoint - originPoint;
						Vector3 e2 = otherHexaPoint - originPoint;

						float theta1 = Vector3.Angle (pp, e1);
						float theta2 = Vector3.Angle (e1,e2);
						float theta3 = Vector3.Angle (pp, e2);

						float sumTheta = theta1 + theta2 + theta3;

						// A sum above 359 means the player landed in the central hexagon. This is
						// slot 0, and the return skips the outer-slot search.
						if (sumTheta > 359) {

							targetTile.GetComponent<WheelOfFortuneController> ().SetLandingState (0);
							_playerCtrl.LandingWheelOfFortune (0);

							return;
						}
					}

					// Outside the centre, the nearest OutPoint decides the slot. The 1000 start
					// value means that if every OutPoint is farther than 1000, slot index 0 is
					// kept.
					float dist = 1000;
					int nearestIndex = 0;

					for (int index = 0; index < 6; ++index) {

						Vector3 outPoint = targetTile.transform.Find ("Anchor/OutPoint" + index).position;
						float dist2 = Vector3.Distance (outPoint, originPoint);

						if (dist > dist2) {
							nearestIndex = index;
							dist = dist2;
						}
					}

					// Outer slots are shifted by one into the range 1 to 6, leaving 0 for the
					// centre. For example, if OutPoint3 is nearest, the state is 4.
					targetTile.GetComponent<WheelOfFortuneController> ().SetLandingState (nearestIndex + 1);
					_playerCtrl.LandingWheelOfFortune (nearestIndex + 1);
				}


				break;

			}

			break;

		case "GameOverColliderTag":

			StartCoroutine (ProcessPlayerDie ());

			break;

		case "BossStageFloor":

			// A player hit by the boss recovers on touching the floor. The landing logic runs only
			// outside the entrance, waiting, hit and attack states.
			if (_playerCtrl._playerState == PlayerController.PlayerState.HitByBoss) {

				_playerCtrl.RecoveryInBossStage ();

			} else if (_playerCtrl._playerState != PlayerController.PlayerState.EntranceBossStage &&
				_playerCtrl._playerState != PlayerController.PlayerState.WaitBossAttackState &&
				_playerCtrl._playerState != PlayerController.PlayerState.HitByBoss &&
				_playerCtrl._playerState != PlayerController.PlayerState.AttackToBoss) {
				
				AudioManager.GetSharedInstance ().PlayAudioSource ("Landing");

				_playerCtrl.SetNextTarget (BossStageController._sharedInstance._bossCtrl.transform);
				_playerCtrl.LandingFloorState ();

				BossStageController._sharedInstance.CheckSafeLanding (coll.gameObject);
				BossStageController._sharedInstance.PlayBossStageAction ();
			}

			break;
		}
	}

	IEnumerator	ProcessPlayerDie()
	{
		// Waiting one frame means death applies only if the player is still Jumping after that
		// frame, not if the state has changed in the meantime.
		yield return null;

		if (PlayerController._sharedInstance._playerState == PlayerController.PlayerState.Jumping) {

			// Once the tutorial has been cleared, the regular death state is used; before that,
			// the tutorial death state is used.
			if (GameDataManager.GetIsTutorialClear ())
				PlayerController._sharedInstance.SetDieState (true);
			else
				PlayerController._sharedInstance.SetTutorialDieState ();
		}
	}
}
