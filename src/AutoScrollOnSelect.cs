/*
 * Keeps the EventSystem's current selection visible inside a ScrollRect. Each frame, if the
 * ScrollRect is active and the selection lies under its content, the selection's bounds are taken
 * into the viewport's local space. If they stick out past the viewport's top or bottom, the
 * overhang is converted into a change of the normalized vertical position. The top is checked
 * first, so only one direction is scrolled per frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Prinetix.Swaperoo {
	public class AutoScrollOnSelect : MonoBehaviour {
		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField] 
		private RectTransform viewport;

		/// <summary>
		/// Reset runs when the component is added or reset in the editor; it fills empty references
		/// from a child ScrollRect and that ScrollRect's viewport.
		/// </summary>
		private void Reset() {
			GetReferences();
		}
		

		private void Update() {
			if (!IsScrollRectValid(scrollRect)) return;
			
			var currentSelectedRectTransform = GetCurrentSelectedRectTransform();

			if(IsPartOfScrollRectContent(scrollRect, currentSelectedRectTransform)) {
				UpdateAutoScroll(currentSelectedRectTransform);
			}
		}

		private void UpdateAutoScroll(RectTransform target) {
			var selectionInViewPort =
				target.GetRectBounderyInTargetLocalSpace(viewport);

			if(OutsideViewportTop(viewport, selectionInViewPort))
			{
				ScrollUp(scrollRect, viewport, selectionInViewPort);
			}
			else if (OutsideViewportBottom(viewport, selectionInViewPort))
			{
				ScrollDown(scrollRect, viewport, selectionInViewPort);
			}
		}
		
		static void ScrollUp(ScrollRect scrollRect, RectTransform viewport, RectBoundary scrollTarget)
		{
			var deltaToScroll = CalculateScrollUpDelta(viewport.rect, scrollTarget);
			Scroll(scrollRect, viewport.rect.height, deltaToScroll);
		}

		static void ScrollDown(ScrollRect scrollRect, RectTransform viewport, RectBoundary scrollTarget)
		{
			var deltaToScroll = CalculateScrollDownDelta(viewport.rect, scrollTarget);
			Scroll(scrollRect, viewport.rect.height, deltaToScroll);
		}

		static float CalculateScrollUpDelta(Rect viewPort, RectBoundary rectBoundary)
		{
			// Positive when the target's top is above the viewport's top; for example, a target
			// top of 120 against a viewport yMax of 100 gives 20.
			return rectBoundary.Max.y - viewPort.yMax;
		}

		static float CalculateScrollDownDelta(Rect viewPort, RectBoundary rectBoundary)
		{
			// Negative when the target's bottom lies below the viewport's bottom, so the scroll
			// moves the position downward.
			return rectBoundary.Min.y - viewPort.yMin;
		}

		static bool OutsideViewportTop(RectTransform viewPort, RectBoundary rectBoundary)
		{
			return rectBoundary.Max.y > viewPort.rect.yMax;
		}

		static bool OutsideViewportBottom(RectTransform viewPort, RectBoundary rectBoundary)
		{
			return rectBoundary.Min.y < viewPort.rect.yMin;
		}

		// this formula be understood by just staring at it for a few minutes
		static void Scroll(ScrollRect scrollRect, float viewPortHeight, float scrollDelta)
		{
			// Converts viewport units to normalized units: with content 1000 high and a viewport
			// 400 high, overhang is 600, so a delta of 60 adds 0.1 to verticalNormalizedPosition.
			float overhang = scrollRect.content.rect.height - viewPortHeight;
			float scrollRange = 1 / overhang;
			scrollRect.verticalNormalizedPosition += scrollDelta * scrollRange;
		}

		private static bool IsScrollRectValid(ScrollRect scrollRect)
		{
			return scrollRect != null && scrollRect.IsActive();
		}

		private static bool IsPartOfScrollRectContent(ScrollRect scrollRect, RectTransform rectTransform)
		{
			return rectTransform != null && rectTransform.IsChildOf(scrollRect.content);
		}

		private static RectTransform GetCurrentSelectedRectTransform()
		{
			var go = EventSystem.current.currentSelectedGameObject;

			if (go != null) {
				return go.GetComponent<RectTransform>();
			}

			return null;
		}

        private void GetReferences() {
			if (scrollRect == null) {
				scrollRect = GetComponentInChildren<ScrollRect>();
			}

			if (scrollRect != null && viewport == null) {
				viewport = scrollRect.viewport.GetComponent<RectTransform>();
			}
		}
	}
}
