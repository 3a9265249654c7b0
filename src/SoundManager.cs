/*
 * Plays looping music and one-shot effects on two AudioSources, which live under a "SoundManager"
 * GameObject that survives scene loads. The Instance getter creates the manager on first use, and
 * creates the sources again whenever the music source has been destroyed. Volumes come from
 * GameData and are reapplied on EventHub's volume events and whenever the music is lowered or
 * restored.
 */
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Music and sound effects on two AudioSources of a persistent "SoundManager" object, at GameData's volumes.
    /// Clips are Resources/Sound/&lt;name&gt;.
    /// </summary>
    public class SoundManager
    {
        private const string StartBgm = "bgm_start";
        private const string BattleBgm = "bgm_battle";
        private const float LowScale = 0.3f;

        private static SoundManager instance;
        public static SoundManager Instance
        {
            get
            {
                // Unity's overloaded == makes a destroyed AudioSource compare equal to null, so
                // once the persistent root is destroyed, the next Instance access builds new
                // sources.
                if (instance == null) instance = new SoundManager();
                if (instance.bgm == null) instance.CreateSources();
                return instance;
            }
        }

        private AudioSource bgm;
        private AudioSource se;
        private bool low;
        private string bgmName;

        /// <summary>
        /// Makes the two sources and follows the volume events; again whenever the sources are gone.
        /// </summary>
        private void CreateSources()
        {
            EventHub.I.OnMusicVolumeUpdated += ApplyVolume;
            EventHub.I.OnSEVolumeUpdated += ApplyVolume;
            var root = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(root);
            bgm = new GameObject("Bgm").AddComponent<AudioSource>();
            bgm.transform.SetParent(root.transform, false);
            bgm.loop = true;
            se = new GameObject("SE").AddComponent<AudioSource>();
            se.transform.SetParent(root.transform, false);
            ApplyVolume();
        }

        /// <summary>
        /// Without GameData, both music and effects play at 0.5.
        /// </summary>
        private static float MusicVolume => GameData.GetData()?.MusicVolume ?? 0.5f;
        private static float SEVolume => GameData.GetData()?.SEVolume ?? 0.5f;

        private void ApplyVolume()
        {
            if (bgm == null) return;
            // Lowered music is scaled by LowScale: a music volume of 0.8 becomes 0.8 * 0.3 = 0.24,
            // and restoring it returns to 0.8.
            bgm.volume = MusicVolume * (low ? LowScale : 1f);
            se.volume = SEVolume;
        }

        private void PlayBgm(string name)
        {
            // Asking for the track that is already playing leaves it running from its current
            // point instead of restarting it.
            if (bgm.isPlaying && bgmName == name) return;
            bgmName = name;
            bgm.clip = Resources.Load<AudioClip>("Sound/" + name);
            bgm.Play();
        }

        public void PlayStartBgm() => PlayBgm(StartBgm);

        public void StopStartBgm()
        {
            // Stops only when the current track is the start music, so calling this while the
            // battle music plays has no effect.
            if (bgmName == StartBgm) bgm.Stop();
        }

        public void PlayBattleBgm() => PlayBgm(BattleBgm);

        public void SetBgmVolumeLow()
        {
            low = true;
            ApplyVolume();
        }

        public void SetBgmVolumeRecover()
        {
            low = false;
            ApplyVolume();
        }

        public void PlaySE(string name)
        {
            se.PlayOneShot(Resources.Load<AudioClip>("Sound/" + name));
        }

        /// <summary>
        /// Every hit plays the same "hit" clip; neither the node nor the target changes it.
        /// </summary>
        public void PlayHitSE(SkillNode node, Actor target) => PlaySE("hit");
    }
}
