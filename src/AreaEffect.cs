/*
 * Drives an area skill's ground visual, its scattered unit effects and its periodic hit checks.
 * Init picks a sorting layer, scales the ground to the radius, generates unit positions and
 * schedules pooled unit effects at them. While running, each update follows the skill's transform
 * and, every Interval seconds, reports actors inside the circle or rectangle through EventHub,
 * then refreshes size and interval from the skill. After the duration, StopEffect leads to
 * EndEffect, which waits until every unit is gone before releasing itself and asking SkillManager
 * to remove the skill. Poisson sample sets live in a static list shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
public class AreaEffect : MonoBehaviour, IUpdate ,IPoolItem,IAlphaAjust
{
    /// <summary>
    /// A radius of 4 gives scale 1; a radius of 2 gives 0.5.
    /// </summary>
    private const float MaxSize = 4;

    public AreaEffectSampleMode Mode;
    [Header("同心圆分布的径向密度")]
    public float Thickness_D = 0.3f;
    [Header("分布密度")]
    public float Thickness_C = 0.3f;
    [Header("同心圆分布的随机偏移大小")]
    public float Chaos = 0.2f;

    [Header("出生时间差值")]
    public float BornTime = 0.5f;//出生时间差值

    /// <summary>
    /// These are pool group keys, and one is picked at random per unit; an empty array disables
    /// units entirely.
    /// </summary>
    public string[] UnitsEffects;

    [SerializeField] Transform UnitEffectTrans;
    [SerializeField] Transform GroundEffectTrans;

    private CircleCollider2D Collider2D;
    private Animator GroundAnimator;
    public List<AreaUnitEffect> AreaUnitEffects = new List<AreaUnitEffect>();

    /// <summary>
    /// Positions are local to UnitEffectTrans, and each unit keeps its index here in PosIndex.
    /// </summary>
    List<Vector2> UnitPositions = new List<Vector2>();

    private float m_duration;
    private float m_radius;
    private float m_radius_square;
    private float m_width = 1;
    /// <summary>
    /// True between StartEffect and StopEffect or EndEffect; it gates both the duration clock and
    /// the hit checks.
    /// </summary>
    private bool m_effect;
    /// <summary>
    /// Set by StopEffect; it blocks StartEffect until OnRelease clears it.
    /// </summary>
    private bool m_destroy = false;
    /// <summary>
    /// Set by EndEffect. It lets WaitAllEndToRelease finish once the unit list is empty, and it
    /// makes UnitEnd release units instead of reusing them.
    /// </summary>
    private bool m_ground_death = false;
    /// <summary>
    /// Set in LastEffectEnd so a later StopEffect returns early; OnGet clears it.
    /// </summary>
    private bool EffectEnd;

    public bool hasBornAni;
    public AreaSkill areaSkill;
    protected SpriteRenderer[] SRs;
    /// <summary>
    /// Seconds between hit checks; 0 stops periodic checks, though Init and resets still trigger
    /// one.
    /// </summary>
    private float interval = 0.25f;
    public int hashcode;

    void Awake()
    {
        GroundAnimator = GroundEffectTrans.GetComponent<Animator>();
        SRs = this.GetComponentsInChildren<SpriteRenderer>();
        // StopEffect searches these clips for base_ground_death.
        clips = GroundAnimator.runtimeAnimatorController.animationClips;

        SingletonObj<EventHub>.I.OnGameFreeze += OnGameFreeze;
        SingletonObj<EventHub>.I.OnClearBattleEffect += OnClearBattleEffect;
        SingletonObj<EventHub>.I.OnTimeResetAreaSkill += OnTimeResetAreaSkill;
        SingletonObj<EventHub>.I.OnEffectAlphaUpdated += SetAlphaEffect;
        this.RegUpdate();

        hashcode = this.GetHashCode();

    }

    private void OnDestroy()
    {
        this.RegUpdate(false);
        SingletonObj<EventHub>.I.OnGameFreeze -= OnGameFreeze;
        SingletonObj<EventHub>.I.OnClearBattleEffect -= OnClearBattleEffect;
        SingletonObj<EventHub>.I.OnTimeResetAreaSkill -= OnTimeResetAreaSkill;
        SingletonObj<EventHub>.I.OnEffectAlphaUpdated -= SetAlphaEffect;
    }

    private void OnGameFreeze(bool obj)
    {
        if (!active)
        {
            return;
        }
        GroundAnimator.speed = obj ? 0 : 1;
        foreach (var unit in this.AreaUnitEffects)
        {
            if (unit.Animator == null)
            {
                continue;
            }
            unit.Animator.speed = obj ? 0 : 1;
        }
    }

    int layer = 0;
    /// <summary>
    /// The setter writes sortingOrder, not the sorting layer name, and stores the value only inside
    /// the loop, so it is kept only when there are sprites.
    /// </summary>
    public int SortingLayer
    {
        set
        {
            foreach (var item in SRs)
            {
                item.sortingOrder = value;
                layer = value;
            }
            
        }
        get { return layer; }
    }

    private float elapsed = 0;

    public void OnUpdate(float deltaTime)
    {
        if (!active)
        {
            return;
        }
        if (areaSkill != null)
        {
            if (areaSkill.FollowTrans != null)
            {
                transform.position = areaSkill.FollowTrans.position;
            }
        }

        if (!m_effect)
        {
            return;
        }
        elapsed += deltaTime;
        intervalCount += deltaTime;
        // Once elapsed exceeds m_duration the effect stops; further updates return at the m_effect
        // check.
        if (elapsed > m_duration)
        {
            timeEnd = true;
            StopEffect();
            return;
        }

        // With an interval of 0.25 at 60 frames per second, a check runs about every 15 frames,
        // and resetting to 0 drops the leftover fraction.
        if (intervalCount < interval || interval == 0)
        {
            return;
        }
        intervalCount = 0;
        TriggerAreaEffectFunc();


 
        //正常生成效果在空闲时会来到Update
        if (UnitPositions.Count > AreaUnitEffects.Count)
        {
            // This refills slots when the unit list is shorter than the positions, for example
            // after a larger range regenerated them. It runs only on a hit tick after BornTime, so
            // the initial delayed spawns get their chance first.
            if (UnitsEffects.Length == 0)
            {
                return;
            }
            if (elapsed > BornTime)
            {
                // Starting at the current unit count assigns the new units the indices that have
                // no unit yet.
                for (int i = AreaUnitEffects.Count; i < UnitPositions.Count; i++)
                {
                    // The cap of 200 counts active units across the whole pool, not just this
                    // area.
                    if (GroupObjectPool<AreaUnitEffect>.I.countActive >= 200)//超量的情况直接略过
                    {
                        break;
                    }
                    PlayUnitBornEffect(i);
                }
            }
        }
    }

    public void Init(AreaSkill skill)
    {
        // These overrides apply before Init generates positions, so prefab values for the two
        // thickness fields are not used for skill areas.
        Thickness_D = 0.5f;
        Thickness_C = 0.5f;
        areaSkill = skill;
        interval = skill.Interval;
        Init(skill.DurationTime, skill.GetRange);
        SetAlphaEffect();
    }

    private bool idleLoop;
    public void Init(float _duration, float radius)
    {
        m_duration = _duration;
        // A zero duration means play once: the duration comes from the first clip whose name
        // contains idle, and idleLoop stays false so finished units are released. A nonzero
        // duration sets idleLoop so UnitEnd puts finished units back in their slot.
        if (m_duration == 0)
        {
            foreach (var clip in (GroundAnimator.runtimeAnimatorController as AnimatorOverrideController).animationClips)
            {
                if (clip.name.Contains("idle"))
                {
                    m_duration = clip.length;
                    break;
                }
            }
            idleLoop = false;
        }
        else
        {
            idleLoop = true;
        }


        // Buff areas that grant a gain, other skill areas, and skill-less auras each go to their
        // own ground sorting layer.
        if (areaSkill != null)
        {
            BuffEffectNode node = areaSkill.ReleaseNode as BuffEffectNode;
            if (node != null && node.CsvSkillNode.buff_type == EnumBuffType.Gain)
            {
                layerName = "area_ground_normal_buff";
            }
            else
            {
                layerName = "area_ground_normal";
            }
        }
        else
        {
            layerName = "area_ground_aura";
        }
        ChaneSpriteLayer(layerName);

        // SetSize must run before StartBorn, because StartBorn schedules one unit per generated
        // position.
        SetSize(radius);
        StartBorn();


        if (!hasBornAni)
        {
            GroundAnimator.Play("idle");
        }

        // StartEffect runs an immediate hit check, so actors are hit on the first frame rather
        // than after one interval.
        StartEffect();
    }

    private string layerName;

    /// <summary>
    /// This is called after every hit check, so range changes on the skill regenerate positions and
    /// rescale within one interval.
    /// </summary>
    public void UpdateAreaskill(AreaSkill skill)
    {
        SetSize(skill.GetRange);
        interval = skill.Interval;
    }

    void SetSize(float radius)
    {
        // Positions are regenerated only when the radius changes, because regenerating reshuffles
        // the random layout.
        if (m_radius != radius)
        {
            m_radius = radius;
            UnitPositions = GenerateUnitPositions();
        }
        m_radius = radius;
        m_radius_square = radius * radius;
        float scale;
        // A circle scales only the ground child. A rectangle scales the whole object and turns its
        // right axis to the skill's Dir, which also orients the rectangle hit test. For example, a
        // radius of 6 gives scale 1.5.
        if (areaSkill == null || areaSkill.AreaShape == AreaShape.Circle)
        {
            //圆形
            scale = m_radius / MaxSize;
            GroundEffectTrans.localScale = new Vector3(scale, scale, 1f);
        }
        else
        {
            //矩形
            scale = m_radius / MaxSize;
            transform.localScale = new Vector3(scale, scale, 1f);

            transform.right = areaSkill.Dir;
        }
    }

    List<Vector2> GenerateUnitPositions()
    {
        List<Vector2> points = new List<Vector2>();
        switch (Mode)
        {
            case AreaEffectSampleMode.PoissonDiskSample:
                //泊松圆盘采样
                if (PreSamplePoints == null)
                {
                    // The list is static, so the first area to sample fills SampleTypeCount sets
                    // that every later area reuses.
                    PreSamplePoints = new List<List<Vector2>>();
                    while (PreSamplePoints.Count < SampleTypeCount)
                    {
                        var sampledPoints = new List<Vector2>();
                        try
                        {
                            sampledPoints = PoissonDiskSampleUtils.Generate(2, 20);
                        }
                        catch (Exception)
                        {
                            sampledPoints = new List<Vector2>();
                            BugReporter.Instance.FrameEndToReport($"error on release {areaSkill.ReleaseNode} {Thickness_D} {SampleRadius}");
                        }


#region 因为泊松盘采样在一些环境会生成大于区域范围的值，需要剔除
                        List<Vector2> vector2s = new List<Vector2>();
                        foreach (var point in sampledPoints)
                        {
                            // Samples are shifted by SampleRadius and anything beyond SampleRadius
                            // is dropped; for example, (3, 4) becomes (-7, -6) at a distance of
                            // about 9.2 and is kept.
                            Vector2 result_point = point - new Vector2(SampleRadius, SampleRadius);
                            var distance = Vector2.Distance(result_point, Vector2.zero);
                            if (distance > SampleRadius)
                            {
                                continue;
                            }
                            vector2s.Add(result_point);
                        }

                        // The comparer returns 1 when the first point is farther from the centre
                        // and 0 otherwise.
                        vector2s = vector2s.SwiftSort((v1, v2) =>
                        {
                            if (v1.magnitude > v2.magnitude)
                            {
                                return 1;
                            }
                            return 0;
                        });
                        PreSamplePoints.Add(vector2s);
#endregion

                    }
                }
                // The pre-sampled sets are built once; every call (the first one too) picks a set.
                {
                    //随机挑选一套
                    int index = UnityEngine.Random.Range(0, PreSamplePoints.Count);
                    List<Vector2> vector2s = PreSamplePoints[index];
                    //预采样倍率
                    float scale = m_radius > SampleRadius ? m_radius / SampleRadius : 1;
                    List<Vector2> resultPoints = new List<Vector2>();
                    for (int i = 0; i < vector2s.Count; i++)
                    {
                        if (vector2s[i].magnitude > m_radius)
                        {
                            continue;
                        }
                        else
                        {
                            resultPoints.Add(vector2s[i] * scale);
                        }
                    }
                    return resultPoints;

                }
            case AreaEffectSampleMode.CircleSample:
                // 圆形采样
                points = GenPositions_CircleSample();
                break;
        }
        return points;
    }

    List<Vector2> GenPositions_CircleSample()
    {
        // 采样方式描述
        // 假设原点坐标为(0,0)，即有效范围的中心。
        // 第一阶段：画 m_radius * thickness_D 条同心圆，并在圆周上放置点，在指定的方向上偏移
        // 圆周上有多少个圆和偏移设定，会影响后续重叠部分多少，包括重叠部分的角度方向（整体旋转若干度）

        // 变量说明
        // thickness_D 值越小，圆数量就越少，间距越大 [0,1]
        // 放置点的数量可根据圆的长度动态调整

        // 第一阶段 画同心圆
        // 圆形采样
        #region 同心圆采样

        //圆上的点
        var points = new List<Vector2>();
        //m_radius * thickness_D
        var n = Mathf.FloorToInt(m_radius * Thickness_D); //多少个同心圆
        //每个圆半径
        List<float> ringsRadius = new List<float>();//多少个同心圆
        for (int i = 0; i <= n; i++)
        {
            // Ring spacing is 1 / Thickness_D, so a smaller Thickness_D spreads the rings farther
            // apart.
            ringsRadius.Add(i / Thickness_D);
        }
        //多少根半径
        foreach (var item in ringsRadius)
        {
            //半径为0那么什么都不做
            if (item == 0)
            {
                // The centre ring contributes one point and skips the random start angle.
                points.Add(Vector2.zero);
                continue;
            }
            //随机弧度偏移量 [0,2pi]
            var t_asimuth_start = UnityEngine.Random.Range(0, 2 * Mathf.PI);

            //向下取整 周长方向上分布多少个点,2*3.14 *半径
            var m =
                Mathf.FloorToInt(Mathf.PI * 2 * item * Thickness_C);

            //每个点之间的弧度差值
            var t_asimuth_interval = Mathf.PI * 2 / m;
            // 等角地放置 m 个点，在指定的方向上偏移
            for (int i = 0; i < m; i++)
            {
                float angle = t_asimuth_start + t_asimuth_interval * i;
                //计算x，y坐标
                Vector2 pos = new Vector2(item * Mathf.Cos(angle), item * Mathf.Sin(angle));

                points.Add(pos); //圆上的所有点
            }
        }
        #endregion
        //第二阶段 添加随机偏移
        var result_points = new List<Vector2>();
        // 随机偏移 Chaos * 1.0f
        //删除所有大于的位置
        for (int i = 0; i < points.Count; i++)
        {
            // Each point is jittered by up to Chaos on each axis, and any point pushed outside
            // m_radius is discarded.
            points[i] = points[i] + new Vector2(UnityEngine.Random.Range(-Chaos, Chaos), UnityEngine.Random.Range(-Chaos, Chaos));
            if (points[i].magnitude > m_radius)
            {
                continue;
            }
            result_points.Add(points[i]); //多点有效的点
        }


        return result_points;
    }

    IEnumerator PlayUnitBornEffect(float t, int posIndex)
    {
        yield return new WaitForSeconds(t);
        PlayUnitBornEffect(posIndex);
    }

    /// <summary>
    /// The index is checked because a range change may have shortened UnitPositions after this
    /// spawn was scheduled.
    /// </summary>
    void PlayUnitBornEffect(int posInex)
    {
        //判断坐标是否合法
        if (posInex >= UnitPositions.Count)
        {
            return;
        }
        int index = UnityEngine.Random.Range(0, UnitsEffects.Length);
        string key =  UnitsEffects[index];
        AreaUnitEffect effect = GroupObjectPool<AreaUnitEffect>.I.Get(key);

        effect.Init(areaSkill);
        effect.transform.parent = UnitEffectTrans;
        effect.transform.localPosition = UnitPositions[posInex];
        effect.ChaneSpriteLayer("effect_area_unit");

        // The setter also drives the animator's todeath bool.
        effect.AllowAutoDeath = true;
        // The back-link lets the unit's death exit reach UnitEnd on this area.
        effect.AreaEffect = this;
        effect.PosIndex = posInex;
        AreaUnitEffects.Add(effect);

    }

    IEnumerator PlayUnitDeathEffect(AreaUnitEffect unit, float t)
    {
        yield return new WaitForSeconds(t);
        unit.PlayDeath();
    }

    void ChaneSpriteLayer(string layer)
    {
        foreach (var item in SRs)
        {
            item.sortingLayerName = layer;
        }
    }

    public void StartBorn()
    {
        if (UnitsEffects.Length == 0)
        {
            return;
        }
        // The pool cap is checked once here, not per scheduled unit.
        if (GroupObjectPool<AreaUnitEffect>.I.countActive >= 200)
        {
            return;
        }
        int i = 0;
        foreach (var pos in UnitPositions)
        {
            // Each position spawns after a random delay between 0 and BornTime, so units appear
            // staggered.
            StartCoroutine(PlayUnitBornEffect(UnityEngine.Random.Range(0, BornTime), i));
            i++;
        }
    }

    public void StartEffect()
    {
        if (!m_destroy)
        {
            TriggerAreaEffectFunc();
            m_effect = true;
        }
    }

    public void StopEffect()
    {
        if (EffectEnd)
        {
            return;
        }
        if (areaSkill != null)
        {
            areaSkill.PreUnEffect = true;
        }
        // StopAllCoroutines cancels pending unit spawns and delayed deaths started by this
        // component.
        StopAllCoroutines();
        m_effect = false;

        m_destroy = true;
        m_ground_death = false;

        bool withoutdeathClip = true;

        foreach (var clip in clips)
        {
            if (clip != null && clip.name == "base_ground_death")
            {
                withoutdeathClip = false;
                break;
            }
        }
        // With no clip named base_ground_death, the ground plays death and EndEffect arrives
        // through the death state behaviour's exit; otherwise EndEffect runs immediately.
        if (withoutdeathClip)
        {
            GroundAnimator.Play("death");
        }
        else
        {
            EndEffect();
        }


        foreach (var item in AreaUnitEffects)
        {
            if (!item.AllowAutoDeath)
            {
                // Units not set to die on their own get a death play after a random 0 to 0.2
                // second delay.
                StartCoroutine(PlayUnitDeathEffect(item, UnityEngine.Random.Range(0.0f, 0.2f)));
            }
        }
        
    }
    public void EndEffect()
    {
        m_ground_death = true;
        // Disabling the ground animator freezes the ground while the units finish.
        GroundAnimator.enabled = false;
        m_effect = false;

        StartCoroutine(WaitAllEndToRelease());
    }

    public void UnitEnd(AreaUnitEffect unitEffect)
    {
        // While a looping area is alive, a finished unit is moved back to its slot instead of
        // being released.
        if (active && idleLoop && !m_ground_death && unitEffect.PosIndex < UnitPositions.Count)
        {
            unitEffect.transform.localPosition = UnitPositions[unitEffect.PosIndex];
        }
        else
        {
            AreaUnitEffects.Remove(unitEffect);
            GroupObjectPool<AreaUnitEffect>.I.Release(unitEffect);
        }
    }

    IEnumerator WaitAllEndToRelease()
    {
        // WaitUntil re-checks every frame until the ground has ended and every unit has been
        // released through UnitEnd.
        yield return new WaitUntil(() => m_ground_death && AreaUnitEffects.Count == 0);

        LastEffectEnd();

        if (areaSkill != null)
        {
            SingletonObj<SkillManager>.I.RemoveAreaSkill(areaSkill);
        }

    }

    void LastEffectEnd()
    {
        // The active guard keeps the clear-battle path and the normal end path from releasing the
        // same object twice.
        if (!active)
        {
            return;
        }
        foreach (var unit in AreaUnitEffects)
        {
            GroupObjectPool<AreaUnitEffect>.I.Release(unit);
        }
        AreaUnitEffects.Clear();
        SingletonObj<EventHub>.I.OnNotifyRemoveAreaObj(this);
        // EffectEnd is set after the release call so a later StopEffect on the pooled object
        // returns early.
        GroupObjectPool<AreaEffect>.I.Release(this);
        EffectEnd = true;
    }

    void TriggerAreaEffectFunc()
    {
        if (areaSkill == null)
            return;
        if (areaSkill.AreaShape == AreaShape.Circle)
        {
            List<Actor> contacts = new List<Actor>();
            // 使用查找方式
            MapSceneManager.CurMapScene.ActorDic.Travel((kv) =>
            {
                var actorObj = kv.Value;
                bool isIn = false;
                var otherActor = actorObj.Actor;
                float world_x = otherActor.Pos.x - transform.position.x;
                float world_y = otherActor.Pos.y - transform.position.y;
                if (actorObj.RectangleBound == null)
                {
                    //传统距离判断
                     isIn = world_x * world_x + world_y * world_y < m_radius_square;
                }
                else
                {
                    //包含一个actor的最大对角线距离
                    var Extent = m_radius  + actorObj.RectangleBound.Diagonal/2;
                    //扩充判断距离
                    isIn = (world_x * world_x + world_y * world_y < (Extent* Extent));
                }
                if (isIn)
                {
                    contacts.Add(otherActor);
                }
            });
            SingletonObj<EventHub>.I.NotifyAreaEffectHitActors(areaSkill, contacts);
        }
        else if (areaSkill.AreaShape == AreaShape.Rectangle)
        {
            // The rectangle has a fixed width m_width of 1 and a length of m_radius along
            // transform.right.
            var finalHit = MapEx.GetActorsInRectangle(SingletonObj<MapRoomsManager>.I.CurMapRoomData, transform.position, transform.right, m_width, m_radius, null);
            SingletonObj<EventHub>.I.NotifyAreaEffectHitActors(areaSkill, finalHit);
        }
        if (areaSkill != null)
            UpdateAreaskill(areaSkill);
    }


    Vector3 LocalScale;
    public bool active;

    public void OnGet()
    {
        active = true;
        gameObject.SetActive(true);
        GroundAnimator.enabled = true;
        // The current scale is saved so OnRelease can undo the rectangle scaling.
        LocalScale = transform.localScale;
        EffectEnd = false;
    }

    private void OnTimeResetAreaSkill(AreaSkill skill)
    {
        if (!active)
        {
            return;
        }
        if (skill != areaSkill)
        {
            return;
        }
        // A reset restores the skill's range, restarts the duration clock and the interval
        // counter, and hits at once.
        skill.ResetRange();
        elapsed = 0;
        intervalCount = 0;
        TriggerAreaEffectFunc();
    }

    void OnClearBattleEffect()
    {
        if (!active)
        {
            return;
        }
        // Stopping coroutines first keeps pending spawns from acting on an effect that is about to
        // be released.
        StopAllCoroutines();
        LastEffectEnd();
    }

    public void OnRelease()
    {
        active = false;
        elapsed = 0;
        intervalCount = 0;
        AreaUnitEffects.Clear();
        gameObject.SetActive(false);
        m_ground_death = false;
        m_destroy = false;
        transform.localScale = LocalScale;
        timeEnd = false;
        m_duration = 0;
        // Zeroing m_radius makes the next nonzero SetSize regenerate positions.
        m_radius = 0;
        m_radius_square = 0;
        GroundAnimator.speed = 1;
    }

    public void SetAlphaEffect()
    {
        if (!active)
        {
            return;
        }
        var alpha = UIUtils.GetAlpha(this, areaSkill?.ReleaseNode);
        foreach (var sr in this.SRs)
        {
            sr.color = alpha;
        }
    }


    bool timeEnd;

    private AnimationClip[] clips;

    public const int SampleTypeCount = 7;
    public const float SampleRadius = 10f;
    public  static List<List<Vector2>> PreSamplePoints;

    public enum AreaEffectSampleMode
    {
        PoissonDiskSample,
        CircleSample,
    }
    private float intervalCount;
}

public class AreaeffectGroupPool : GroupObjectPool<AreaEffect>
{
    protected override AreaEffect CreateNewOne(string groupName)
    {
        // 如果没有加载到区域特效，使用默认的。
        var areaEffect = AssetManager.LoadAreaEffect(groupName, true, MapScene.NotDestoryTran);
        if (areaEffect == null)
        {
            // The fallback applies only to names with exactly one underscore; for example,
            // "fire_big" falls back to "fire_default". Null is returned if both loads fail.
            string[] names = groupName.Split('_');
            if (names.Length == 2)
            {
                areaEffect = AssetManager.LoadAreaEffect(names[0] + "_" + "default", true, MapScene.NotDestoryTran);
            }
        }
        return areaEffect == null ? null : areaEffect.GetComponent<AreaEffect>();
    }
}
}
