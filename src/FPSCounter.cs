/*
 * Shows frames per second in the Text on its own object, averaged over the last half second of
 * unscaled frame times; in VR, Start moves and shrinks the parent panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FPSCounter : MonoBehaviour
{
    private Text targetText;
    Queue<float> frameTimes = new Queue<float>();
    float timeWindow = 0.5f;
    float accumulatedTime = 0f;

    public GameManager GM;
    void Start()
    {
        targetText = GetComponent<Text>();

        if (GM.isVR)
        {
            Vector3 pos = transform.parent.GetComponent<RectTransform>().localPosition ;
            transform.parent.GetComponent<RectTransform>().localPosition = new Vector3(pos.x - 350f, pos.y - 165f, 0);
            transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 90f);
        }
    }

    void Update()
    {
        float deltaTime = Time.unscaledDeltaTime;
        frameTimes.Enqueue(deltaTime);
        accumulatedTime += deltaTime;

        // Supprimer les anciennes valeurs hors fenêtre
        while (accumulatedTime > timeWindow && frameTimes.Count > 0)
        {
            accumulatedTime -= frameTimes.Dequeue();
        }

        // A single frame longer than 0.5 s empties the queue, so this guard avoids dividing by
        // zero.
        if (frameTimes.Count > 0)
        {
            // Mean frame time over the window; e.g. 0.48 s over 24 frames is 0.02 s, shown as 50.
            float averageTime = accumulatedTime / frameTimes.Count;
            float smoothedFPS = 1.0f / averageTime;
            targetText.text = Mathf.RoundToInt(smoothedFPS).ToString();
        }
    }
}
