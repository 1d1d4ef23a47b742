/*
 * Builds an axis-aligned cube of edge size centred on the local origin and writes it into the mesh
 * that Start creates for meshFilter. Each face gets its own four vertices, 24 in all, so every
 * corner carries that face's normal and UV. The vertex, normal and UV arrays list the faces in the
 * same order, and the triangle list indexes them in blocks of four. OnValidate rebuilds after
 * inspector edits.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class CubeDrawer : MonoBehaviour {
	[SerializeField]
	private float startAngle;
	[SerializeField]
	private MeshFilter meshFilter;

	[SerializeField]
	private float size = 1;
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

	private void OnValidate() {
		Redraw();
	}

	private void Redraw() {
		// OnValidate can fire before Start has created the mesh, so nothing is built until then.
		if (mesh == null) {
			return;
		}
		var width = size;
		var height = size;
		var length = size;
		// p0 to p3 are the bottom corners and p4 to p7 the top ones, each coordinate half of size
		// from the centre, so size 1 puts the corners at ±0.5.
		Vector3 p0 = new Vector3(-width * 0.5f, -height * 0.5f, length * 0.5f);
		Vector3 p1 = new Vector3(width * 0.5f, -height * 0.5f, length * 0.5f);
		Vector3 p2 = new Vector3(width * 0.5f, -height * 0.5f, -length * 0.5f);
		Vector3 p3 = new Vector3(-width * 0.5f, -height * 0.5f, -length * 0.5f);
		Vector3 p4 = new Vector3(-width * 0.5f, height * 0.5f, length * 0.5f);
		Vector3 p5 = new Vector3(width * 0.5f, height * 0.5f, length * 0.5f);
		Vector3 p6 = new Vector3(width * 0.5f, height * 0.5f, -length * 0.5f);
		Vector3 p7 = new Vector3(-width * 0.5f, height * 0.5f, -length * 0.5f);

		Vector3[] vertices = new Vector3[] {
			p0, p1, p2, p3, // Bottom
			p7, p4, p0, p3, // Left
			p4, p5, p1, p0, // Front
			p6, p7, p3, p2, // Back
			p5, p6, p2, p1, // Right
			p7, p6, p5, p4, // Top
		};

		Vector3 up = Vector3.up;
		Vector3 down = Vector3.down;
		Vector3 forward = Vector3.forward;
		Vector3 back = Vector3.back;
		Vector3 left = Vector3.left;
		Vector3 right = Vector3.right;

		Vector3[] normales = new Vector3[] {
			down, down, down, down,
			left, left, left, left,
			forward, forward, forward, forward,
			back, back, back, back,
			right, right, right, right,
			up, up, up, up,
		};

		Vector2 _00 = new Vector2(0f, 0f);
		Vector2 _10 = new Vector2(1f, 0f);
		Vector2 _01 = new Vector2(0f, 1f);
		Vector2 _11 = new Vector2(1f, 1f);


		// Every face maps its four corners in the same order to the UV corners (1,1), (0,1),
		// (0,0), (1,0), so each face shows the whole texture.
		Vector2[] uvs = new Vector2[]
		{
			_11, _01, _00,_10,
			_11, _01, _00,_10,
			_11, _01, _00,_10,
			_11, _01, _00,_10,
			_11, _01, _00,_10,
			_11, _01, _00,_10,
		};

		// Each face at base index b is split into triangles (b+3, b+1, b) and (b+3, b+2, b+1),
		// which share the diagonal from b+1 to b+3.
		int[] triangles = new int[]
		{
		    3, 1, 0,
			3, 2, 1,
			7, 5, 4,
			7, 6, 5,
			11, 9, 8,
			11, 10, 9,
			15, 13, 12,
			15, 14, 13,
			19, 17, 16,
			19, 18, 17,
			23, 21, 20,
			23, 22, 21
		};

		mesh.vertices = vertices;
		mesh.normals = normales;
		mesh.uv = uvs;
		mesh.triangles = triangles;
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
