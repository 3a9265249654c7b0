/*
 * A row button for one difficulty. SetMap binds a CsvDifficulty and clears the selected, endless
 * and fun markers. SetUnlocked chooses between the real name and a placeholder and shows or hides
 * the lock marker. Clicks are forwarded to Action_OnClickUnitBtn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    /// <summary>
    /// One difficulty in the list of the difficulty panel.
    /// </summary>
    public class SelDifficultyUnit : MonoBehaviour
    {
        [SerializeField] private Button Btn;
        [SerializeField] private Text NameText;
        [SerializeField] private GameObject LockedObj;
        [SerializeField] private GameObject SelectedObj;
        [SerializeField] private GameObject EndlessObj;
        [SerializeField] private GameObject FunObj;

        public Action<SelDifficultyUnit> Action_OnClickUnitBtn;

        public CsvDifficulty CsvDifficulty { get; private set; }
        /// <summary>
        /// Throws if read before SetMap, while CsvDifficulty is still null.
        /// </summary>
        public int DID => CsvDifficulty.id;

        /// <summary>
        /// Starts unlocked and survives SetMap calls, because SetMap does not reset it.
        /// </summary>
        private bool unlocked = true;

        private void Awake()
        {
            // The listener is added once in Awake and reads the callback at click time.
            Btn.AddClickOp(() => Action_OnClickUnitBtn?.Invoke(this));
        }

        public void SetMap(CsvDifficulty csv)
        {
            CsvDifficulty = csv;
            SetSelected(false);
            SetEndless(false);
            SetFun(false);
            Refresh();
        }

        public void SetUnlocked(bool b)
        {
            unlocked = b;
            Refresh();
        }

        public void SetSelected(bool b)
        {
            SelectedObj.SetActive(b);
        }

        public void SetEndless(bool b)
        {
            EndlessObj.SetActive(b);
        }

        public void SetFun(bool b)
        {
            FunObj.SetActive(b);
        }

        private void Refresh()
        {
            LockedObj.SetActive(!unlocked);
            NameText.text = unlocked ? CsvDifficulty.name : "? ? ?";
        }
    }
}
