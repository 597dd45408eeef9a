// Stand-in for Unity's event system (UnityEngine.EventSystems): UI raycasts against active
// Images that take raycasts, topmost first (later in the hierarchy draws on top).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; set; } = new EventSystem();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Only Image components count as hits here, whereas Unity's raycasters hit any Graphic
            // that is a raycast target.
            var hits = Engine.All().Where(g => g.activeInHierarchy && g.transform is RectTransform)
                .Where(g => g.GetComponents<Image>().Any(i => i.raycastTarget))
                .Where(g => ((RectTransform)g.transform).ScreenRect().Contains(eventData.position))
                .Select(g => new RaycastResult { gameObject = g }).Reverse();
            raycastResults.AddRange(hits);
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
