/*
 * Disables the character controller for one second at start, raises the XR origin to safeHeight if
 * it is lower, then re-enables the controller.
 */
using UnityEngine;
using System.Collections;
using Unity.XR.CoreUtils;

public class XRSpawnSafety : MonoBehaviour
{
    public float safeHeight = 2f;
    public XROrigin xrOrigin;
    public CharacterController cc;

    IEnumerator Start()
    {
        cc.enabled = false;
        yield return new WaitForSeconds(1.0f);

        var p = xrOrigin.transform.position;
        if (p.y < safeHeight) { p.y = safeHeight; xrOrigin.transform.position = p; }

        cc.enabled = true;
    }
}
