/*
 * Binds a UI Slider to one GameManager volume or to Unity's quality level, chosen by varForSlider.
 * After init, Update pulls the current value into the slider whenever the two differ.
 * setValueFromVar pushes the slider value back out. The canChange flag keeps a pull from being
 * written straight back.
 */
using UnityEngine;
using UnityEngine.UI;

public class remoteSlider : MonoBehaviour
{
    public enum setVariable { VolumeGlobal, VolumeAmbiant, VolumeFx, VolumeClips, QualityLevel }

    public GameManager GM;
    public setVariable varForSlider;
    /// <summary>
    /// Cleared by each pull and set again by the next Update. Until then, setValueFromVar does
    /// nothing, including before the first frame after init.
    /// </summary>
    private bool canChange;

    private Slider slider;
    private void Start()
    {
        slider = GetComponent<Slider>();
    }

    void Update()
    {
        if(GM.isInit)
        {
            return;
        }

        // Re-armed at the start of each frame after init; a pull later in the same frame disarms
        // it again.
        if (!canChange)
        {
            canChange = true;
        }
        switch (varForSlider)
        {
            case setVariable.VolumeGlobal:
                if (GM.volumeGlobal != slider.value)
                {
                    slider.value = getValueFromVar();
                }
                break;
            case setVariable.VolumeAmbiant:
                if (GM.volumeAmbiant != slider.value)
                {
                    slider.value = getValueFromVar();
                }
                break;
            case setVariable.VolumeFx:
                if (GM.volumeFx != slider.value)
                {
                    slider.value = getValueFromVar();
                }
                break;
            case setVariable.VolumeClips:
                if (GM.volumeClips != slider.value)
                {
                    slider.value = getValueFromVar();
                }
                break;
            case setVariable.QualityLevel:
                // The int quality index is compared with the float slider value. It is written
                // back as (int)slider.value, so 2.7 becomes level 2.
                if (QualitySettings.GetQualityLevel() != slider.value)
                {
                    slider.value = getValueFromVar();
                }
                break;
        }
    }

    private float getValueFromVar()
    {
        float r = 0;
        switch (varForSlider)
        {
            case setVariable.VolumeGlobal:
                r = GM.volumeGlobal;
                break;
            case setVariable.VolumeAmbiant:
                r = GM.volumeAmbiant;
                break;
            case setVariable.VolumeFx:
                r = GM.volumeFx;
                break;
            case setVariable.VolumeClips:
                r = GM.volumeClips;
                break;
            case setVariable.QualityLevel:
                r = QualitySettings.GetQualityLevel();
                break;
        }
        // Cleared before the caller assigns the result to slider.value, so setValueFromVar returns
        // early if it runs during that assignment.
        canChange = false;
        return r;
    }

    public void setValueFromVar()
    {
        if (!canChange)
        {
            return;
        }
        switch (varForSlider)
        {
            case setVariable.VolumeGlobal:
                GM.volumeGlobal = slider.value;
                break;
            case setVariable.VolumeAmbiant:
                GM.volumeAmbiant = slider.value;
                break;
            case setVariable.VolumeFx:
                GM.volumeFx = slider.value;
                break;
            case setVariable.VolumeClips:
                GM.volumeClips = slider.value;
                break;
            case setVariable.QualityLevel:
                QualitySettings.SetQualityLevel((int)slider.value);
                break;
        }
    }
}
