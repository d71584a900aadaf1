/*
 * Builds the tiles the character lands on, at runtime. CreateTile makes an empty GameObject, gives
 * it a stone child with a collider tagged StepstoneTag, and then adds the child that fits the tile
 * type (monster, shrine, chest, portal, key, wheel points or a plain target), storing it in
 * _monsterObj. Monster level and chest type come from the indices, the background theme and
 * UnityEngine.Random. In Update, each tile reads the PlayerController and GameManager singletons
 * and removes itself from GameManager's tile list before destroying itself once it falls far
 * enough behind the player.
 */
using System.Collections.Generic;
using UnityEngine;

// 캐릭터가 뛰어 오르는 발판 타일 (몬스터, 웨이포인트, 이벤트 타일)
public class TargetTileController : MonoBehaviour
{
    public enum TileType
    {
        MonsterTile,
        Shrine,
        Waypoint,
        Chest,
        Portal,
        KeyTile,
        WheelOfFortune,
        Normal,
        TutorialEmptyTile,
        TutorialMonsterTile
    }

    public enum ChestType
    {
        Small,
        Large,
        Great,
        Epic
    }

    //0~4 : 신전 타일로 생성되는 버프 (퀘스트 대상)
    public enum ShrineType
    {
        Attack,
        Fatality,
        Gold,
        Xp,
        FatalityDebuff,
        Newbee
    }

    public enum EquipmentRarity
    {
        Common,
        Rare,
        Epic,
        Unique,
        Mythic
    }

    //발판 높이 (타일 위치에서 발판 윗면까지)
    public const float _stoneHeight = 12f;
    //지나간 타일을 정리하는 거리
    private const float _removeDistance = 30f;

    /// <summary>
    /// Set by CreateTile. Every type puts its top child in _monsterObj, not only monster tiles.
    /// </summary>
    public TileType _tileType;
    public int _index;
    public GameObject _monsterObj;
    /// <summary>
    /// Assigned only for Shrine tiles. On any other tile it keeps the enum default, Attack.
    /// </summary>
    public ShrineType _shrineType;
    /// <summary>
    /// Assigned only for Chest tiles. Otherwise it stays Small.
    /// </summary>
    public ChestType _chestType;

    /// <summary>
    /// Set only by CreateTile. Update reads it every frame, so this component must be made through
    /// CreateTile.
    /// </summary>
    private Transform _player;

