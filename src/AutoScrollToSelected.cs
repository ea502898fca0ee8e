using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class AutoScrollToSelected : MonoBehaviour, ISelectHandler
{
    private ScrollRect scrollRect;
    private GameManager GM;

    void Awake()
    {
        // The ScrollRect is found from an ancestor, so this item must sit under the scroll
        // content.
        if (scrollRect == null) scrollRect = GetComponentInParent<ScrollRect>();
        if (GM == null) GM = GameManager.FindAnyObjectByType<GameManager>();
    }

    // Fonction de l'EventSystem appelée quand l'objet est sélectionné
    public void OnSelect(BaseEventData eventData)
    {
        // Pointer and VR selection skip scrolling; only gamepad navigation needs to bring the item
        // into view.
        if (scrollRect == null || GM == null) return;

        // Uniquement hors VR, quand une manette est connectée
        if (!GM.isVR && Gamepad.current != null)
        {
            ScrollToMe();
        }
    }

    // Déplace la ScrollRect pour que l'élément sélectionné soit entièrement visible
    void ScrollToMe()
    {
        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport;
        RectTransform target = (RectTransform)transform;

        // Layout is forced first, or the world corners could reflect positions from before the
        // latest layout pass.
        Canvas.ForceUpdateCanvases();

        // On prend les coins de l'élément en coordonnées du monde
        Vector3[] worldCorners = new Vector3[4];
        // GetWorldCorners fills the array in order bottom-left, top-left, top-right, bottom-right,
        // so indices 0 and 2 are opposite corners.
        target.GetWorldCorners(worldCorners);

        // On les convertit dans l'espace local du viewport pour comparer avec les bords du cadre
        Vector3 bottomLeft = viewport.InverseTransformPoint(worldCorners[0]);
        Vector3 topRight = viewport.InverseTransformPoint(worldCorners[2]);

        float targetMin = bottomLeft.y;   // Bord bas de l'élément
        float targetMax = topRight.y;     // Bord haut de l'élément

        float viewMin = viewport.rect.yMin;   // Bord bas du viewport
        float viewMax = viewport.rect.yMax;   // Bord haut du viewport

        // On décale la position du contenu du minimum nécessaire pour tout faire rentrer
        Vector2 anchoredPosition = content.anchoredPosition;

        // Only vertical scrolling is handled. If the item is taller than the viewport, aligning
        // its top edge takes priority.
        if (targetMax > viewMax)
        {
            // Example: a top edge 30 units above the viewport moves content down by 30.
            anchoredPosition.y -= (targetMax - viewMax);  // Élément trop haut : on descend
        }
        else if (targetMin < viewMin)
        {
            anchoredPosition.y += (viewMin - targetMin);  // Élément trop bas : on monte
        }
        else
        {
            return; // Déjà entièrement visible, rien à faire
        }

        // Application du nouveau décalage
        content.anchoredPosition = anchoredPosition;
    }
}
