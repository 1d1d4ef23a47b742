/*
 * Wobbles a mesh's vertices after Disturb. Start caches the vertices and triangles and gives each
 * vertex a weight from its z after world rotation. While the effect is on, each frame pushes every
 * vertex along the direction from the disturbance origin by a curve-shaped amplitude times a sine,
 * and the wave reaches farther vertices later at propagationSpeed. The effect stops after
 * distortionTime plus relaxTime. Disturb must come after Start, which sets the arrays.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(MeshFilter))]
public class JellyMeshEffect : MonoBehaviour
{
    [SerializeField]
    private List<JellySettings> settingsList;
    
    private JellySettings settings;

    private Mesh mesh;
    
    private Vector3[] vericles;
    private Vector3[] startVericles;
    private int[] triangles;

    private float[] distortionWeights;

    private Vector3 origin;

    private float originRadius;
    
    private bool isOn;

    private float timer;

    /// <summary>
    /// Start leaves floor at the largest rotated z and roof at the smallest.
    /// </summary>
    private float floor = float.NegativeInfinity;
    private float roof = float.PositiveInfinity;

    // Start is called before the first frame update
    void Start()
    {
        settings = settingsList[0];
        mesh = GetComponent<MeshFilter>().mesh;
        vericles = mesh.vertices;
        startVericles = mesh.vertices;
        triangles = mesh.triangles;

        for (int i = 0; i < vericles.Length; i++)
        {
            Vector3 v = Quaternion.Euler(transform.eulerAngles) * vericles[i];
            float z = v.z;
            if (z > floor)
            {
                floor = z;
            }
 
            if (z < roof)
            {
                roof = z;
            }
        }
        
        distortionWeights = new float[vericles.Length];
        for (int i = 0; i < vericles.Length; i++)
        {
            Vector3 v = Quaternion.Euler(transform.eulerAngles) * vericles[i];
            float z = v.z;
            // A vertex at floor gets weight 0 and one at roof gets 1. With floor 1 and roof -1, z
            // = 0 gives 0.5.
            distortionWeights[i] = Mathf.Lerp(0f, 1f, (z - floor) / (roof - floor));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!isOn) return;

        for (int i = 0; i < vericles.Length; i++)
        {
            Vector3 d = startVericles[i] - origin;
            // Distance is measured from the edge of the source radius and clamped at 0, so
            // vertices inside the source move at once.
            float dist = Mathf.Max(0, d.magnitude - originRadius);
            // With timer 0.5, distance 2 and speed 4, tM is 0. It is negative until the wave
            // reaches the vertex.
            float tM = (timer - dist/settings.propagationSpeed);
            float t = tM/settings.distortionTime;
            
            // curve based amplitude
            float amplitude = settings.distortionRate * settings.amplitudeCurve.Evaluate(t);

            // curve based frequency
            float freq = settings.frequencyCurve.Evaluate(t) * settings.frequency;
            
            // wave calculation
            float wave;
            // A frequency of 0 means no oscillation, so the displacement follows the amplitude
            // curve alone.
            if (settings.frequency == 0)
            {
                wave = 1;
            }
            else
            {
                wave = Mathf.Sin(freq * 2 * Mathf.PI * tM);
            }
            
            // final distortion calculation
            vericles[i] = startVericles[i] + distortionWeights[i] * d.normalized * amplitude * wave;
        }

        // The triangles are assigned after the vertices, so the indices always match a vertex
        // array of the right length.
        mesh.Clear();
        mesh.vertices = vericles;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        timer += Time.deltaTime;

        // With the defaults 1 and 0.5, the effect stops after 1.5 seconds, and the vertices keep
        // their last computed positions.
        if (timer > settings.distortionTime + settings.relaxTime)
        {
            isOn = false;
        }
    }

    public void Disturb(Vector3 forceSource, JellySettings jellySettings, float sourceSize = 0f, int settingsIndex = 0)
    {
        // The settingsIndex overload reads settingsList[settingsIndex], so the passed settings are
        // set after it.
        Disturb(forceSource, sourceSize, settingsIndex);
        settings = jellySettings;
    }
    
    public void Disturb(Vector3 forceSource, float sourceSize = 0f, int settingsIndex = 0)
    {
        // settingsIndex must lie within settingsList.
        settings = settingsList[settingsIndex];
        // Converts the source into local space so it compares with the local vertices. The vector
        // is converted with w = 0, so the matrix applies rotation and scale, and the position is
        // subtracted beforehand.
        origin = transform.worldToLocalMatrix * (forceSource - transform.position);
        originRadius = sourceSize;
        isOn = true;
        timer = 0;
    }

    public void TestDisturb()
    {
        Disturb(Vector3.zero);
    }
}
