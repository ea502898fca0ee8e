/*
 * Shows a drawing sprite on a quad whose LOD value is sent to the shader and chooses between
 * hidden, camera-facing and slowly spinning. The LOD value comes from camera distance and the
 * terrain tree quality settings. Start loads the sprite texture and aspect from the parent's
 * DessinInfo, or deactivates the parent when there is none, then drops a ground shadow quad.
 * Update rebuilds the distance thresholds whenever QualitySettings.lodBias changes and feeds the
 * scaled distance to ComputeLodValue each frame.
 */
using UnityEngine;

public class SpriteLODController : MonoBehaviour
{
    [Header("Settings")]
    public float lodBiasFactor = 1f;
    public float rotationSpeed = 0.1f;
    /// <summary>
    /// Defaults only: lastLodBias starts at -99, so the first Update sees a change and replaces all
    /// four thresholds.
    /// </summary>
    private float culledDistance = 50f;
    private float lod1DistanceMin = 40f;
    private float lod1DistanceMax = 25f;
    private float lod0Distance = 10f;
    private string lodPropertyName = "_LodValue";

    [Header("References")]
    public Camera targetCamera;
    private Renderer targetRenderer;
    private Quaternion baseRotation;
    private float currentY;
    private float lastLodBias = -99;
    private bool wasBillboard;

    [Header("Shadow")]
    public Material shadow;
    public float shadowScale = 2f;
    public float shadowOffset = 0.02f;
    private GameObject shadowQuad;

    void Start()
    {
        baseRotation = transform.rotation;
        targetRenderer = GetComponent<Renderer>();

        Sprite dessinSprite = GetComponentInParent<DessinInfo>().dessin;
        if (dessinSprite != null)
        {
            // Renderer.material gives this renderer its own material instance, so each drawing
            // keeps its own texture and aspect.
            targetRenderer.material.SetTexture("_MainTex", dessinSprite.texture);
            Texture tex = targetRenderer.material.GetTexture("_MainTex");
            // Width over height, e.g. a 1024 by 512 texture gives 2.
            float aspect = (float)tex.width / tex.height;
            targetRenderer.material.SetFloat("_Aspect", aspect);
        }
        else
        {
            Debug.Log("Dessin désactivé : il manque sa référence ou sa texture");
            transform.parent.gameObject.SetActive(false);
        }

        CreateShadow();
    }

    void Update()
    {
        if (targetCamera == null || targetRenderer == null)
            return;

        float currentLOD = QualitySettings.lodBias;
        if (lastLodBias != currentLOD)
        {
            // billboardStart and farDistance both start from terrainBillboardStart; billboardStart
            // is then moved a quarter of the way out toward treeMaxDistance.
            float treeMaxDistance = QualitySettings.terrainTreeDistance;
            float billboardStart = QualitySettings.terrainBillboardStart;
            float farDistance = QualitySettings.terrainBillboardStart;
            float treeMidDistance = QualitySettings.terrainDetailDistance;

            // Keeps at least 10 units between the fade band and full culling, e.g. a tree distance
            // of 40 with a billboard start of 50 becomes 60.
            if (treeMaxDistance <= billboardStart)
                treeMaxDistance = billboardStart + 10;

            // Likewise keeps the near band starting at least 10 units inside farDistance.
            if (treeMidDistance >= farDistance)
                treeMidDistance = farDistance - 10;

            // Example: tree distance 110, billboard start 50 and detail distance 30 give
            // billboardStart 65. That culls past 110, fades from 110 to 65, holds 1 from 65 to 50
            // and ramps to 2 by 30.
            billboardStart = farDistance + Mathf.Round((treeMaxDistance - farDistance) / 4f);

            culledDistance = treeMaxDistance;
            lod1DistanceMin = billboardStart;
            lod1DistanceMax = farDistance;
            lod0Distance = treeMidDistance;
        }

        float dist = Vector3.Distance(targetCamera.transform.position, transform.position);
        // Dividing by lodBias times lodBiasFactor stretches every threshold, e.g. with bias 2 and
        // factor 1 an object 80 units away is judged as 40.
        dist /= currentLOD * lodBiasFactor;
        float lodValue = ComputeLodValue(dist);

        if (lodValue <= 0f)
        {
            targetRenderer.enabled = false;
        }
        else
        {
            targetRenderer.enabled = true;
            targetRenderer.material.SetFloat(lodPropertyName, lodValue);

            // Values in (0, 1] face the camera; values above 1 spin.
            bool isBillboard = lodValue > 0f && lodValue <= 1f;

            // Capturer currentY si on sort du mode billboard
            if (wasBillboard && !isBillboard)
            {
                // Reads the current world yaw so spinning resumes from the rotation the billboard
                // left.
                Vector3 e = transform.rotation.eulerAngles;
                currentY = e.y;
                currentY = Mathf.Repeat(currentY, 360f);
            }
            wasBillboard = isBillboard;

            if (isBillboard)
            {
                Vector3 dirToCam = targetCamera.transform.position - transform.position;
                dirToCam.y = 0;
                // A camera almost straight above or below gives no usable direction. This early
                // return also skips recording lastLodBias, so the thresholds are rebuilt next
                // frame.
                if (dirToCam.sqrMagnitude < 0.0001f) return;

                Quaternion lookRot = Quaternion.LookRotation(dirToCam.normalized, Vector3.up);
                // Applying baseRotation after the yaw keeps the object's starting orientation.
                transform.rotation = lookRot * baseRotation;
            }
            else if (lodValue > 1f)
            {
                // rotationSpeed is in degrees per second, wrapped to 0 to 360.
                currentY += rotationSpeed * Time.deltaTime;
                currentY = Mathf.Repeat(currentY, 360f);
                Quaternion spinRot = Quaternion.AngleAxis(currentY, Vector3.up);
                transform.rotation = spinRot * baseRotation;
            }
        }

        // Recorded last, so a lodBias change is detected against the value used this frame.
        lastLodBias = currentLOD;
    }

