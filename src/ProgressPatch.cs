/*
 * Writes a slider's label, either as value/max or as a whole percent. It shows the left and right
 * objects only when the value is not zero. setValue runs at Start and, being public, can be called
 * again whenever the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressPatch : MonoBehaviour
{
    public GameObject left, right;
    public string labelToAdd;
    public Text textValue;
    Slider slider;
    // Pourcentage normal ou barre dcp
    public bool inPercent;

    void Start()
    {
        slider = GetComponent<Slider>();
        setValue();
    }

    public void setValue()
    {
        if (slider == null)
            return;
        
        left.SetActive(!(slider.value == 0f));
        right.SetActive(!(slider.value == 0f));

        if (inPercent)
        {
            // A full bar gives exactly 100 and an empty one 0; for example, 0.5 of 200 is 0.25%,
            // which shows 1%.
            int p = slider.value == slider.maxValue ? 100 : 0;
            if (slider.value > 0f && slider.value != slider.maxValue)
            {
                float percent = slider.value / slider.maxValue * 100f;
                // From 1% the value is floored, so 99.9 shows 99; smaller values round up, so a
                // non-empty bar never shows 0.
                if (percent >= 1f)
                    p = Mathf.FloorToInt(percent);
                else
                    p = Mathf.CeilToInt(percent);
            }
            textValue.text = labelToAdd + " " + p.ToString() + "%";
        }
        else
        {
            textValue.text = labelToAdd + " " + slider.value.ToString() + "/" + slider.maxValue.ToString();
        }
    }
}
