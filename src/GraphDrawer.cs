using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraphDrawer : MonoBehaviour {
	#region Public Variables
	[SerializeField] float _lineWidth = 2;
	[SerializeField] bool _showGraph = false;
	[SerializeField] Color _lineColor = Color.white;
	[SerializeField] Color _dotLabelColor = Color.white;
	[SerializeField] RectTransform _area = null;
	[SerializeField] List<float> _dotValues = null;
	[SerializeField] Vector2 _dotLabelSize;
	[SerializeField] Vector2 _dividerCount;
	[SerializeField] bool _showDotLabels = false;
	#endregion
	#region Private Variables
	MeshRenderer _renderer = null;
	MeshFilter _filter = null;
	Mesh _mesh = null;
	List<Vector3> _points = null;
	List<Vector3> _vertices = null;
	List<Color> _colors = null;
	List<int> _triangles = null;
	#region Labels
	GameObject _dotLabelHolder = null;
	List<Text> _dotLabels = null;
	List<float> _workingDotValues = null;
	#endregion
	#endregion

	#region Standard Methods
	void Update () {
		// Ensure this object is visible.
		if (_showGraph) {
			// Ensure mesh renderer is enabled.
			if (_renderer) {
				_renderer.enabled = true;
			}
			// The mesh and labels are rebuilt every frame while the graph is shown.
			RepaintGraph ();
		}
		else {
			// Ensure mesh renderer is disabled.
			if (_renderer) {
				_renderer.enabled = false;
			}
			HideDotLabels ();
		}
	}
	#endregion
	#region Graph Logic
	// Redraw the lines.
	void RepaintGraph () {
		// Make sure we are reliant on our mesh renderer.
		// If we don't have one, add one.
		if (!_renderer) {
			// One-time setup. The material is created only when the renderer is first found.
			_renderer = gameObject.GetComponent<MeshRenderer> ();
			if (!_renderer) {
				_renderer = gameObject.AddComponent<MeshRenderer> ();
			}
			// Mesh render is a 3D mesh, disable 3D support.
			_renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			_renderer.receiveShadows = false;
			_renderer.useLightProbes = false;
			_renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			// Set the material of this mesh renderer to a simple default material.
			_renderer.material = new Material (Shader.Find ("Sprites/Default"));
		}
		// Make sure we are reliant on our mesh filter.
		// If we don't have one, add one.
		if (!_filter) {
			_filter = gameObject.GetComponent<MeshFilter> ();
			if (!_filter) {
				_filter = gameObject.AddComponent<MeshFilter> ();
			}
			// Build a new mesh for our filter.
			_mesh = new Mesh ();
			// Set our mesh to our filter.
			_filter.mesh = _mesh;
		}
		// Clear the existing mesh of all exiting data.
		_mesh.Clear ();
		// Get the bounds of our canvas.
		Rect areaRect = _area.rect;
		// If we don't have an instance of points, create one.
		if (_points == null) {
			_points = new List<Vector3> ();
		}
		// UpdatePoints only appends, so the list must be emptied first.
		_points.Clear ();
		// Append points from our data.
		UpdatePoints (areaRect);
		// If we don't have an instance of vertices, create one.
		if (_vertices == null) {
			_vertices = new List<Vector3> ();
		}
		_vertices.Clear ();
		// If we don't have an instance of colors, create one.
		if (_colors == null) {
			_colors = new List<Color> ();
		}
		_colors.Clear ();
		// If we don't have an instance of triangles, create one.
		if (_triangles == null) {
			_triangles = new List<int> ();
		}
		_triangles.Clear ();
		// Generate line geometry from points.
		for (int i = 0; i < _points.Count - 1; i++) {
			// Info about this line.
			Vector3 a = _points [i], b = _points [i + 1];
			// Calculate line direction.
			Vector3 dir = ( Quaternion.Euler (0f, 0f, 90f) * ( b - a ) ).normalized;
			// Calculate the corners of the quad segment.
			Vector3 aUp = a + ( dir * ( _lineWidth / 2f ) );
			Vector3 aDn = a + ( dir * ( _lineWidth / -2f ) );
			Vector3 bUp = b + ( dir * ( _lineWidth / 2f ) );
			Vector3 bDn = b + ( dir * ( _lineWidth / -2f ) );
			// Append vertices for quad.
			if (i == 0) {
				// We're working with the first two points, just place them.
				_vertices.Add (aUp);
				_vertices.Add (aDn);
			}
			else {
				// Find the intersection of both lines and move or points to it.
				Vector3 vpoint = (aUp + _vertices[i * 2]) / 2f;
				// Mitre the joint: intersect the previous segment's upper edge (stretched by 1.5)
				// with this segment's upper edge, running back from bUp. Index i*2 is the shared
				// point's upper vertex, left by the previous segment. If they don't meet, the
				// midpoint of the two corners is used.
				if (!LineLineIntersection (out vpoint, _vertices [i * 2 - 2], ((_vertices [i * 2] - _vertices [i * 2 - 2]) * 1.5f), bUp, ((aUp - bUp) * 1.5f))) {
					vpoint = (aUp + _vertices [i * 2]) / 2f;
				}
				_vertices [i * 2] = vpoint;
				vpoint = (aDn + _vertices[i * 2 + 1]) / 2f;
				// Same mitre for the lower edge, which uses the odd indices.
				if (!LineLineIntersection (out vpoint, _vertices [i * 2 - 1], ((_vertices [i * 2 + 1] - _vertices [i * 2 - 1]) * 1.5f), bDn, ((aDn - bDn) * 1.5f))) {
					vpoint = (aDn + _vertices [i * 2 + 1]) / 2f;
				}
				_vertices [i * 2 + 1] = vpoint;
			}
			// Add triangle end points.
			_vertices.Add (bUp);
			_vertices.Add (bDn);
			// Add the quad.
			_triangles.Add ((i * 2) + 1);
			_triangles.Add ((i * 2) + 0);
			_triangles.Add ((i * 2) + 2);
			_triangles.Add ((i * 2) + 1);
			_triangles.Add ((i * 2) + 2);
			_triangles.Add ((i * 2) + 3);
			// Add colors.
			if (i == 0) {
				_colors.Add (_lineColor);
				_colors.Add (_lineColor);
			}
			_colors.Add (_lineColor);
			_colors.Add (_lineColor);
		}
		// Update labels.
		RepaintLabels (areaRect);
		// Apply data to our mesh.
		_mesh.SetVertices (_vertices);
		// Set the vertices before the triangles, so that the indices are checked against the new
		// vertex count after Clear.
		_mesh.triangles = _triangles.ToArray ();
		_mesh.colors = _colors.ToArray ();
		// Make the mesh more efficent.
		_mesh.Optimize ();
		// Update bounds and normal vectors.
		_mesh.RecalculateBounds ();
		_mesh.RecalculateNormals ();
		// Apply mesh to object.
		_filter.mesh = _mesh;
	}
	// Hide any and all dot labels.
	void HideDotLabels () {
		if (_dotLabels != null) {
			for (int i = 0; i < _dotLabels.Count; i++) {
				if (_dotLabels [i] != null) {
					_dotLabels [i].gameObject.SetActive (false);
				}
			}
		}
	}
	// Updates labels ensuring they are attached to dots and positioned correctly.
	void RepaintLabels (Rect areaRect) {
		// First hide all labels.
		HideDotLabels ();
		// Ensure that we want to show labels.
		if (_showDotLabels) {
			// Create/Attach label holder.
			if (!_dotLabelHolder) {
				// Look the holder up by name first, so an existing one is reused and not
				// duplicated.
				Transform search = gameObject.transform.Find ("_dotLabelHolder");
				if (search == null) {
					_dotLabelHolder = new GameObject ("_dotLabelHolder");
					_dotLabelHolder.transform.SetParent (gameObject.transform);
					RectTransform rt = _dotLabelHolder.AddComponent<RectTransform> ();
					rt.localPosition = Vector3.zero;
					rt.localScale = Vector3.one;
				}
				else {
					_dotLabelHolder = search.gameObject;
				}
			}
			// Create instance of dot label text list.
			if (_dotLabels == null) {
				_dotLabels = new List<Text> ();
			}
			// Attempt to use any already created labels.
			if (_dotLabels.Count == 0 || !_dotLabels [0]) {
				_dotLabels.Clear ();
				_dotLabels.AddRange (_dotLabelHolder.GetComponentsInChildren<Text> ());
			}
			// Position our dotlabels to correct locations in the game view.
			Vector3 position = new Vector3 (areaRect.xMin, areaRect.yMin, -4f);
			Vector3 dist = new Vector3 ((areaRect.xMax - areaRect.xMin) / (_dividerCount.x + 1), 0, 0);
			// Labels past _points.Count stay hidden by the earlier HideDotLabels call.
			for (int i = 0; i < _points.Count; i++) {
				// Ensure there is enough labels.  If not, create new ones.
				if (_dotLabels.Count < i + 1) {
					GameObject newLabel = new GameObject (string.Format ("Label{0}", i));
					newLabel.transform.SetParent (_dotLabelHolder.transform);
					_dotLabels.Add (newLabel.AddComponent<Text> ());
				}
				// Set new label text.
				_dotLabels [i].text = string.Format ("${0:F0}", _workingDotValues [i]);
				_dotLabels [i].alignment = TextAnchor.MiddleCenter;
				_dotLabels [i].color = _dotLabelColor;
				_dotLabels [i].rectTransform.localScale = Vector3.one;
				_dotLabels [i].rectTransform.anchorMin = new Vector2 (0.5f, 0.5f);
				_dotLabels [i].rectTransform.anchorMax = new Vector2 (0.5f, 0.5f);
				_dotLabels [i].rectTransform.sizeDelta = _dotLabelSize;
				// Position label at the same vertical spot as the node this label will be displaying.
				position.y = _points [i].y;
				// Offset the vertical position of the label based on how the label relates to the graph lines.
				float dheightPrev = 0;
				float dheightNext = 0;
				dheightPrev = i > 0 ? (_workingDotValues [i - 1] - _workingDotValues [i]) : 0;
				dheightNext = i < _workingDotValues.Count - 1 ? (_workingDotValues [i + 1] - _workingDotValues [i]) : 0;
				float heightMul = _lineWidth / 2f;
				// A label goes above the line at a peak, or where the line starts to fall from a
				// flat or first point. Otherwise it goes below.
				bool inverted = (dheightPrev < 0 && dheightNext < 0) || (dheightPrev == 0 && dheightNext < 0);
				heightMul *= inverted ? 1 : -1;
				// The offset is lineWidth squared over 2. With a width of 2 that is 2 units, and
				// with a width of 4 it is 8.
				position.y += _lineWidth * heightMul;
				// Update label position.
				_dotLabels[i].rectTransform.localPosition = position + (dist * (i + 1));
				_dotLabels [i].resizeTextForBestFit = true;
				// Ensure label is visible.
				_dotLabels [i].gameObject.SetActive (true);
			}
		}
	}
	#endregion
	#region Maths
	// Find the intersection point of 2 3D lines confrom to the same plane.
	public static bool LineLineIntersection (out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2) {
		intersection = Vector3.zero;
		Vector3 lineVec3 = linePoint2 - linePoint1;
		Vector3 crossVec1and2 = Vector3.Cross(lineVec1, lineVec2);
		Vector3 crossVec3and2 = Vector3.Cross(lineVec3, lineVec2);
		float planarFactor = Vector3.Dot(lineVec3, crossVec1and2);
		// Lines must be coplanar.
		if(planarFactor >= 0.00001f || planarFactor <= -0.00001f) {
			return false;
		}
		// Parallel or collinear segments give a zero cross product. This divides 0 by 0 and gives
		// NaN, and both range tests then fail, so the caller falls back to the midpoint.
		float s = Vector3.Dot(crossVec3and2, crossVec1and2) / crossVec1and2.sqrMagnitude;
		// s in [0,1] keeps the hit within lineVec1, which the caller has already stretched by 1.5.
		if (s >= 0.0 && s <= 1.0) {
			intersection = linePoint1 + (lineVec1 * s);
			return true;
	     }
		else {
			return false;
		}
	}
	// Rough equivalent of Arduino map function.
	// Maps the value from on range to another.
	// See: https://www.arduino.cc/reference/en/language/functions/math/map/
	float MapValue (float min1, float max1, float min2, float max2, float value) {
		// When max1 equals min1, for example when all values are equal, the middle of the target
		// range is used.
		if (max1 == min1) {
			return (min2 + max2) / 2f;
		}
		return min2 + (value - min1) / (max1 - min1) * (max2 - min2);
	}
	#endregion
	#region Misc
	// Append points from our datapoints to our working point list.
	void UpdatePoints (Rect areaRect) {
		// Calculate distance between horizontal dots.
		float xDist = (areaRect.xMax - areaRect.xMin) / (_dividerCount.x + 1);
		float yDist = (areaRect.yMax - areaRect.yMin) / (_dividerCount.y + 1);
		// Our vector 3 to hold our point data.
		Vector3 vec;
		// Get the maximum number of datapoints we can display at a time based on input vars.
		int startIndex = _dotValues.Count - (int)_dividerCount.x;
		startIndex = startIndex < 0 ? 0 : startIndex;
		// Ensure our working datapoints buffer is initialized.
		if (_workingDotValues == null) {
			_workingDotValues = new List<float> ();
		}
		_workingDotValues.Clear ();
		// Populate working datapoints buffer.
		for (int i = _dotValues.Count - 1; i >= startIndex; i--) {
			_workingDotValues.Add (_dotValues [i]);
		}
		// Get maximum and minimum data values.
		float min, max;
		// This needs at least one value and _dividerCount.x of 1 or more. Otherwise the buffer is
		// empty and no points are added.
		if (_workingDotValues.Count == 0) {
			return;
		}
		min = max = _workingDotValues [0];
		for (int i = 0; i < _workingDotValues.Count; i++) {
			if (_workingDotValues [i] < min) {
				min = _workingDotValues [i];
			}
			if (_workingDotValues [i] > max) {
				max = _workingDotValues [i];
			}
		}
		for (int i = 0; i < _workingDotValues.Count; i++) {
			// Calculate horizontal position factoring distance between dots and dot index.
			vec = Vector3.zero;
			vec.x = areaRect.xMin + (xDist * (i + 1));
			// Calculate vertical position.
			vec.y = MapValue (min, max, areaRect.yMin + (yDist / 2), areaRect.yMax - (yDist / 2), _workingDotValues[i]);
			// Add a point to our points list.
			_points.Add (vec);
		}
	}
	#endregion
}
