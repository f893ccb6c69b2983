// Stand-in for Unity's UI layout records (UnityEngine.RectTransform, CanvasGroup): a rectangle from anchors,
// pivot and size within the parent's rectangle, so the game's UI code can run without the engine.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        // Changing anchors or pivot keeps anchoredPosition, so the object moves with its anchors as in Unity.
        public Vector2 anchorMin { get => m_AnchorMin; set => KeepAnchored(() => m_AnchorMin = value); }
        public Vector2 anchorMax { get => m_AnchorMax; set => KeepAnchored(() => m_AnchorMax = value); }
        public Vector2 pivot { get => m_Pivot; set => KeepAnchored(() => m_Pivot = value); }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        private void KeepAnchored(System.Action change)
        {
            Vector2 anchored = anchoredPosition;
            change();
            anchoredPosition = anchored;
        }

        private Rect ParentRect => parent is RectTransform p ? p.rect : default;

        /// <summary>The rectangle in local space: its size is the anchors' share of the parent plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta + Vector2.Scale(ParentRect.size, anchorMax - anchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        // The point in the parent's rectangle that the pivot sits on when anchoredPosition is zero.
        private Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                return p.min + Vector2.Scale(p.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot));
            }
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference;
            set
            {
                Vector2 p = value + AnchorReference;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in local space.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
