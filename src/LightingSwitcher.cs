/*
 * Logs, from Start through SetPC, a console reminder that the baked lightmap's Lighting Data Asset
 * must be changed by hand in the Lighting window; SetMobile logs the identical message.
 */
using UnityEngine;

public class LightingSwitcher : MonoBehaviour
{
    public LightingSettings mobileSettings;
    public LightingSettings pcSettings;

    void Start()
    {
        SetPC();
    }

    public void SetMobile()
    {
        Debug.Log("Switch lighting OK\r\n" +
                      "<color=red>IMPORTANT :</color> Go to Lighting > Baked Lightmap and change Lighting Data Asset");
    }

    public void SetPC()
    {
        Debug.Log("Switch lighting OK\r\n" +
                      "<color=red>IMPORTANT :</color> Go to Lighting > Baked Lightmap and change Lighting Data Asset");
    }
}
