using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// Loads each panel's view once, keeps it under the canvas root of its layer and tracks the order
    /// panels were shown in: the last shown panel that is still active is the top one, the only one that
    /// gets hotkeys.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        private static UIManager instance;
        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject(nameof(UIManager)).AddComponent<UIManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The live instance without creating one (panels call this while being torn down).
        /// </summary>
        internal static UIManager Current => instance == null ? null : instance;

        private readonly Dictionary<string, UIMain> panels = new Dictionary<string, UIMain>();
        private readonly Dictionary<UILayerType, Transform> layerRoots = new Dictionary<UILayerType, Transform>();
        private readonly List<UIMain> shown = new List<UIMain>();
        private GameObject tipObj;

        private void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            foreach (UILayerType layer in System.Enum.GetValues(typeof(UILayerType)))
            {
                GetLayerRoot(layer);
            }
        }

        private void OnDestroy()
        {
            foreach (var root in layerRoots.Values)
            {
                if (root != null)
                {
                    Destroy(root.gameObject);
                }
            }
        }

        private Transform GetLayerRoot(UILayerType layer)
        {
            if (!layerRoots.TryGetValue(layer, out Transform root) || root == null)
            {
                var go = new GameObject(layer.ToString());
                DontDestroyOnLoad(go);
                root = go.transform;
                layerRoots[layer] = root;
            }
            return root;
        }

        public T ShowUIContent<T>(string name, UILayerType layer, Transform parent = null) where T : UIMain
        {
            if (!panels.TryGetValue(name, out UIMain ui) || ui == null)
            {
                ui = AssetManager.LoadUIPrefabs<T>(name, true, parent != null ? parent : GetLayerRoot(layer));
                ui.name = name;
                panels[name] = ui;
            }
            ui.gameObject.SetActive(true);
            ui.transform.SetAsLastSibling();
            BringToTop(ui);
            return (T)ui;
        }

        /// <summary>
        /// Closes the shown panel of type T through its own CloseUI.
        /// </summary>
        public void HideUIContent<T>() where T : UIMain
        {
            foreach (var ui in new List<UIMain>(panels.Values))
            {
                if (ui is T && ui != null && ui.gameObject.activeSelf)
                {
                    ui.CloseUI();
                }
            }
        }

        public UIMain TopPanel
        {
            get
            {
                for (int i = shown.Count - 1; i >= 0; i--)
                {
                    if (shown[i] == null)
                    {
                        shown.RemoveAt(i);
                    }
                    else if (shown[i].gameObject.activeInHierarchy)
                    {
                        return shown[i];
                    }
                }
                return null;
            }
        }

        internal void BringToTop(UIMain ui)
        {
            shown.Remove(ui);
            shown.Add(ui);
        }

        internal void Remove(UIMain ui)
        {
            shown.Remove(ui);
        }

        /// <summary>
        /// A short text on the top layer that goes away by itself; a new tip replaces the old one.
        /// </summary>
        public void ShowTip(string tip)
        {
            if (tipObj != null)
            {
                Destroy(tipObj);
            }
            tipObj = new GameObject("GeneralTip");
            tipObj.transform.SetParent(GetLayerRoot(UILayerType.Top), false);
            tipObj.AddComponent<Text>().text = tip;
            StartCoroutine(HideTip(tipObj));
        }

        private IEnumerator HideTip(GameObject tip)
        {
            yield return new WaitForSeconds(2f);
            if (tip != null)
            {
                Destroy(tip);
            }
        }
    }
}
