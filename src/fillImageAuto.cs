/*
 * Sizes the Image's RectTransform to 280x140 for a landscape sprite texture and to 140x280
 * otherwise. It runs in both Awake and Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class fillImageAuto : MonoBehaviour
{
    void Awake()
    {
        fill();
    }

    private void Start()
    {
        fill();
    }

    void fill()
    {
        if(GetComponent<Image>().sprite != null && GetComponent<Image>().sprite.texture.width > 0 && GetComponent<Image>().sprite.texture.height > 0 )
        {
            // The float cast keeps the ratio fractional, so a square texture gives exactly 1 and
            // takes the portrait size.
            if ((float)GetComponent<Image>().sprite.texture.width / GetComponent<Image>().sprite.texture.height > 1)
            {
                GetComponent<RectTransform>().sizeDelta = new Vector2(280, 140);

            }
            else
            {
                GetComponent<RectTransform>().sizeDelta = new Vector2(140, 280);
            }
        }
    }
}
