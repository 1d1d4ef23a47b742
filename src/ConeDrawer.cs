/*
 * Builds a capped cone frustum on the local XZ plane, with bottomRadius at y = 0 and topRadius at
 * y = height, and writes vertices, normals, UVs and triangles into the mesh that Start creates for
 * meshFilter. Redraw fills every array in the same order: bottom cap, top cap, side pairs, then a
 * seam pair, so index ranges line up across all four arrays. OnValidate rebuilds after inspector
 * edits.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ConeDrawer : MonoBehaviour {
  [SerializeField]
  private float startAngle;
  [SerializeField]
  private MeshFilter meshFilter;

  [SerializeField]
  private float height = 1;
  [SerializeField]
  private float bottomRadius = 0.25f;
  [SerializeField]
  private float topRadius = 0.05f;
  [SerializeField]
  private int nbSides = 18;
  [SerializeField]
  private int nbHeightSeg = 1;
  [SerializeField]
  private int segmentsIn = 4;
  [SerializeField]
  private int segmentsOut = 8;
  [SerializeField]
  private float arc = 215;
  private Mesh mesh;

  private void Start() {
    mesh = new Mesh();
    mesh.name = "View Mesh";
    meshFilter.mesh = mesh;
    Redraw();
  }

  /// <summary>
  /// OnValidate can run in the editor before Start, so it creates the mesh itself when none exists;
  /// Start already draws, hence the early return.
  /// </summary>
  private void OnValidate() {
    if (mesh == null) {
      Start();
      return;
    }
    Redraw();
  }

  private void Redraw() {
    // Each cap is a centre vertex plus nbSides ring vertices; with nbSides 18 and nbHeightSeg 1
    // the array holds 38 + 36 + 2 = 76 vertices.
    var nbVerticesCap = nbSides + 1;
    // bottom + top + sides
    int nVertices = 2 * nbVerticesCap
                    + nbSides * nbHeightSeg * 2 + 2;

    var vertices = new Vector3[nVertices];
    var index = 0;
    // bottom cap
    const float pi2 = Mathf.PI * 2;
    vertices[index++] = new Vector3(0, 0, 0);
    {
      // Ring vertex k lands at k / nbSides of a turn, so the last ring vertex sits at a full turn,
      // on the same spot as angle zero.
      for (; index <= nbSides; index++) {
        float angle = index / (float)nbSides * pi2;
        vertices[index] = new Vector3(Mathf.Cos(angle) * bottomRadius, 0, Mathf.Sin(angle) * bottomRadius);
      }
    }

    // The top centre is index nbSides + 1, the value later used as nbVerticesCap in the top fan.
    vertices[index++] = new Vector3(0, height, 0);
    {
      for (; index <= nbSides * 2 + 1; index++) {
        float angle = (index - nbSides - 1) / (float)nbSides * pi2;
        vertices[index] = new Vector3(Mathf.Cos(angle) * topRadius, height, Mathf.Sin(angle) * topRadius);
      }
    }
    {
      var sideCounter = 0;
      // Side vertices come in top/bottom pairs at one angle, stopping three slots before the end
      // so two slots remain for the seam pair; with 76 vertices that is 18 pairs at indices 38 to
      // 73.
      while (index <= vertices.Length - 1 - 3) {
        float angle = sideCounter / (float)nbSides * pi2;
        vertices[index] = new Vector3(Mathf.Cos(angle) * topRadius, height, Mathf.Sin(angle) * topRadius);
        vertices[index + 1] = new Vector3(Mathf.Cos(angle) * bottomRadius, 0, Mathf.Sin(angle) * bottomRadius);
        index += 2;
        sideCounter++;
      }
    }
	
    // The seam pair repeats the first side pair's positions so the last side quad can close the
    // loop while carrying its own UV with u = 1.
    vertices[index] = vertices[nbSides * 2 + 2];
    vertices[index + 1] = vertices[nbSides * 2 + 3];


    // normals
    var normales = new Vector3[vertices.Length];
    index = 0;
    // bottom cap
    while (index <= nbSides) {
      normales[index++] = Vector3.down;
    }

    // top cap
    while (index <= nbSides * 2 + 1) {
      normales[index++] = Vector3.up;
    }
	
    // sides
    {
      var sideCounter = 0;
      while (index <= vertices.Length - 1 - 3) {
        float angle = sideCounter / (float)nbSides * pi2;
        float nx = Mathf.Cos(angle);
        float ny = Mathf.Sin(angle);
        // Both vertices of a side pair share one horizontal normal pointing straight out from the
        // axis.
        normales[index] = new Vector3(nx, 0, ny);
        normales[index + 1] = normales[index];
        index += 2;
        sideCounter++;
      }
    }
	
    normales[index] = normales[nbSides * 2 + 2];
    normales[index + 1] = normales[nbSides * 2 + 3];


    // uvs
    var uvs = new Vector2[vertices.Length];


    index = 0;
    // bottom cap
    uvs[index++] = new Vector2(0.5f, 0.5f);
    for (; index <= nbSides; index++) {
      float angle = index / (float)nbSides * pi2;
      // Cap UVs map the unit circle into the 0..1 square centred on (0.5, 0.5).
      uvs[index] = new Vector2(Mathf.Cos(angle) * .5f + .5f, Mathf.Sin(angle) * .5f + .5f);
    }

    // top cap
    uvs[index++] = new Vector2(0.5f, 0.5f);
    for (; index <= nbSides * 2 + 1; index++) {
      float angle = (index - nbSides - 1) / (float)nbSides * pi2;
      uvs[index] = new Vector2(Mathf.Cos(angle) * .5f + .5f, Mathf.Sin(angle) * .5f + .5f);
    }

    // sides
    {
      var sideCounter = 0;
      while (index <= uvs.Length - 1 - 3) {
        // Side UVs run u from 0 at angle zero towards 1, with v = 1 on the top edge and v = 0 on
        // the bottom.
        float t = sideCounter / (float)nbSides;
        uvs[index] = new Vector3(t, 1);
        uvs[index + 1] = new Vector3(t, 0);
        index += 2;
        sideCounter++;
      }
    }
    uvs[index] = new Vector2(1f, 1f);
    uvs[index + 1] = new Vector2(1f, 0f);

    // Two cap fans of nbSides triangles plus two triangles per side quad give 4 * nbSides
    // triangles.
    int nTriangles = nbSides + nbSides + nbSides * 2;
    int nIndex = nTriangles * 3;
    int[] triangles = new int[nIndex+3];

    //bottom cap
    int i = 0;
    int vert = 0;
    while (vert < nbSides - 1) {
      triangles[i + 0] = 0;
      triangles[i + 1] = vert + 1;
      triangles[i + 2] = vert + 2;
      vert++;
      i += 3;
    }

    // The closing triangle of the bottom fan joins the last ring vertex back to index 1.
    triangles[i + 0] = 0;
    triangles[i + 1] = vert + 1;
    triangles[i + 2] = 1;
    vert++;
    i += 3;
    // top cap
    while (vert < nbSides * 2) {
      triangles[i + 0] = vert + 2;
      triangles[i + 1] = vert + 1;
      triangles[i + 2] = nbVerticesCap;
      vert++;
      i += 3;
    }

    triangles[i + 0] = nbVerticesCap + 1;
    triangles[i + 1] = vert + 1;
    triangles[i + 2] = nbVerticesCap;
    vert++;
    i += 3;
    // The extra step moves vert to 2 * nbSides + 2, the first side vertex.
    vert++;

    // sides
    while (vert <= nTriangles) {
      // Each step covers the quad top k, bottom k, top k+1, bottom k+1 at vert to vert + 3 with
      // two triangles; in the example the last quad, at vert 72, reaches the seam pair at 74 and
      // 75.
      triangles[i + 0] = vert + 2;
      triangles[i + 1] = vert + 1;
      triangles[i + 2] = vert + 0;
      vert++;
      i += 3;

      triangles[i + 0] = vert + 1;
      triangles[i + 1] = vert + 2;
      triangles[i + 2] = vert + 0;
      vert++;
      i += 3;
    }

    mesh.vertices = vertices;
    mesh.normals = normales;
    mesh.uv = uvs;
    mesh.triangles = triangles;
    // Normals and UVs are supplied above, so only the bounds need recomputing.
    mesh.RecalculateBounds();
  }

  private Vector3[] CirclePoints(int pointsCount, float radius) {
    var points = new Vector3[pointsCount];

    for (var i = 0; i < pointsCount; i++) {
      var currentAngle = Mathf.Deg2Rad * (startAngle + i * arc / (pointsCount - 1));
      points[i] = new Vector3(
          radius * Mathf.Cos(currentAngle),
          radius * Mathf.Sin(currentAngle),
          0);
    }

    return points;
  }

  public void ResizeCircle(float innerRadius, float outterRadius) {
    Redraw();
  }

  public void ResizeCircle(float innerRadius, float outterRadius, float newArc) {
    arc = newArc;
    ResizeCircle(innerRadius, outterRadius);
  }
}
