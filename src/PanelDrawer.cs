/*
 * Builds a thick ring-slice mesh and can trace a matching PolygonCollider2D outline. The slice
 * sweeps arc degrees from startAngle between radiusIn and radiusOut and is extruded by thickness
 * along z; the point counts on each rim scale with arc. Start creates the mesh. Init, ResizePanel,
 * ResizeCircle and inspector edits (through OnValidate, once the mesh exists) rebuild it via
 * RedrawPanel, which also regenerates the collider when configurateCollider is set.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;


[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class PanelDrawer : MonoBehaviour
{
	/// <summary>
	/// Angle in degrees where both rims begin.
	/// </summary>
	[SerializeField]
	private float startAngle;

	[SerializeField]
	private float radiusIn = 1;

	[SerializeField]
	private float radiusOut = 10;

	[SerializeField]
	private int segmentsIn = 4;

	[SerializeField]
	private int segmentsOut = 8;

	/// <summary>
	/// Sweep in degrees. Init sets it to end minus start, so Init(30, 120) gives 90.
	/// </summary>
	[SerializeField]
	private float arc = 215;

	[SerializeField]
	private float thickness = 1;

	[SerializeField]
	private PolygonCollider2D polygonCollider;

	[SerializeField]
	private bool configurateCollider;

	/// <summary>
	/// mesh is created by Start, or lazily by RedrawPanel; until then, OnValidate skips redrawing.
	/// </summary>
	private MeshFilter meshFilter;
	private Mesh mesh;

	private void Start()
	{
		meshFilter = GetComponent<MeshFilter>();
		mesh = new Mesh
		{
			name = "View Mesh"
		};
		meshFilter.mesh = mesh;

		RedrawPanel();
	}

	public void Init(float startingAngle, float endingAngle)
	{
		startAngle = startingAngle;

		arc = endingAngle - startAngle;
		RedrawPanel();
	}

	private void OnValidate()
	{
		if (mesh == null)
			return;

		RedrawPanel();
	}

	private void RedrawPanel()
	{
		// Scales each rim's point count to the arc. Inner: 4 × 215 / 360 + 1.49 ≈ 3.88, which
		// rounds to 4 points. Outer: 8 × 215 / 360 + 1.49 ≈ 6.27, which rounds to 6.
		var segments1 = Mathf.RoundToInt(segmentsIn * arc / 360 + 1.49f);
		var segments2 = Mathf.RoundToInt(segmentsOut * arc / 360 + 1.49f);
		Vector3[] vertices1 = CirclePoints(segments1, radiusIn, 0);
		Vector3[] vertices2 = CirclePoints(segments2, radiusOut, 0);

		Vector3[] vertices3 = CirclePoints(segments1, radiusIn, thickness);
		Vector3[] vertices4 = CirclePoints(segments2, radiusOut, thickness);

		// Layout: inner front, outer front, inner back and outer back rims; then a second copy of
		// all four for the side walls; then 8 end-point copies for the caps. Separate copies keep
		// RecalculateNormals from blending normals across the sharp edges.
		Vector3[] vertices = new Vector3[4*(segments1+ segments2) + 8];
		vertices1.CopyTo(vertices, 0);
		vertices2.CopyTo(vertices, segments1);
		vertices3.CopyTo(vertices, segments1+ segments2);
		vertices4.CopyTo(vertices, 2 * segments1 + segments2);

		vertices1.CopyTo(vertices, 2 * segments1 + 2 * segments2);
		vertices2.CopyTo(vertices, 3 * segments1 + 2 * segments2);
		vertices3.CopyTo(vertices, 3 * segments1 + 3 * segments2);
		vertices4.CopyTo(vertices, 4 * segments1 + 3 * segments2);

		// The first four copies are the start-angle corners and the last four are the end-angle
		// corners, so each cap gets its own vertices.
		vertices[4 * (segments1 + segments2) + 0] = vertices[0 + 0];
		vertices[4 * (segments1 + segments2) + 1] = vertices[segments1];
		vertices[4 * (segments1 + segments2) + 2] = vertices[segments1 + segments2];
		vertices[4 * (segments1 + segments2) + 3] = vertices[2 * segments1 + segments2];

		vertices[4 * (segments1 + segments2) + 4] = vertices[segments1 + segments2 - 1];
		vertices[4 * (segments1 + segments2) + 5] = vertices[segments1 - 1];
		vertices[4 * (segments1 + segments2) + 6] = vertices[2 * segments1 + 2 * segments2 - 1];
		vertices[4 * (segments1 + segments2) + 7] = vertices[2 * segments1 + segments2 - 1];

		var number = 4 * (segments1 + segments2) - 4; //don't miss last 2 sides (top, bottom)
		// Each flat face needs s1 + s2 − 2 triangles, the inner wall 2(s1 − 1), the outer wall
		// 2(s2 − 1) and the caps 4, which adds up to 4(s1 + s2) − 4.
		int[] triangles = new int[number * 3];

		int k = 0;
		int s = 0;
		int t = 0;
		var segments = segments1 + segments2;
		// Zips the two rims together. Each step adds one triangle and advances whichever rim lags
		// in fractional progress, with ties advancing the outer rim. With 4 inner and 6 outer
		// points, k / 3 is compared against s / 5 until both reach their ends.
		for (; t < segments1 + segments2 - 2; t++)
		{
			if ((float)k / (segments1 - 1) >= (float)s / (segments2 - 1))
			{
				triangles[3 * t + 1] = k;
				triangles[3 * t + 0] = s + segments1;
				triangles[3 * t + 2] = s + 1 + segments1;
				s++;
			} else
			{
				triangles[3 * t + 1] = k;
				triangles[3 * t + 0] = s + segments1;
				triangles[3 * t + 2] = k + 1;
				k++;
			}
		}

		k = 0;
		s = 0;
		t = 0;
		// Repeats the same strip for the back rims, offset by segments. The first two indices are
		// swapped, which reverses the winding so the back face points the other way.
		for (; t < segments1 + segments2 - 2; t++)
		{
			if ((float)k / (segments1 - 1) >= (float)s / (segments2 - 1))
			{
				triangles[3 * (t + segments - 2) + 0] = segments + k;
				triangles[3 * (t + segments - 2) + 1] = segments + s + segments1;
				triangles[3 * (t + segments - 2) + 2] = segments + s + 1 + segments1;
				s++;
			} else
			{
				triangles[3 * (t + segments - 2) + 0] = segments + k;
				triangles[3 * (t + segments - 2) + 1] = segments + s + segments1;
				triangles[3 * (t + segments - 2) + 2] = segments + k + 1;
				k++;
			}
		}

		//sides
		for (int j = 0; j < segments1 - 1; j++)
		{
			// Inner wall: one quad per inner step, built from the duplicated front and back inner
			// rims.
			triangles[6 * (segments - 2 + j) + 0] = 2 * segments + j + 1;
			triangles[6 * (segments - 2 + j) + 1] = 2 * segments + j + 0;
			triangles[6 * (segments - 2 + j) + 2] = 2 * segments + segments + j;
			triangles[6 * (segments - 2 + j) + 3] = 2 * segments + segments + j;
			triangles[6 * (segments - 2 + j) + 4] = 2 * segments + segments + j + 1;
			triangles[6 * (segments - 2 + j) + 5] = 2 * segments + j + 1;
		}

		//sides
		for (int j = 0; j < segments2 - 1; j++)
		{
			// Outer wall quads come from the duplicated outer rims and are stored after the inner
			// wall's 2(s1 − 1) triangles.
			triangles[6 * (segments + segments1 - 3 + j) + 0] = 2 * segments + segments1 + j;
			triangles[6 * (segments + segments1 - 3 + j) + 1] = 2 * segments + segments1 + j + 1;
			triangles[6 * (segments + segments1 - 3 + j) + 2] = 2 * segments + segments1 + segments + j;
			triangles[6 * (segments + segments1 - 3 + j) + 3] = 2 * segments + segments1 + segments + j + 1;
			triangles[6 * (segments + segments1 - 3 + j) + 4] = 2 * segments + segments1 + segments + j;
			triangles[6 * (segments + segments1 - 3 + j) + 5] = 2 * segments + segments1 + j + 1;
		}

		// Caps close the two cut ends only for a partial ring. At 360 degrees or more, these last
		// 12 indices stay 0, forming degenerate triangles that draw nothing.
		if (arc < 360)
		{
			int shift = vertices.Length;
			triangles[3 * number - 12] = shift - 8;
			triangles[3 * number - 11] = shift - 7;
			triangles[3 * number - 10] = shift - 6;
			triangles[3 * number - 9] = shift - 6;
			triangles[3 * number - 8] = shift - 7;
			triangles[3 * number - 7] = shift - 5;
			triangles[3 * number - 6] = shift - 4;
			triangles[3 * number - 5] = shift - 3;
			triangles[3 * number - 4] = shift - 2;
			triangles[3 * number - 3] = shift - 2;
			triangles[3 * number - 2] = shift - 3;
			triangles[3 * number - 1] = shift - 1;
		}

		// Creates the mesh here when a rebuild is requested before Start has run.
		if (mesh == null)
		{
			meshFilter = GetComponent<MeshFilter>();
			mesh = new Mesh
			{
				name = "View Mesh"
			};
			meshFilter.mesh = mesh;
		}

		mesh.Clear();

		mesh.vertices = vertices;
		mesh.triangles = triangles;

		mesh.RecalculateNormals();
		mesh.RecalculateTangents();

		if (configurateCollider)
		{
			GenerateCollider();
		}
	}

	/// <summary>
	/// Spaces points evenly from startAngle to startAngle + arc, with both ends included. Four
	/// points over 215 degrees from 0 lie at 0, about 71.7, about 143.3 and 215.
	/// </summary>
	private Vector3[] CirclePoints(int pointsCount, float radius, float z)
	{
		Vector3[] points = new Vector3[pointsCount];
		for (int i = 0; i < pointsCount; i++)
		{
			float angle = Mathf.Deg2Rad * (startAngle + i * arc / (pointsCount - 1));
			points[i] = new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), z);
		}
		return points;
	}

	public float GetInnerRadius()
	{
		return radiusIn;
	}

	/// <summary>
	/// Changes both radii, keeps the current arc and rebuilds.
	/// </summary>
	public void ResizePanel(float innerRadius, float outterRadius)
	{

		radiusIn = innerRadius;
		radiusOut = outterRadius;
		RedrawPanel();
	}

	public void ResizeCircle(float innerRadius, float outterRadius, float newArc)
	{
		arc = newArc;
		ResizePanel(innerRadius, outterRadius);
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(transform.position, radiusIn);
		Gizmos.DrawWireSphere(transform.position, radiusOut);
	}

	/// <summary>
	/// Traces the outline from the current mesh's triangles, so RedrawPanel must have run first.
	/// </summary>
	public void GenerateCollider()
	{
		var triangles = mesh.triangles;
		var vertices = mesh.vertices;

		var links = new Dictionary<string, KeyValuePair<int, int>>();

		// Every triangle edge is keyed as an unordered "min:max" pair. An edge used by two
		// triangles cancels out, which leaves only the boundary edges, each kept in the direction
		// of its first use.
		for (var i = 0; i < triangles.Length; i += 3)
		{
			for (var j = 0; j < 3; j++)
			{
				var v1 = triangles[i + j];
				var v2 = triangles[i + (((j + 1) <= 2) ? (j + 1) : 0)];
				var key = Mathf.Min(v1, v2) + ":" + Mathf.Max(v1, v2);
				if (links.ContainsKey(key))
				{
					links.Remove(key);
				} else
				{
					links.Add(key, new KeyValuePair<int, int>(v1, v2));
				}
			}
		}

		// Maps each boundary edge's start vertex to its end vertex. If a vertex starts more than
		// one edge, only the first one is kept.
		var outline = new Dictionary<int, int>();

		foreach (var pair in links.Values)
		{
			if (!outline.ContainsKey(pair.Key))
			{
				outline.Add(pair.Key, pair.Value);
			}
		}

		polygonCollider.pathCount = 0;

		int startVertex = 0;
		int nextVertex = startVertex;
		int highestVertex = startVertex;

		var holePath = new List<Vector2>();
		// Follows the outline from vertex 0 until it returns to the start, and each closed loop
		// becomes one collider path.
		while (true)
		{
			holePath.Add(vertices[nextVertex]);

			nextVertex = outline[nextVertex];

			if (nextVertex > highestVertex)
			{
				highestVertex = nextVertex;
			}
			if (nextVertex == startVertex)
			{
				polygonCollider.pathCount += 1;

				polygonCollider.SetPath(polygonCollider.pathCount - 1, holePath.ToArray());
				holePath.Clear();

				// The next loop starts one past the highest vertex visited so far. Tracing stops
				// when that vertex does not start any boundary edge.
				if (outline.ContainsKey(highestVertex + 1))
				{
					startVertex = highestVertex + 1;
					nextVertex = startVertex;
				} else
				{
					break;
				}
			}
		}
		// Removes repeated points from the collider's points array.
		polygonCollider.points = polygonCollider.points.Distinct<Vector2>().ToArray();
	}
}
