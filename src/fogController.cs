/*
 * Blends the scene fog and skybox from their starting settings toward a configured fog colour and
 * distance range, weighted by newFogPercent. Nothing runs during init or pause, or while newFogEnd
 * is not positive. The first running frame captures the base fog and skybox and builds a skybox
 * copy tinted with the new colour. Later frames apply the blend while the effect is active.
 */
using UnityEngine;

public class fogController : MonoBehaviour
{
    public GameManager GM;

    [Header("Nouveau brouillard")]
    public Color newFogColor;
    public float newFogStart, newFogEnd;

    [Header("Pourcentage du nouveau brouillard")]
    public bool newFogActive;
    private bool wasFogActive, initEffect = true;
    [Range(0f, 1f)] public float newFogPercent;

    //variables pour remettre l'ancienne valeur de brouillard
    private Color baseFogColor;
    private float baseFogStart, baseFogEnd;

    private Material baseSkyBoxMat;
    private Color baseSkyBoxColor;
    private Material newSkyBoxMat;
    private Color finalSkyBoxColor;

    void Update()
    {
        if (GM.isInit || GM.isPause)
        {
            return;
        }

        if (newFogEnd <= 0)
        {
            return;
        }

        // Base values are captured only while both stored distances are still 0, which is the
        // first running frame.
        if (baseFogStart == baseFogEnd && baseFogEnd == 0)
        {
            baseFogColor = RenderSettings.fogColor;
            baseFogStart = RenderSettings.fogStartDistance;
            baseFogEnd = RenderSettings.fogEndDistance;

            baseSkyBoxMat = RenderSettings.skybox;
            baseSkyBoxColor = baseSkyBoxMat.GetColor("_Tint");

            newSkyBoxMat = new Material(baseSkyBoxMat);
            finalSkyBoxColor = newFogColor;
            newSkyBoxMat.SetColor("_FlatColor", finalSkyBoxColor);
        }

        // The first frame after capture only clears initEffect and applies nothing.
        if (initEffect)
        {
            initEffect = false;
        }
        else
        {
            if (newFogActive || wasFogActive)
            {
                if (newFogActive)
                {
                    wasFogActive = true;
                }
                else
                {
                    // On the frame the effect turns off, percent is forced to 0, which restores
                    // the base fog and skybox. Nothing runs after that until the effect is turned
                    // on again.
                    wasFogActive = false;
                    newFogPercent = 0;
                }

                Color col;
                float fstart, fend;

                float t = newFogPercent;
                // The alpha eases out: at t = 0.5 it is 1 - 0.5^1.5 ≈ 0.65, so the flat colour
                // appears faster than the fog blends.
                float skyboxAlpha = 1 - Mathf.Pow(1 - t, 1.5f);
                finalSkyBoxColor.a = skyboxAlpha;

                if (newFogPercent == 0)
                {
                    col = baseFogColor;
                    fstart = baseFogStart;
                    fend = baseFogEnd;
                    RenderSettings.skybox = baseSkyBoxMat;
                }
                else if (newFogPercent == 1)
                {
                    RenderSettings.skybox = newSkyBoxMat;
                    col = newFogColor;
                    fstart = newFogStart;
                    fend = newFogEnd;
                }
                else
                {
                    RenderSettings.skybox = newSkyBoxMat;
                    col = Color.Lerp(baseFogColor, newFogColor, newFogPercent);
                    fstart = Mathf.Lerp(baseFogStart, newFogStart, newFogPercent);
                    fend = Mathf.Lerp(baseFogEnd, newFogEnd, newFogPercent);
                }

                RenderSettings.fogColor = col;
                RenderSettings.fogStartDistance = fstart;
                RenderSettings.fogEndDistance = fend;

                newSkyBoxMat.SetColor("_FlatColor", finalSkyBoxColor);
            }
        }


    }
}
