/*
 * Writes ISVR or NOPE into this object's Text each frame, from starter.isVR.
 */
using UnityEngine;
using UnityEngine.UI;

public class TEST2 : MonoBehaviour
{
    public Starter starter;

    void Update()
    {
        GetComponent<Text>().text = starter.isVR ? "ISVR" : "NOPE";
    }
}
