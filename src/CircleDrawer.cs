/*
 * Builds a flat band over part of a ring in the local XY plane: an inner arc of radiusIn and an
 * outer arc of radiusOut, both spanning arc degrees from startAngle. Start creates the mesh and
 * hands it to meshFilter. Init, both ResizeCircle overloads and the Space key change the shared
 * fields and rebuild the whole mesh through RedrawCircle.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleDrawer : MonoBehaviour {
	[SerializeField] private float startAngle;
	[SerializeField] private MeshFilter meshFilter;

	[SerializeField] private float radiusIn = 1;
	[SerializeField] private float radiusOut = 10;
	[SerializeField] private int segmentsIn = 4;
	[SerializeField] private int segmentsOut = 8;
	[SerializeField] private float arc = 215;
	private Mesh mesh;

	private void Start() {
		mesh = new Mesh();
		mesh.name = "View Mesh";
		meshFilter.mesh = mesh;

		// Passing startAngle + arc keeps the serialized arc unchanged, since Init subtracts
		// startAngle again.
		Init(startAngle, startAngle + arc);
	}

	private void Update() {
		if (Input.GetKeyDown(KeyCode.Space)) {
			RedrawCircle();
		}
	}

	public void Init(float startingAngle, float endingAngle) {
		startAngle = startingAngle;
		arc = endingAngle - startAngle;
		RedrawCircle();
	}

	private void RedrawCircle() {
		// The point count per arc is roughly ceil(segments * arc / 360) spans plus one closing
		// endpoint: segmentsIn 4 with arc 215 gives 2.39 + 1.49, which rounds to 4 points, and
		// segmentsOut 8 gives 4.78 + 1.49, which rounds to 6.
		var nSegmentsIn = Mathf.RoundToInt(segmentsIn * arc / 360 + 1.49f);
		var nSegmentsOut = Mathf.RoundToInt(segmentsOut * arc / 360 + 1.49f);

		var pointsIn = CirclePoints(nSegmentsIn, radiusIn);
		var pointsOut = CirclePoints(nSegmentsOut, radiusOut);

		var points = new Vector3[nSegmentsIn + nSegmentsOut];
		pointsIn.CopyTo(points, 0);
		pointsOut.CopyTo(points, nSegmentsIn);


		// Zipping two rows of points into a strip takes one triangle per step along either row, so
		// the example above gives 4 + 6 - 2 = 8 triangles.
		var nTriangles = nSegmentsIn + nSegmentsOut - 2;
		var triangles = new int[nTriangles * 3];

		var pointInIndex = 0;
		var pointOutIndex = 0;
		for (var i = 0; i < nTriangles; i++) {
			var percentIn = pointInIndex / (float)(nSegmentsIn - 1);
			var percentOut = pointOutIndex / (float)(nSegmentsOut - 1);

			// Advancing whichever arc lags in its fraction of the sweep keeps triangles narrow
			// when the rows have different point counts; outer indices are offset by nSegmentsIn
			// because outer points follow the inner ones in points.
			if (percentIn >= percentOut) {
				triangles[3 * i + 1] = pointInIndex;
				triangles[3 * i + 0] = pointOutIndex + nSegmentsIn;
				triangles[3 * i + 2] = pointOutIndex + 1 + nSegmentsIn;

				pointOutIndex++;
			} else {
				triangles[3 * i + 1] = pointInIndex;
				triangles[3 * i + 0] = pointOutIndex + nSegmentsIn;
				triangles[3 * i + 2] = pointInIndex + 1;

				pointInIndex++;
			}
		}

		// Clearing first drops the old triangles, which could point past the end of a shorter new
		// vertex array.
		mesh.Clear();
		mesh.vertices = points;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
	}

	private Vector3[] CirclePoints(int pointsCount, float radius) {
		var points = new Vector3[pointsCount];

		for (var i = 0; i < pointsCount; i++) {
			// Points run from startAngle to startAngle + arc inclusive, so pointsCount points
			// split the arc into pointsCount - 1 equal steps.
			var currentAngle = Mathf.Deg2Rad * (startAngle + i * arc / (pointsCount - 1));
			points[i] = new Vector3(
				radius * Mathf.Cos(currentAngle),
				radius * Mathf.Sin(currentAngle),
				0);
		}

		return points;
	}

	public void ResizeCircle(float innerRadius, float outterRadius) {
		radiusIn = innerRadius;
		radiusOut = outterRadius;
		RedrawCircle();
	}

	public void ResizeCircle(float innerRadius, float outterRadius, float newArc) {
		arc = newArc;
		ResizeCircle(innerRadius, outterRadius);
	}

	private void OnDrawGizmos() {
		Gizmos.DrawWireSphere(transform.position, radiusIn);
		Gizmos.DrawWireSphere(transform.position, radiusOut);
	}
}
