using UnityEngine;

/// <summary>
/// Conflict line.
/// 
/// Draws a bezier curve between two game objects to represent a conflict
/// between them
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class ConflictLine : MonoBehaviour
{	
	/// <summary>
	/// The class draws a quadratic Bezier from Subject to Target. It stays hidden and disabled
	/// until PointFromAt gives it both ends.
	/// </summary>
	public GameObject _lineEnd;
	public int	_linePoints;
	public Vector3 _midPointOffset;
	public float	_maxX;
	
	public GameObject Subject
	{
		get { return _subject; }
	}
	
	public GameObject Target
	{
		get { return _target; }
	}
	
	private Vector3 _subjectPos;
	private Vector3 _targetPos;
	private GameObject _subject;
	private GameObject _target;
	
	private LineRenderer _lineRenderer;
	
	void Awake()
	{
		_lineRenderer = GetComponent<LineRenderer>();
		_lineRenderer.enabled = false;
		if (_lineEnd != null) _lineEnd.SetActiveRecursively(false);
		// The component is disabled so Update never runs before PointFromAt has set _subject and
		// _target.
		this.enabled = false;
	}		
	
	/// <summary>
	/// Update the position of points depedent on the positions of the subject/target
	/// </summary>
	void Update()
	{
		lock(this)
		{
			// Points are rebuilt only when either end has moved since SetPoints last cached the
			// positions.
			if (_subjectPos != _subject.transform.position || _targetPos != _target.transform.position)
			{
				SetPoints();
			}
		}
	}
	
	/// <summary>
	/// Draw the line between From and At
	/// </summary>
	public void PointFromAt(GameObject subject, GameObject target)
	{
		lock(this)
		{
			_subject = subject;
			_target= target;
			
			SetPoints();
			
			_lineRenderer.enabled = true;
			if (_lineEnd != null) _lineEnd.SetActiveRecursively(true);
			this.enabled = true;
		}
	}
	
	/// <summary>
	/// Disable drawing
	/// </summary>
	public void Clear()
	{
		lock(this)
		{
			_lineRenderer.enabled = false;
			if (_lineEnd != null) _lineEnd.SetActiveRecursively(false);
			// The component is disabled before the ends are nulled, so Update cannot read a null
			// subject.
			this.enabled = false;
			
			_subject = null;
			_target = null;
		}
	}
	
	/// <summary>
	/// Set the points in the lineRenderer
	/// </summary>
	public void SetPoints()
	{
		_subjectPos = _subject.transform.position;
		_targetPos = _target.transform.position;
		
		Vector3 p0 = _subjectPos;
		Vector3 p2 = _targetPos;
		
		// Mathf.Lerp clamps t to 0..1, so the offset runs from -_midPointOffset when the ends
		// share x to +_midPointOffset once the x gap reaches _maxX. At half of _maxX the offset is
		// zero.
		Vector3 offset = _midPointOffset * Mathf.Lerp(-1, 1, Mathf.Abs(p0.x-p2.x)/_maxX);
		
		// Mirroring x keeps the bend on the same side whichever end is further left.
		if (p0.x > p2.x) {offset = new Vector3(-1*offset.x, offset.y, offset.z);}
				
		// This works out to (p0 + p2) / 2 + offset, the control point. The curve bends toward it
		// but does not pass through it.
		Vector3 p1 = p0-new Vector3((p0.x-p2.x)/2, (p0.y-p2.y)/2, (p0.z-p2.z)/2) + offset;
		
		_lineRenderer.SetVertexCount(_linePoints);
		
		// 0 -> 1
		for (int i = 0, n = _linePoints; i < n; i++)
		{
			// t runs from 0 to 1 inclusive, so the first and last vertices sit exactly on the two
			// ends. This needs _linePoints of at least 2.
			float t = i/(float)(n-1);
			Vector3 BCoord = (1-t)*(1-t)*p0 + 2*(1-t)*t*p1 + t*t*p2;
			_lineRenderer.SetPosition(i, BCoord);
			
			if (i == n-1 && _lineEnd != null)
			{
				_lineEnd.transform.position = BCoord;
			}
		}
	}
}
