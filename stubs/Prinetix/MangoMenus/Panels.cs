// Stand-in for the maker's menu library (Prinetix.MangoMenus): panels identified by Identifier assets, opened and
// closed through PanelManager, so the game's menus work without the library.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Prinetix.MangoMenus
{
    public enum PanelState
    {
        Closed,
        Open,
    }

    /// <summary>Names a panel; requests go to the panel that carries it.</summary>
    public class Identifier : ScriptableObject
    {
        public void RequestOpen() => PanelManager.RequestOpen(this);

        public void RequestClose() => PanelManager.RequestClose(this);
    }

    /// <summary>A menu panel: open means its GameObject is active. Closed panels are left inactive.</summary>
    public class Panel : MonoBehaviour
    {
        [SerializeField] private Identifier id;

        public Identifier ID => id;

        public PanelState State { get; private set; } = PanelState.Closed;

        public bool IsOpen => State == PanelState.Open;

        public void OpenPanel() => OpenPanelInternal();

        public void ClosePanel() => ClosePanelInternal();

        /// <summary>Activates the panel and selects its initial element through the EventSystem, if there is one.
        /// (informListeners is kept for the overrides; there are no panel listeners in this stand-in.)</summary>
        protected virtual void OpenPanelInternal(bool informListeners = true)
        {
            State = PanelState.Open;
            gameObject.SetActive(true);
            PanelManager.OnPanelOpened(this);

            PanelSelection[] selections = GetComponentsInChildren<PanelSelection>(true);
            GameObject first = selections.Length > 0 ? selections[0].InitialSelection : null;
            if (first == null)
            {
                Selectable selectable = GetComponentInChildren<Selectable>();
                first = selectable != null ? selectable.gameObject : null;
            }

            if (first != null && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(first);
            }
        }

        protected virtual void ClosePanelInternal(bool informListeners = true)
        {
            State = PanelState.Closed;
            gameObject.SetActive(false);
            PanelManager.OnPanelClosed(this);
        }
    }

    /// <summary>Holds the element a panel selects first when it opens.</summary>
    public class PanelSelection : MonoBehaviour
    {
        [SerializeField] private GameObject initialSelection;

        public GameObject InitialSelection => initialSelection;

        public void ChangeInitialSelection(GameObject selection)
        {
            initialSelection = selection;
        }
    }

    public static class PanelManager
    {
        static readonly List<Panel> openPanels = new();
        static readonly HashSet<Identifier> openIds = new();

        static PanelManager()
        {
            EngineLoop.Resetting += () =>
            {
                openPanels.Clear();
                openIds.Clear();
            };
        }

        /// <summary>Identifiers of the open panels (panels destroyed while open drop out).</summary>
        public static IReadOnlySet<Identifier> OpenPanels
        {
            get
            {
                openPanels.RemoveAll(panel => panel == null || !panel.IsOpen);
                openIds.Clear();
                foreach (Panel panel in openPanels)
                {
                    openIds.Add(panel.ID);
                }

                return openIds;
            }
        }

        public static void RequestOpen(Identifier id)
        {
            Panel panel = Find(id);
            if (panel == null)
            {
                Debug.LogWarning($"[PanelManager] No panel with identifier {(id ? id.name : "null")}.");
            }
            else if (!panel.IsOpen)
            {
                panel.OpenPanel();
            }
        }

        public static void RequestClose(Identifier id)
        {
            Panel panel = Find(id);
            if (panel != null && panel.IsOpen)
            {
                panel.ClosePanel();
            }
        }

        public static void RequestCloseAll()
        {
            foreach (Panel panel in openPanels.ToArray())
            {
                if (panel != null && panel.IsOpen)
                {
                    panel.ClosePanel();
                }
            }
        }

        /// <summary>The panel carrying the identifier, open or not (inactive panels included).</summary>
        public static Panel Find(Identifier id)
        {
            if (id == null)
            {
                return null;
            }

            foreach (Panel panel in Object.FindObjectsOfType<Panel>(true))
            {
                if (panel.ID == id)
                {
                    return panel;
                }
            }

            return null;
        }

        internal static void OnPanelOpened(Panel panel)
        {
            if (!openPanels.Contains(panel))
            {
                openPanels.Add(panel);
            }
        }

        internal static void OnPanelClosed(Panel panel) => openPanels.Remove(panel);
    }
}
