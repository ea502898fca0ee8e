/*
 * Activates tree only while a player-layer collider is inside this trigger. Meanwhile it fades
 * treeMat's alpha by the camera's distance to tree.
 */
using UnityEngine;

public class transparentDistance : MonoBehaviour
{
    public GameManager GM;
    public GameObject tree;
    public Material treeMat;
    Color treeColor;
    public float minDistance = 3f;
    public float maxDistance = 10f;
    Transform player;
    bool playerIntoClouds = false;

    void Start()
    {
        player = GM.isVR ? GM.playerVR.GetComponentInChildren<Camera>().transform : GM.playerScreen.GetComponentInChildren<Camera>().transform;
        treeColor = treeMat.color;
    }

    void Update()
    {
        tree.SetActive(playerIntoClouds);
        if (playerIntoClouds)
        {
            // Example with the 3 and 10 defaults: 6.5 units away gives rawFade 0.5, fade 1 −
            // 0.5^1.5 ≈ 0.65 and alpha ≈ 0.35. At 3 or closer alpha is 1, and at 10 or beyond it
            // is 0.
            float rawFade = Mathf.Clamp01((Vector3.Distance(player.position, tree.transform.position) - minDistance) / (maxDistance - minDistance));
            float fade = 1f - Mathf.Pow(1f - rawFade, 1.5f);
            treeColor.a = 1f-fade;
            treeMat.color = treeColor;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.layer == 6)
        {
            playerIntoClouds = false;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 6)
        {
            playerIntoClouds = true;
        }
    }
}
