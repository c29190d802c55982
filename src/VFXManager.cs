using System.Collections.Generic;
using UnityEngine;

public class VFXManager
{
    private static VFXManager instance = new VFXManager();
    private Dictionary<SkillVFX, Stack<ParticleSystem>> pool = new Dictionary<SkillVFX, Stack<ParticleSystem>>();

    public static VFXManager GetInstance()
    {
        return instance;
    }

    // A pooled effect comes back active; a new one is made from the prefab "VFX/<SkillVFX>".
    public ParticleSystem GetVFXInstance(SkillVFX vfx)
    {
        Stack<ParticleSystem> stack;
        if (pool.TryGetValue(vfx, out stack) && stack.Count > 0)
        {
            ParticleSystem ps = stack.Pop();
            ps.gameObject.SetActive(true);
            return ps;
        }
        GameObject go = Object.Instantiate(Resources.Load("VFX/" + vfx)) as GameObject;
        return go.GetComponent<ParticleSystem>();
    }

    public void CollectVFXInstance(SkillVFX vfx, ParticleSystem ps)
    {
        ps.gameObject.SetActive(false);
        if (!pool.ContainsKey(vfx))
            pool.Add(vfx, new Stack<ParticleSystem>());
        pool[vfx].Push(ps);
    }
}
