using UnityEngine;

public class VFXManager
{
    private static VFXManager instance = new VFXManager();

    public static VFXManager GetInstance()
    {
        return instance;
    }

    // A collected effect is hidden; no page of this build asks for one again, so none is pooled.
    public void CollectVFXInstance(SkillVFX vfx, ParticleSystem ps)
    {
        ps.gameObject.SetActive(false);
    }
}
