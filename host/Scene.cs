// Stands in for the game's Unity scenes and prefabs: the first scene's root objects, the levels and prefab paths.
using System;
using UnityEngine;

public static class Scene
{
    public static void Build()
    {
        Engine.RegisterLevel("InitialUIScene", () => AddRoot(typeof(InitialUI)));
        foreach (string level in SceneManager.GameLevels)
        {
            string name = level;
            Engine.RegisterLevel(name, () => new GameObject(name));
        }

        Engine.RegisterPrefab("Prefab/ActivitySummaryItem", typeof(ActivitySummaryItem));
        Engine.RegisterPrefab("Prefab/ActivityItem", typeof(ActivityItem));
        Engine.RegisterPrefab("Prefab/ArmyGroupItem", typeof(ArmyGroupItem));
        Engine.RegisterPrefab("Prefab/BattleArmyItem", typeof(BattleArmyItem), typeof(BattleFieldArmyInfo));
        Engine.RegisterPrefab("Prefab/BuildingItem", typeof(BuildingItem));
        Engine.RegisterPrefab("Prefab/GiftBagItem", typeof(GiftBagItem));
        Engine.RegisterPrefab("Prefab/MailItem", typeof(MailItem));
        Engine.RegisterPrefab("Prefab/MailAttachmentItem", typeof(MailAttachmentItem));
        Engine.RegisterPrefab("Prefab/ResourceChangeItem", typeof(ResourceChangeItem));
        Engine.RegisterPrefab("Prefab/SdkSpecial/QuitDialog_MoreFun", typeof(QuitDialogView_MoreFun));
        foreach (SkillVFX vfx in Enum.GetValues(typeof(SkillVFX)))
        {
            Engine.RegisterPrefab("VFX/" + vfx, typeof(ParticleSystem));
        }

        // The first scene's root objects, UISystem before GameManager.
        AddRoot(typeof(NetworkManager));
        AddRoot(typeof(NetworkWaitingMask));
        AddRoot(typeof(IAPManager));
        AddRoot(typeof(SoundSystem));
        AddRoot(typeof(SceneManager));
        AddRoot(typeof(UISystem));
        AddRoot(typeof(GameManager));

        // The login page lives in its own level (InitialUIScene), so UISystem's scene has none.
        UnityEngine.Object.Destroy(UISystem.Instance.initialUI.gameObject);
        UISystem.Instance.initialUI = null;
    }

    static void AddRoot(Type script)
    {
        new GameObject(script.Name).AddComponent(script);
    }
}