    public static GameObject CreateTile(Transform player, BackgroundManager.BackgroundTheme theme, TileType type, Vector3 position, int createdIndex, int targetIndex, bool isEventSide = false)
    {
        // Named by type plus targetIndex, for example "Chest12".
        GameObject tile = new GameObject(type.ToString() + targetIndex);
        tile.transform.position = position;

        TargetTileController tileCtrl = tile.AddComponent<TargetTileController>();
        tileCtrl._tileType = type;
        tileCtrl._index = targetIndex;
        tileCtrl._player = player;

        // The wheel's stone is 5.5 units square and every other stone is 5.
        float stoneSize = type == TileType.WheelOfFortune ? 5.5f : 5f;
        //웨이포인트는 0.5 낮게 생성되므로 윗면을 다른 발판에 맞춤
        Vector3 top = new Vector3(0, type == TileType.Waypoint ? _stoneHeight + 0.5f : _stoneHeight, 0);
        GameObject stone = AddChild(tile, type == TileType.Waypoint ? "Waypoint" : "Stone", Vector3.zero);
        stone.tag = "StepstoneTag";
        BoxCollider stoneCollider = stone.AddComponent<BoxCollider>();
        //발판 윗면만 밟을 수 있음 (옆면에 부딪혀 착지하지 않음)
        stoneCollider.center = top - new Vector3(0, 0.5f, 0);
        stoneCollider.size = new Vector3(stoneSize, 1f, stoneSize);
        stone.AddComponent<MeshRenderer>();

        switch (type)
        {
            case TileType.MonsterTile:
            case TileType.TutorialMonsterTile:
                {
                    tileCtrl._monsterObj = AddChild(tile, "Monster", top);
                    MonsterController monsterCtrl = tileCtrl._monsterObj.AddComponent<MonsterController>();
                    // Random.Range with ints excludes the maximum, so normal tiles pick monster
                    // type 0, 1 or 2.
                    MonsterController.MonsterType monsterType = type == TileType.TutorialMonsterTile ? MonsterController.MonsterType.Frog : (MonsterController.MonsterType)Random.Range(0, 3);
                    // Integer division with a cap of 100. For example, createdIndex 12 and
                    // targetIndex 37 give 1 + 2 + 3 = 6.
                    int level = type == TileType.TutorialMonsterTile ? 1 : Mathf.Min(100, 1 + createdIndex / 5 + targetIndex / 10);
                    monsterCtrl.InitMonster(monsterType, theme, level);
                    if (type == TileType.TutorialMonsterTile)
                    {
                        AddChild(tile, "Arrow", top + new Vector3(0, 4, 0));
                    }
                }
                break;
            case TileType.Waypoint:
                tileCtrl._monsterObj = AddChild(tile, "Target", top);
                AddChild(tile, "WaypointEffectParticle", top).AddComponent<ParticleSystem>();
                AddChild(tile, "TeleportEffectParticle", top).AddComponent<ParticleSystem>();
                break;
            case TileType.Shrine:
                tileCtrl._monsterObj = AddChild(tile, "Shrine", top);
                // Range 0 to 4 covers Attack through FatalityDebuff, so Newbee (5) is never chosen
                // here.
                tileCtrl._shrineType = (ShrineType)Random.Range(0, 5);
                break;
            case TileType.Chest:
                tileCtrl._monsterObj = AddChild(tile, "Chest", top);
                tileCtrl._chestType = GetRandomChestType(theme);
                break;
            case TileType.Portal:
                tileCtrl._monsterObj = AddChild(tile, "Portal", top);
                // The portal particles start playing at once. The two waypoint systems above are
                // only added and are not played here.
                tileCtrl._monsterObj.AddComponent<ParticleSystem>().Play();
                break;
            case TileType.KeyTile:
                tileCtrl._monsterObj = AddChild(tile, "Key", top);
                break;
            case TileType.WheelOfFortune:
                {
                    tileCtrl._monsterObj = AddChild(tile, "CenterPoint", top);
                    GameObject anchor = AddChild(tile, "Anchor", top);
                    // Six HexaPoints at radius 0.8 at 0, 60, …, 300 degrees, and six OutPoints at
                    // radius 1.4 turned 30 degrees further. For example, at i = 1 the OutPoint is
                    // at 90 degrees, about (1.4, 0, 0). All of them are children of Anchor, so
                    // they turn with it.
                    for (int i = 0; i < 6; i++)
                    {
                        Quaternion hexaAngle = Quaternion.Euler(0, 60 * i, 0);
                        Quaternion outAngle = Quaternion.Euler(0, 60 * i + 30, 0);
                        AddChild(anchor, "HexaPoint" + i, hexaAngle * new Vector3(0, 0, 0.8f));
                        AddChild(anchor, "OutPoint" + i, outAngle * new Vector3(0, 0, 1.4f));
                    }
                    // WheelOfFortuneController finds the "Anchor" child by name when it rotates
                    // the wheel, so that child name must stay as it is.
                    tile.AddComponent<WheelOfFortuneController>();
                }
                break;
            // Reached by Normal and TutorialEmptyTile.
            default:
                tileCtrl._monsterObj = AddChild(tile, "Target", top);
                if (type == TileType.TutorialEmptyTile)
                {
                    AddChild(tile, "Arrow", top + new Vector3(0, 4, 0));
                }
                break;
        }

        return tile;
    }

    private static GameObject AddChild(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    private static ChestType GetRandomChestType(BackgroundManager.BackgroundTheme theme)
    {
        // rand is 0 to 99. The lava dungeon gives Small or Large at 50% each. Other themes give
        // Small 60%, Large 30% and Great 10%, so a rand of 75 gives Large. Epic is never returned.
        int rand = Random.Range(0, 100);
        if (theme == BackgroundManager.BackgroundTheme.InstantDungeonLava)
        {
            return rand < 50 ? ChestType.Small : ChestType.Large;
        }

        if (rand < 60)
        {
            return ChestType.Small;
        }

        return rand < 90 ? ChestType.Large : ChestType.Great;
    }

    void Update()
    {
        //지나간 타일은 목록에서 빼고 제거 (점프, 사망, 보스 스테이지와 그 입장 중에는 남김)
        PlayerController.PlayerState state = PlayerController._sharedInstance._playerState;
        // Only z is compared. With the player at z 100, tiles below z 70 are removed.
        if (transform.position.z < _player.position.z - _removeDistance && !GameManager._sharedIntance._isBossStage && state != PlayerController.PlayerState.Jumping &&
            state != PlayerController.PlayerState.Death && state != PlayerController.PlayerState.EntranceBossStage)
        {
            // The transform is taken out of GameManager's list before Destroy, so the list does
            // not keep a tile that is about to be destroyed.
            List<Transform> tileList = GameManager._sharedIntance.GetTileTransform();
            tileList.Remove(transform);
            Destroy(gameObject);
        }
    }
}
