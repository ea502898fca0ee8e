/*
 * Serializable save record: bool arrays for arbres and dessins, sculpture entries, the player's
 * pose, the ixrilix fields and the minimap fog as raw bytes.
 */
using UnityEngine;

[System.Serializable]
public class SaveData
{
    public bool[] arbres;
    public bool[] dessins;
    public SculptureData[] sculptures;

    public Vector3 playerPosition;
    public Quaternion playerRotation;

    public bool ixrilixShow;
    public Vector3 ixrilixTP;
    
    // Utilisation de la minimap
    public byte[] fogTextureBytes;
}

[System.Serializable]
public class SculptureData
{
    public bool discovered;
    public Vector3 position;
}
