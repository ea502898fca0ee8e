/*
 * Holds a surface name string, set in the Inspector, on a GameObject.
 */
using UnityEngine;

public class SurfaceType : MonoBehaviour
{
    [SerializeField] public string surfaceName;
}
