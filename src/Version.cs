/*
 * Shows Application.version in this object's UI Text once, at start.
 */
using UnityEngine;

public class Version : MonoBehaviour
{
    void Start()
    {
        GetComponent<UnityEngine.UI.Text>().text = Application.version;
    }

}
