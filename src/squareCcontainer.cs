/*
 * Sets the RectTransform's width to its current height once at Start, making it square.
 */
using UnityEngine;

public class squareCcontainer : MonoBehaviour
{
    private void Start()
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height);
    }
}
