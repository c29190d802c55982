/*
 * Groups the ActorJumpRun actors that draw one soldier type in battle and keeps skill particle
 * effects on it. Setting Soldier or Run pushes the sprite name or run state to every actor. Reset
 * staggers the actors, and ClearVFXs hands the particle systems back to VFXManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleArmyItem : MonoBehaviour
{
    public ActorJumpRun[] armys;

    public Dictionary<SkillVFX, ParticleSystem> vfxs = new Dictionary<SkillVFX, ParticleSystem>();

    public bool armyBack;

    bool run = true;

    public bool Run
    {
        set
        {
            run = value;
            foreach (ActorJumpRun jump in armys)
            {
                jump.Run = run;
            }
        }
        get { return run; }
    }

    int pos;

    Soldier mSoldier;
    public Soldier Soldier
    {
        set
        {
            mSoldier = value;
            foreach (ActorJumpRun jump in armys)
            {
                jump.SpriteName = mSoldier.SpriteNameText;
            }
        }
        get
        {
            return mSoldier;
        }
    }
    public SoldierId SoldierId
    {
        // Reads mSoldier, so Soldier must be assigned first.
        get { return mSoldier.Id; }

    }
    public int Pos
    {
        set { pos = value; }
        get { return pos; }
    }

    void Start()
    {
        Reset();
    }
    public void Reset()
    {
        armyBack = false;
        for (int i = 0; i < armys.Length; ++i)
        {
            armys[i].Reset();
            // Even-index actors get factor 1 and height 0, and odd-index ones get -1 and
            // JUMP_Y_MAX. Neighbours therefore start out of phase: index 0 starts low and index 1
            // starts high.
            armys[i].OffsetFactor = i % 2 == 0 ? 1 : -1;
            armys[i].OffsetY = i % 2 == 0 ? 0 : ActorJumpRun.JUMP_Y_MAX;
            
        }
    }

    void Update()
    {
        foreach (var item in vfxs)
        {
            // Each frame, every effect's localPosition is set to this item's localPosition.
            item.Value.transform.localPosition = this.transform.localPosition;
        }
    }

    public void ClearVFXs()
    {
        foreach (var item in vfxs)
        {
            // Each effect is returned under its SkillVFX key. The dictionary is cleared only after
            // the loop, because changing it inside foreach would throw.
            VFXManager.GetInstance().CollectVFXInstance(item.Key, item.Value);
        }

        vfxs.Clear();
    }
}