    /// <summary>
    /// Maps distance to 0 when culled, 0 to 1 across the fade band, a flat 1, then 1 to 2 across
    /// the near band, and 2 closer in. The checks rely on culledDistance &gt; lod1DistanceMin &gt;=
    /// lod1DistanceMax &gt; lod0Distance. With the example thresholds, 87.5 gives 0.5 and 40 gives
    /// 1.5.
    /// </summary>
    private float ComputeLodValue(float dist)
    {
        if (dist >= culledDistance)
            return 0f;

        if (dist >= lod1DistanceMin)
        {
            float t = Mathf.InverseLerp(culledDistance, lod1DistanceMin, dist);
            return Mathf.Lerp(0f, 1f, t);
        }

        if (dist >= lod1DistanceMax)
            return 1f;

        if (dist >= lod0Distance)
        {
            float t = Mathf.InverseLerp(lod1DistanceMax, lod0Distance, dist);
            return Mathf.Lerp(1f, 2f, t);
        }

        return 2f;
    }

    private void CreateShadow()
    {
        if (shadow == null)
            return;

        RaycastHit hit;
        // Only the Terrain layer is hit, within 30 units straight down; with no hit, no shadow is
        // made.
        int terrainMask = LayerMask.GetMask("Terrain");

        if (Physics.Raycast(transform.position, Vector3.down, out hit, 30f, terrainMask))
        {
            shadowQuad = GameObject.CreatePrimitive(PrimitiveType.Quad);
            // The collider is removed so the quad takes no part in physics or raycasts.
            Destroy(shadowQuad.GetComponent<Collider>());

            // The offset along the normal lifts the quad just above the ground surface.
            shadowQuad.transform.position = hit.point + hit.normal * shadowOffset;

            // Euler(90,0,0) lays the quad flat, FromToRotation tilts it to the slope, and the
            // extra 180 degree yaw turns it about its own axis.
            Quaternion baseRot = Quaternion.Euler(90f, 0f, 0f);
            Quaternion alignRot = Quaternion.FromToRotation(Vector3.down, hit.normal);
            shadowQuad.transform.rotation = alignRot * baseRot;

            shadowQuad.transform.Rotate(0f, 180f, 0f, Space.Self);
            shadowQuad.transform.localScale = Vector3.one * shadowScale;
            shadowQuad.GetComponent<Renderer>().material = shadow;

            // Parenting to the sprite's parent, not to the sprite, keeps the shadow from rotating
            // with the billboard and spin.
            shadowQuad.transform.SetParent(transform.parent);
            shadowQuad.layer = gameObject.layer;
        }
    }
}
