using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dradavio
{
    /// <summary>
    /// Loads prefabs and icons through Resources. Folders: UI/&lt;name&gt; (panels, items), Effect/ActorEffectCtrl,
    /// Effect/Actor/&lt;name&gt;, Effect/Ray/&lt;name&gt;, Effect/Area/&lt;name&gt;, Effect/AreaUnit/&lt;name&gt;, Icon/Potion/&lt;icon&gt;,
    /// Icon/Skill/&lt;icon&gt;. Resources.Load keeps the loaded templates.
    /// </summary>
    public static class AssetManager
    {
        /// <summary>
        /// A template (instantiate false) or a copy of it under parent.
        /// </summary>
        public static T LoadPrefab<T>(string path, bool instantiate, Transform parent) where T : Object
        {
            var prefab = Resources.Load<T>(path);
            if (prefab == null || !instantiate) return prefab;
            return parent == null ? Object.Instantiate(prefab) : Object.Instantiate(prefab, parent);
        }

        private static GameObject LoadObj<T>(string path, bool instantiate, Transform parent) where T : Component
        {
            var c = LoadPrefab<T>(path, instantiate, parent);
            return c == null ? null : c.gameObject;
        }

        public static T LoadUIPrefabs<T>(string name, bool instantiate, Transform parent) where T : Object => LoadPrefab<T>("UI/" + name, instantiate, parent);

        public static GameObject LoadActorEffectCtrl(bool instantiate, Transform parent) => LoadObj<ActorEffectCtrl>("Effect/ActorEffectCtrl", instantiate, parent);
        public static GameObject LoadActorEffect(string name, bool instantiate, Transform parent) => LoadObj<ActorEffectUnit>("Effect/Actor/" + name, instantiate, parent);
        public static GameObject LoadRayEffect(string name, bool instantiate, Transform parent) => LoadObj<ActorRayEffect>("Effect/Ray/" + name, instantiate, parent);
        public static GameObject LoadAreaEffect(string name, bool instantiate, Transform parent) => LoadObj<AreaEffect>("Effect/Area/" + name, instantiate, parent);
        public static GameObject LoadAreaEffectUnit(string name, bool instantiate, Transform parent) => LoadObj<AreaUnitEffect>("Effect/AreaUnit/" + name, instantiate, parent);

        /// <summary>
        /// owner is the object the sprite is shown on (Unity releases the handle with it).
        /// </summary>
        public static Sprite LoadPotionIcon(string icon, GameObject owner) => LoadPrefab<Sprite>("Icon/Potion/" + icon, false, null);
        public static void LoadPotionIconAsync(string icon, GameObject owner, Action<Sprite> cb) => cb?.Invoke(LoadPotionIcon(icon, owner));
        public static Sprite LoadSkillIcon(string icon, GameObject owner) => LoadPrefab<Sprite>("Icon/Skill/" + icon, false, null);
        public static void LoadSkillIconAsync(MapActorSkill skill, GameObject owner, Action<Sprite> cb)
        {
            if (skill == null) return;
            cb?.Invoke(LoadSkillIcon(skill.Icon, owner));
        }

        /// <summary>
        /// AssetManager holds no handles of its own, so there is nothing to release.
        /// </summary>
        public static void UnloadManually()
        {
        }
    }
}
