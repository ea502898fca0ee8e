/*
 * Component holding only an integer number.
 */
using UnityEngine;

public class treeInfo : MonoBehaviour
{
    public int number;
}
