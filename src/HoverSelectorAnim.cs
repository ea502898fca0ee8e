/*
 * Pulses the scale of every RectTransform under this object, but not its own, between 0.9 and 1.3.
 * The children are collected once, in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

public class HoverSelectorAnim : MonoBehaviour
{
    float zoom = 1;

    RectTransform[] childrens;

    void Start()
    {
        RectTransform[] allChildrens = GetComponentsInChildren<RectTransform>();
        childrens = allChildrens.Where(t => t != transform).ToArray();
        
    }

    void Update()
    {
        // One full pulse lasts pi seconds.
        zoom = 1.1f + 0.2f * Mathf.Sin(Time.time * 2f);

        foreach(RectTransform t in childrens)
            t.localScale = new Vector3(zoom, zoom, zoom);
    }

}
