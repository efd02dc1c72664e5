/*
 * Ties a clickable UI item to one check sheet entry and keeps the shared CheckSheetWatcher
 * registry in step with the item's lifetime. SetTextAtCheckSheet or Solve binds an entry: its id
 * goes into the reactive Identity, its title goes into the input field, and the entry is
 * registered with the watcher. OnEnable registers the entry again, and OnDisable and OnDestroy
 * unregister it, except that disabling under an ExportRoot keeps it. A click calls ExternalAction
 * when one is set, otherwise DoExecute, which hands the id to ExecuteAction.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UniRx;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Vallerio.SpaceMaker.Authoring
{
    public class CheckSheetItemAction : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Takes priority over ExecuteAction on click and receives the id even while it is -1.
        /// </summary>
        public UnityAction<long> ExternalAction { get; set; }

        public UnityAction<long> ExecuteAction { get; set; }
        
        /// <summary>
        /// When false, the item never adds itself to the watcher or removes itself from it.
        /// </summary>
        public bool UseWatcher { get; set; } = true;
        
        [SerializeField] private TMP_InputField inputField;

        public TMP_InputField InputField
        {
            get => inputField;
            set => inputField = value;
        }

        [SerializeField] private Image statusImage;

        public Image StatusImage
        {
            get => statusImage;
            set => statusImage = value;
        }

        private ICheckSheetIdentity checkSheetIdentity;

        public ICheckSheetIdentity CheckSheetIdentity
        {
            get => checkSheetIdentity;
            set => checkSheetIdentity = value;
        }

        /// <summary>
        /// -1 means no check sheet entry is bound; this is the id that the item reports and is
        /// looked up by.
        /// </summary>
        public readonly ReactiveProperty<long> Identity = new ReactiveProperty<long>(-1L);

        /// <summary>
        /// Collects the bound items under rootObject, inactive ones included. Items with id -1 are
        /// skipped, and for a repeated id the first item found is kept, so two items with id 7
        /// yield a single entry.
        /// </summary>
        public static Dictionary<long, CheckSheetItemAction> GetActionsDictionary(GameObject rootObject)
        {
            var dictionary = new Dictionary<long, CheckSheetItemAction>();

            var actions = rootObject.GetComponentsInChildren<CheckSheetItemAction>(true);

            foreach (var action in actions)
            {
                if (action.Identity.Value != -1L)
                {
                    dictionary.TryAdd(action.Identity.Value, action);
                }
            }

            return dictionary;
        }

        private void OnEnable()
        {
            TryAddToCheckSheetWatcher();
        }

        /// <summary>
        /// Under an ExportRoot the watcher entry is left in place; OnDestroy still removes it
        /// later.
        /// </summary>
        private void OnDisable()
        {   
            // 영속해야하기 때문에
            bool isExportRoot = GetComponentInParent<ExportRoot>();

            if (isExportRoot == false)
            {
                TryRemoveFromCheckSheetWatcher();
            }
        }

        private void OnDestroy()
        {
            TryRemoveFromCheckSheetWatcher();
        }

        /// <summary>
        /// Logs a warning instead of invoking ExecuteAction while no entry is bound.
        /// </summary>
        public void DoExecute()
        {
            if (Identity.Value != -1L)
            {
                this.ExecuteAction?.Invoke(Identity.Value);
                return;
            }

            Debug.LogWarning("Identity is INVALID_ID");
        }

        /// <summary>
        /// Clicks do nothing when an ExportHelper sits on the same object.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            var exportHelper = GetComponent<ExportHelper>();
            var isExportMode = exportHelper != null;

            if (!isExportMode)
            {   // 편집 모드시 이벤트 무시.
                if (ExternalAction != null)
                {
                    this.ExternalAction.Invoke(Identity.Value);
                    return;
                }

                DoExecute();
            }
        }

        /// <summary>
        /// Passing null resets the id to -1 and clears the text.
        /// </summary>
        public void SetTextAtCheckSheet(ICheckSheetIdentity identity)
        {
            CheckSheetIdentity = identity;

            if (identity != null)
            {
                Identity.Value = identity.GetIdentity();
                if (inputField != null)
                    inputField.text = identity.GetTitle();
                // Registers only after CheckSheetIdentity is assigned, because the watcher entry
                // is taken from that property.
                TryAddToCheckSheetWatcher();
            }
            else
            {
                Identity.Value = -1L;
                inputField.text = string.Empty;
            }
        }

        /// <summary>
        /// Re-binds from the watcher's shared entry for the current id, so the title follows the
        /// most recently registered data; if the id is absent, the item registers its own entry
        /// instead.
        /// </summary>
        public void Solve()
        {
            if (CheckSheetWatcher.Instance.Identities.TryGetValue(Identity.Value, out var identity))
            {
                SetTextAtCheckSheet(identity);
            }
            else
            {
                TryAddToCheckSheetWatcher();
            }
        }

        /// <summary>
        /// Does nothing while UseWatcher is false or no entry is bound; the watcher replaces any
        /// stored entry that has the same id.
        /// </summary>
        void TryAddToCheckSheetWatcher()
        {
            if (this.UseWatcher && CheckSheetIdentity != null)
            {
                CheckSheetWatcher.Instance.TryAdd(CheckSheetIdentity);
            }
        }

        /// <summary>
        /// The watcher removes by id, so this drops whichever entry holds this item's id.
        /// </summary>
        private void TryRemoveFromCheckSheetWatcher()
        {
            if (this.UseWatcher && CheckSheetIdentity != null)
            {
                CheckSheetWatcher.Instance.Remove(CheckSheetIdentity);
            }
        }
    }
}
