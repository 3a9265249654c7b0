/*
 * Serves as the base for UI components and refreshes their translated text when EventHub reports a
 * language change, but only while the component is active in the hierarchy. Subclasses that
 * override Awake or OnDestroy must call the base versions to keep the subscription paired.
 */
using UnityEngine;

namespace Dradavio
{
    public class UIContent : MonoBehaviour
    {

        protected virtual void Awake()
        {
            SingletonObj<EventHub>.I.OnSetLanguage += OnSetLanguage;
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void FixedUpdate()
        {
        }

        protected virtual void LateUpdate()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnSetLanguage -= OnSetLanguage;
        }

        protected void OnSetLanguage(GameLanguage language)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            TranslatableTextContentDisplay();
        }

        protected virtual void TranslatableTextContentDisplay(){
            
        }
    }
}
