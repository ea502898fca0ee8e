/*
 * Builds a circle outline as a LineRenderer in the object's local XY plane, then turns the object
 * every frame so that plane faces the main camera.
 */
using UnityEngine;

public class BillboardLineRendererCircle : MonoBehaviour
{
    public Color color = Color.black;
    public float width = 1f;
    
    public int numSegments = 50;
    public float radius = 0.5f;

    private LineRenderer _lineRenderer;

    void Start()
    {
        _lineRenderer = gameObject.GetComponent<LineRenderer>();
        // An existing LineRenderer is kept as it is and no circle is generated; Reinitialize
        // destroys it first to force a rebuild.
        if(_lineRenderer != null)
            return;
        
        _lineRenderer = gameObject.AddComponent<LineRenderer>();

        _lineRenderer.materials = new Material[] {
            new Material(Shader.Find("Universal Render Pipeline/Unlit"))
            {
                color = color
            }
        };
        _lineRenderer.startWidth = width * 0.01f;
        _lineRenderer.endWidth = width * 0.01f;
        // One extra point repeats the first so the loop closes: 50 segments give 51 points, about
        // 0.126 rad apart.
        _lineRenderer.positionCount = numSegments + 1;
        _lineRenderer.useWorldSpace = false;
        
        var angleDelta = (2f * Mathf.PI) / numSegments;
        var currentAngle = 0f;

        for (int i = 0; i < (numSegments + 1); i++)
        {
            float x = Mathf.Cos(currentAngle);  
            float y = Mathf.Sin(currentAngle);

            var pos = new Vector3(x, y, 0f);

            _lineRenderer.SetPosition(i, pos * radius);

            currentAngle += angleDelta;
        }
    }

    [ContextMenu("Reinitialize")]
    void Reinitialize()
    {
        if(_lineRenderer != null)
            DestroyImmediate(_lineRenderer);
        
        Start();
        Update();
    }
    

    void Update()
    {
        transform.LookAt(Camera.main.transform);
        // After LookAt, forward points at the camera; the half turn around Y leaves it pointing
        // away.
        transform.Rotate(0, 180f, 0);
    }
}
