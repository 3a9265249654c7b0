/*
 * A single pooled unit sprite inside an AreaEffect. The parent sets its skill, position index,
 * back-link and auto-death flag. A death state behaviour calls DeathEnter and DeathEnd, and the
 * unit hands itself back through AreaEffect.UnitEnd, which either reuses or releases it. Its
 * sprite alpha follows EventHub updates while active.
 */
using UnityEngine;

namespace Dradavio
{
public class AreaUnitEffect : MonoBehaviour, IPoolItem,IAlphaAjust
{
    public Animator Animator;
    public bool loopIdle;
    protected SpriteRenderer[] SRs;
    public AreaEffect AreaEffect;
    //在 AreaEffect 坐标列表中的索引
    public int PosIndex;
    private AreaSkill areaSkill;

    void Awake()
    {
        Animator = GetComponent<Animator>();
        SRs = this.GetComponentsInChildren<SpriteRenderer>();
        SingletonObj<EventHub>.I.OnEffectAlphaUpdated += SetAlphaEffect;
    }

    public void Init(AreaSkill skill)
    {
        areaSkill = skill;
        SetAlphaEffect();
    }

    public void PlayDeath()
    {
        Animator.Play("death");
    }
    public void PlayerIdle()
    {
        Animator.Play("idle");
    }

    private bool autoDeath = false;
    public bool AllowAutoDeath
    {
        get
        {
            return autoDeath;
        }

        set
        {
            // Setting this before Awake has assigned Animator would fail, since the setter writes
            // the todeath animator bool.
            Animator.SetBool("todeath",value);
            autoDeath = value;
        }
    }

    public void DeathEnd()
    {
        AreaEffect.UnitEnd(this);
    }

    private bool actived;

    public void DeathEnter()
    {
        // DeathEnter assumes an AnimatorOverrideController. If none of its override clips has a
        // name containing death, the unit ends at once instead of waiting for the state to exit.
        var overrideController = (Animator.runtimeAnimatorController as AnimatorOverrideController);
        AnimationDradavio.AnimationClipOverrides animationClipOverrides = new AnimationDradavio.AnimationClipOverrides(overrideController.overridesCount);
        overrideController.GetOverrides(animationClipOverrides);
        bool find = false;
        foreach (var item in animationClipOverrides.GetAllOverrideClips())
        {
            if (item.name.Contains("death"))
            {
                find = true;
                break;
            }
        }

        if(!find)
        {
            DeathEnd();
        }
    }

    public void ChaneSpriteLayer(string layer)
    {
        foreach (var item in SRs)
        {
            item.sortingLayerName = layer;
        }
    }

    public void OnGet()
    {
        actived = true;
        gameObject.SetActive(true);
        // Update(0) evaluates the animator immediately, so the first rendered frame after
        // activation shows its current state.
        Animator.Update(0);
    }

    public void OnRelease()
    {
        actived = false;
        // Reparenting moves the unit out of the AreaEffect's UnitEffectTrans and under the scene's
        // persistent transform.
        transform.parent = MapScene.NotDestoryTran;
        gameObject.SetActive(false);
        Animator.speed = 1;
        PosIndex = 0;
        areaSkill = null;
    }

    public void SetAlphaEffect()
    {
        if (!actived)
        {
            return;
        }
        var alpha = UIUtils.GetAlpha(this, areaSkill?.ReleaseNode);
        foreach (var sr in this.SRs)
        {
            sr.color = alpha;
        }
    }

    private void OnDestroy()
    {
        SingletonObj<EventHub>.I.OnEffectAlphaUpdated -= SetAlphaEffect;
    }
}
}
