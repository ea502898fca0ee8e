/*
 * Shows this Image only while the Button on the same object is interactable, checked every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shadow : MonoBehaviour
{
    void Update()
    {
        this.GetComponent<Image>().enabled = this.GetComponent<Button>().IsInteractable();
    }
}
