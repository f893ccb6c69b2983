using UnityEngine;

namespace Prinetix.Swaperoo
{
    public static class RectTransformExtensions
    {
        /// <summary>
        /// The corners of rectTransform's rect, carried through world space into target's local
        /// space, so they compare directly with target.rect.
        /// </summary>
        public static RectBoundary GetRectBounderyInTargetLocalSpace(this RectTransform rectTransform, RectTransform target)
        {
            Rect rect = rectTransform.rect;
            Vector2 min = target.InverseTransformPoint(rectTransform.TransformPoint(rect.min));
            Vector2 max = target.InverseTransformPoint(rectTransform.TransformPoint(rect.max));

            return new RectBoundary
            {
                Min = Vector2.Min(min, max),
                Max = Vector2.Max(min, max)
            };
        }
    }
}
