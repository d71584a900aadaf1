/*
 * A monster that stands on a tile. InitMonster sets its stats from per-type base values compounded
 * once per level above 1, and adds the Animation and trigger collider that the other methods
 * fetch. HitByPlayer lowers hp and calls Die at zero; Die tags the body MonsterRagdoll and drops
 * it away after a delay. RegenerateMonster restores full hp and the idle pose for reuse.
 */
using System.Collections;
using UnityEngine;

// 발판 위의 몬스터
public class MonsterController : MonoBehaviour
{
    public enum MonsterType
    {
        Frog,
        Goblin,
        Skeleton
    }

    public MonsterType _monsterType;
    public BackgroundManager.BackgroundTheme _themeType;
    public float _boundRadius = 1f;
    public int _monsterLevel = 1;
    public int _hp;
    public int _maxHp;
    public int _attack;
    public long _exp;
    public int _gold;
    public bool _isDisplayUI = true;

    /// <summary>
    /// Both sound tables are indexed by MonsterType, so their order must match the enum.
    /// </summary>
    private static readonly string[] _attackSoundKey = { "FrogAttack", "GoblinAttack", "Skeleton Attack" };
    private static readonly string[] _deathSoundKey = { "FrogDeath", "GoblinDeath", "Skeleton Death" };

    public void InitMonster(MonsterType monsterType, BackgroundManager.BackgroundTheme theme, int level)
    {
        _monsterType = monsterType;
        _themeType = theme;
        _monsterLevel = level;

        float hp = Constants._monsterStartHp[(int)monsterType];
        float attack = Constants._monsterStartAp[(int)monsterType];
        // The loop runs level - 1 times, so level 1 keeps the base values. A level 3 Goblin gets
        // hp 40 * 1.1 * 1.1 = 48.4, stored as 48, and attack 6 * 1.08 * 1.08 = 6.9984, stored as
        // 6.
        for (int i = 0; i < level - 1; i++)
        {
            hp *= Constants._monsterHpGrowthRate;
            attack *= Constants._monsterApGrowthRate;
        }

        _maxHp = (int)hp;
        _hp = _maxHp;
        _attack = (int)attack;
        // Level 3 gives 25 exp and 11 gold.
        _exp = 10 + level * 5;
        _gold = 5 + level * 2;

        gameObject.AddComponent<Animation>();
        SphereCollider bodyCollider = gameObject.AddComponent<SphereCollider>();
        bodyCollider.isTrigger = true;
        // Raising the centre by the radius puts the bottom of the sphere at the monster's feet.
        bodyCollider.center = new Vector3(0, _boundRadius, 0);
        bodyCollider.radius = _boundRadius;
    }

    public void RegenerateMonster()
    {
        // Cancels a corpse drop that is still waiting out its 0.5 s delay.
        StopAllCoroutines();
        _hp = _maxHp;
        _isDisplayUI = true;
        // Clears the MonsterRagdoll tag that Die set.
        tag = "Untagged";
        transform.localPosition = new Vector3(0, TargetTileController._stoneHeight, 0);
        GetComponent<Animation>().Play("idle");
    }

    public void PlayAttack()
    {
        GetComponent<Animation>().CrossFade("attack");
        AudioManager.GetSharedInstance().PlayAudioSource(_attackSoundKey[(int)_monsterType]);
    }

    // 데미지를 받고 죽었으면 true
    public bool HitByPlayer(int damage)
    {
        // Hp is clamped at 0, so 10 hp taking 15 damage ends at 0 and the monster dies.
        _hp = Mathf.Max(0, _hp - damage);
        // Random.Range with ints excludes the upper bound, so the key is "Monster Hit1" or
        // "Monster Hit2".
        AudioManager.GetSharedInstance().PlayAudioSource("Monster Hit" + Random.Range(1, 3));

        if (_hp > 0)
        {
            GetComponent<Animation>().CrossFade("hit");
            return false;
        }

        Die();
        return true;
    }

    public void Die()
    {
        _hp = 0;
        _isDisplayUI = false;
        GetComponent<Animation>().CrossFade("death");
        AudioManager.GetSharedInstance().PlayAudioSource(_deathSoundKey[(int)_monsterType]);

        //시체가 발판 아래로 떨어짐
        tag = "MonsterRagdoll";
        StartCoroutine(DropCorpseCoroutine());
    }

    private IEnumerator DropCorpseCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        // The body moves 30 units down and 6 along world z over 1.5 seconds.
        iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + new Vector3(0, -30f, 6f), "time", 1.5f, "easetype", iTween.EaseType.easeInQuad.ToString()));
    }
}
