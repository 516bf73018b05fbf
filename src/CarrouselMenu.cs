/*
 * A looping carousel of KGUI children laid out along one axis and centered on the selected child.
 * Each child has a logical offset in _positions (0 for the selected one, multiples of
 * _distanceStep for the rest) and a step index in _indexes. Dragging shifts every offset through
 * Scroll; Sort then wraps offsets past ±_limit to the opposite end, CheckSelectedIndex picks the
 * child nearest zero, and UpdateChilds turns offsets into position, scale, alpha and visibility.
 * Releasing a drag starts Momentum, which decays and hands off to Snap, and Snap scrolls until the
 * target sits at zero. Taps on the right or left half of the collider area snap to the next or
 * previous child, wrapping at the ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

public class CarrouselMenu : KGUI
{
	public enum ScrollOrientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public enum ScrollStyle
	{
		Linear = 0,
		Round = 1,
	}

	//Variable for Publics Inspector
	[SerializeField]
	private Vector2 _colliderSize = Help.TargetScreenSize;
	[SerializeField]
	private float _distanceStep = 100;
	[SerializeField]
	private ScrollOrientation _scrollOrientation;

	#region Public Variables

	/// <summary>
	/// Each momentum frame reduces the remaining impulse by the distance moved times this factor,
	/// so larger values stop sooner.
	/// </summary>
	public float MomentumForce = 4f;
	public float SnapPerSecond = 100f;
	public float TapSwitchSpeed = 500f;
	/// <summary>
	/// Momentum hands over to snapping once the per-frame move is smaller than this, and Snap lands
	/// exactly once the remaining offset is within it.
	/// </summary>
	public float DeadZone = 1.0f;

	public ScrollStyle Style;
	public float ScaleStep = 0.1f;
	/// <summary>
	/// Squared and multiplied by the scale offset in UpdateChilds to fade children as they move
	/// from the center.
	/// </summary>
	public float ScaleToAlpha = 3f;
	public float MaxScale = 1.0f;
	public bool TapEnabled = true;
	public bool UserInteractive = true;
	public float ChildsZMargin = 0.1f;
	public float ChildsZOffset;

	public event ListHandler SelectedChanged;
	#endregion

	#region Private Variables
	//Gestures
	private PanGesture _pan;
	private BoxCollider2D _rCollider;
	private BoxCollider2D _lCollider;

	protected List<KGUI> _childs = new List<KGUI>();
	protected List<float> _positions = new List<float>();
	protected List<int> _indexes = new List<int>();
	//checkers
	protected int _selectedIndex = 0;
	/// <summary>
	/// _max and _min hold the child indexes at the two ends of the loop; Sort wraps children onto
	/// these ends.
	/// </summary>
	private int _max;
	private int _min;
	/// <summary>
	/// Offset beyond which a child is wrapped to the other end; set by UpdateLimit from the child
	/// count.
	/// </summary>
	private float _limit;
	/// <summary>
	/// Handles of the running coroutines; Snap sets _snaping back to null when done, and taps only
	/// start a snap while it is null.
	/// </summary>
	private Coroutine _momentum;
	private Coroutine _snaping;
	#endregion


	#region Properties

	public Vector2 ColliderSize
	{
		get{return this._colliderSize;}
		set
		{
			this._colliderSize = value;
			this.UpdateCollider();
		}
	}
	public float ColliderZOffset
	{
		// Reads only the right collider; the setter keeps both colliders at the same z.
		get {return _rCollider.transform.localPosition.z;}
		set
		{
			_rCollider.transform.localPosition = new Vector3(_rCollider.transform.localPosition.x, _rCollider.transform.localPosition.y, value);
			_lCollider.transform.localPosition = new Vector3(_lCollider.transform.localPosition.x, _lCollider.transform.localPosition.y, value);
		}
	}
	
	public float DistanceStep
	{
		get{return this._distanceStep;}
		set
		{
			this._distanceStep = value;
			this.UpdateLimit();
			this.SetPositions();
		}
	}
	public ScrollOrientation Orientation
	{
		get{return this._scrollOrientation;}
		set
		{
			this._scrollOrientation = value;
			this.UpdateCollider();
		}
	}

	public KGUI Selected
	{
		get
		{
			// With no children there is no selection, so null is returned rather than indexing an
			// empty list.
			if (this._childs == null || this._childs.Count <= 0)
			{
				return null;
			}
			return this._childs[this._selectedIndex];
		}
	}

	public int SelectedId{get{return this._selectedIndex;}}
	#endregion

	public void SetSelection(int value)
	{
		// Any value may be passed; SetPositions resets an out-of-range index to 0, and
		// SelectedChanged is raised even when the index did not change.
		this._selectedIndex = value;
		this.UpdateLimit();
		this.SetPositions();
		this.Sort();
		this.UpdateChilds();
		if (SelectedChanged != null)
			SelectedChanged(Selected, _selectedIndex);
	}

	#region Array

	public int Count{get{return _childs.Count;}}
	public KGUI this[int i]{get{return _childs[i];}}

	#endregion

	#region Unity

	private void OnValidate()
	{
		// Runs when inspector values change and rebuilds the whole layout from the current
		// selection.
		this.UpdateLimit();
		this.SetPositions();
		this.Sort();
		this.UpdateChilds();
		this.UpdateCollider();
	}
	#endregion

	#region KGUI

	public override int Layer
	{
		get{return base.gameObject.layer;}
		set
		{
			base.gameObject.layer = value;
			// The tap colliders live on child objects, so they need the same layer to receive
			// touches with the carousel.
			this._rCollider.gameObject.layer = value;
			this._lCollider.gameObject.layer = value;
		}
	}
	#endregion

	#region Gestures

	protected virtual void Awake ()
	{
		// Two colliders split the area into halves (sized in UpdateCollider); each is moved 0.2
		// toward negative z.
		_rCollider = new GameObject("Right").AddComponent<BoxCollider2D>();
		_rCollider.transform.parent = this.transform;
		_rCollider.transform.Translate(0, 0, -0.2f);
		
		_lCollider = new GameObject("Left").AddComponent<BoxCollider2D>();
		_lCollider.transform.parent = this.transform;
		_lCollider.transform.Translate(0, 0, -0.2f);

		_pan = this.gameObject.AddComponent<PanGesture>();
		_pan.StateChanged += (sender, args) => 
		{
			if(!this.UserInteractive)
				return;
			// Only the component along the scroll axis is used, so cross-axis movement is ignored.
			var delta = Orientation == ScrollOrientation.Horizontal ? _pan.LocalDeltaPosition.x : _pan.LocalDeltaPosition.y;
			switch(args.State)
			{
			case Gesture.GestureState.Began:
				// A new touch stops any momentum or snap so the finger takes control immediately.
				if(this._momentum != null)
					this.StopCoroutine(this._momentum);
				if(this._snaping != null)
					this.StopCoroutine(this._snaping);
				break;
			case Gesture.GestureState.Changed:
				Scroll(CorrectDelta(delta));
				break;
			case Gesture.GestureState.Ended:
				if(this._momentum != null)
					this.StopCoroutine(this._momentum);
				if(this._snaping != null)
					this.StopCoroutine(this._snaping);
				// The last frame's delta is turned into a velocity; e.g. 10 units over 0.016 s
				// gives an impulse of 625 per second.
				this._momentum = this.StartCoroutine(Momentum(CorrectDelta(delta) / Time.deltaTime));
				break;
			default:
				break;
			}
		};

		TapGesture rTap = _rCollider.gameObject.AddComponent<TapGesture>();
		rTap.StateChanged += (sender, args) => 
		{
			if(!this.UserInteractive)
				return;
			if(this.TapEnabled && rTap.State == Gesture.GestureState.Ended && this._snaping == null)
			{
				// Right tap moves to the next child, wrapping from the last back to 0; it is
				// ignored while a snap is running.
				this._snaping = this.StartCoroutine(Snap(this._selectedIndex == this._childs.Count - 1 ? 0 : this._selectedIndex + 1, TapSwitchSpeed));
			}
		};

		TapGesture lTap = _lCollider.gameObject.AddComponent<TapGesture>();
		lTap.StateChanged += (sender, args) => 
		{
			if(!this.UserInteractive)
				return;
			if(this.TapEnabled && lTap.State == Gesture.GestureState.Ended && this._snaping == null)
			{
				// Left tap moves to the previous child, wrapping from 0 to the last.
				this._snaping = this.StartCoroutine(Snap(this._selectedIndex == 0 ? this._childs.Count - 1 : this._selectedIndex - 1, TapSwitchSpeed));
			}
		};
	}
	#endregion

	#region Extension
	public void Start ()
	{
		// Runs its layout once; JumpTo clears _isLoaded to force a rerun.
		if (this._isLoaded)
			return;
		if (Orientation == ScrollOrientation.Horizontal)
			_pan.ThresholdAxis = SimplePanGesture.Axis.OnlyX;
		else
			_pan.ThresholdAxis = SimplePanGesture.Axis.OnlyY;
		this.SetPositions();
		this.Sort();
		this.UpdateChilds();
		this.UpdateCollider();
		this._isLoaded = true;
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Adds the childs to the scroller.
	/// </summary>
	/// <param name="childs">Childs.</param>
	public void AddChilds (params KGUI[] childs)
	{
		for (int i = 0; i < childs.Length; i++)
		{
			this._childs.Add(childs[i]);
			childs[i].transform.parent = this.transform;
			// New children get the next offset and index after the last one; SetPositions below
			// recomputes both from the selection anyway.
			this._positions.Add(_positions.Count == 0 ? 0 : _positions[_positions.Count - 1] + _distanceStep);
			this._indexes.Add(_indexes.Count == 0 ? 0 : _indexes[_indexes.Count - 1] + 1);
		}
		this.UpdateLimit();
		this.SetPositions();
		this.Sort();
		this.UpdateChilds();		
	}

	/// <summary>
	/// Deletes all childs.
	/// </summary>
	public void Clear (bool destroyChilds = false, Transform newParent = null)
	{
		// Either destroys the children or hands them to newParent with scale and color reset to
		// undo the carousel's scaling and fading; _selectedIndex is left as is and is clamped by
		// SetPositions later.
		for(int i = 0; i < this._childs.Count; i++)
		{
			if(destroyChilds)
				Destroy(this._childs[i].gameObject);
			else
			{
				this._childs[i].transform.parent = newParent;
				this._childs[i].transform.localScale = new Vector3(1, 1, 1);
				this._childs[i].Color = Color.white;
			}
		}
		//Restart checkers
		this._childs.Clear();
		this._positions.Clear();
		this._indexes.Clear();
	}
	#endregion

	#region Private Methods


	public bool GetPositionOf(KGUI element, out float position)
	{
		for(int i = 0; i < this._childs.Count; i++)
		{
			if(this._childs[i] == element)
			{
				// World x of the carousel plus the child's current logical offset; returns false
				// and 0 when the child is absent.
				position = transform.position.x + _positions[i];
				return true;
			}
		}
		position = 0.0f;
		return false;
	}

	public bool GetPositionOf(int idx, out float position)
	{
		if(idx >= 0 && idx < _positions.Count)
		{
			position = transform.position.x + _positions[idx];
			return true;
		}
		position = 0.0f;
		return false;
	}

	private void UpdateCollider()
	{
		if (Orientation == ScrollOrientation.Horizontal)
		{
			// Each collider takes half the area; e.g. width 1000 gives two 500-wide boxes centered
			// at +250 and -250.
			var localSize = this._colliderSize.x * 0.5f;
			this._rCollider.offset = new Vector2(localSize * 0.5f, 0);
			this._rCollider.size = new Vector2(localSize, this._colliderSize.y);
			this._lCollider.offset = new Vector2(localSize * -0.5f, 0);
			this._lCollider.size = new Vector2(localSize, this._colliderSize.y);
		}
		else
		{
			var localSize = this._colliderSize.y * 0.5f;
			this._rCollider.offset = new Vector2(0, localSize * 0.5f);
			this._rCollider.size = new Vector2(this._colliderSize.x, localSize);
			this._lCollider.offset = new Vector2(0, localSize * -0.5f);
			this._lCollider.size = new Vector2(this._colliderSize.x, localSize);
		}
	}

	private void UpdateLimit()
	{
		// With 4 children and step 100: (RoundToInt(2) + 1) * 100 = 300, so offsets beyond ±300
		// get wrapped.
		this._limit = (Mathf.RoundToInt(this._childs.Count * 0.5f) + 1) * this._distanceStep;
	}

	/// <summary>
	/// Sets the positions of childs beetwen each other.
	/// </summary>
	protected virtual void SetPositions ()
	{
		// Child i is placed (i - selected) steps from the center, negated for vertical; e.g. 4
		// children, selected 1, step 100, horizontal give -100, 0, 100, 200. _min and _max are
		// reset to the first and last child.
		if(this._selectedIndex < 0 || this._selectedIndex >= this._childs.Count)
			this._selectedIndex = 0;
		this._min = 0;
		this._max = this._positions.Count - 1;
		
		for (int i = 0, idx = -this._selectedIndex; i < this._positions.Count; i++, idx = i - this._selectedIndex)
		{
			this._indexes[i] = idx;
			if (Orientation == ScrollOrientation.Horizontal)
			{
				this._positions[i] = idx * _distanceStep;
			}
			else
			{
				this._positions[i] = -idx * _distanceStep;
			}
		}
	}

	/// <summary>
	/// Sorts the childs and check for maximum and minimum positions.
	/// </summary>
	protected virtual void Sort()
	{
		// Walks inward from both ends for Count / 2 steps, wrapping indexes around the list. A
		// child below -_limit is moved one step past the current _max and becomes the new _max;
		// one above _limit is moved one step before _min and becomes the new _min. E.g. offsets
		// -350, -250, -150, -50 with limit 300: the first becomes -50 + 100 = 50.
		int minID = this._min;
		int maxID = this._max;

		for (int i = 0; i < this._positions.Count / 2;i++, minID++, maxID--)
		{
			//Set position min to inactive side.
			if(minID >= this._positions.Count) minID = 0;
			//Set position max to inactive side.
			if(maxID < 0) maxID = this._positions.Count - 1;

			if(this._positions[minID] < -this._limit)
			{
				this._positions[minID] = this._positions[this._max] + this._distanceStep;
				if(this._min == minID)
				{
					// If the moved child was the lowest one, scan again for the new lowest offset.
					for(int j = 0; j < _positions.Count; j++)
					{
						if(this._positions[j] < this._positions[this._min])
						{
							this._min = j;
						}
					}
				}
				this._max = minID;
			}
			if(this._positions[maxID] >  this._limit)
			{
				this._positions[maxID] = this._positions[this._min] - this._distanceStep;
				if(this._max == maxID)
				{
					// Same as above for the highest offset.
					for(int j = 0; j < _positions.Count; j++)
					{
						if(this._positions[j] > this._positions[this._max])
						{
							this._max = j;
						}
					}
				}
				this._min = maxID;
			}
		}
		for(int i = 0; i < this._indexes.Count; i++)
		{
			// Indexes are offsets rounded to whole steps; e.g. 180 / 100 gives 2. They feed the z
			// spacing in UpdateChilds.
			this._indexes[i] = System.Convert.ToInt32(Math.Round(this._positions[i] / DistanceStep));
		}
		this.CheckSelectedIndex();

	}

	protected void CheckSelectedIndex()
	{
		int previousIndex = _selectedIndex;
		// Picks the child with the smallest absolute offset; the strict comparison keeps the
		// current selection on ties.
		for(int i = 0; i < _positions.Count; i++)
		{
			//If center is closer
			if(Mathf.Abs(this._positions[i]) < Mathf.Abs(this._positions[this._selectedIndex])){
				this._selectedIndex = i;
			}
		}
		if(previousIndex != this._selectedIndex && SelectedChanged != null)
		{
			SelectedChanged(_childs[this._selectedIndex], _selectedIndex);
		}
	}

	/// <summary>
	/// Corrects the delta in entire scroll.
	/// </summary>
	/// <returns>The correct delta.</returns>
	/// <param name="delta">Delta.</param>
	protected virtual float CorrectDelta (float delta)
	{
		// Identity here; subclasses can override it to reshape drag and momentum deltas, which all
		// pass through it.
		return delta;
	}

	/// <summary>
	/// Updates the childs: positions, scale, and alpha.
	/// </summary>
	protected virtual void UpdateChilds ()
	{
		for (int i = 0; i < this._childs.Count; i++)
		{
			var element = _childs[i];
			// E.g. step 100, ScaleStep 0.1, offset 100: offset term 0.1, scale 0.9 * MaxScale, and
			// opacity 1 - 0.1 * 3² = 0.1 with ScaleToAlpha 3. An offset term above 1 gives scale
			// 0.
			var offset = Mathf.Abs(this._positions[i]) / DistanceStep * ScaleStep;
			var scale = (offset > 1 ? 0 : 1 - offset) * this.MaxScale;
			var visible = scale > 0;

			// In Round style the spacing shrinks with scale, so outer children are drawn closer to
			// the center.
			var pos = this._positions[i] * (this.Style == ScrollStyle.Round ? scale : 1);
			// Children more steps away from the selection get a larger z.
			float z = this.ChildsZMargin + Mathf.Abs(this._indexes[i] * this.ChildsZOffset);

			// A child is deactivated when its scale reaches 0 or it lies outside the collider
			// area; hidden children keep their last transform.
			visible = visible && IsPositionInside(pos);
			element.gameObject.SetActive(visible);
			
			if (visible)
			{
				element.transform.localPosition = Orientation == ScrollOrientation.Vertical ? new Vector3(0, pos, z) : new Vector3(pos, 0, z);
				element.transform.localScale = new Vector3(scale, scale, element.transform.localScale.z);
				var opacity = 1 - offset * Mathf.Pow(this.ScaleToAlpha, 2);
				element.Color = new Color(element.Color.r, element.Color.g, element.Color.b, opacity);
			}
		}
	}

	protected bool IsPositionInside(float pos)
	{
		if (Orientation == ScrollOrientation.Vertical)
		{
			// True while |pos| < (size + step) / 2; e.g. width 1000 and step 100 keep children
			// with |pos| under 550.
			return Mathf.Abs(pos) * 2 - DistanceStep < this.ColliderSize.y;
		}
		return Mathf.Abs(pos) * 2 - DistanceStep < this.ColliderSize.x;
	}

	/// <summary>
	/// Scroll by the given delta.
	/// </summary>
	/// <param name="delta">Delta.</param>
	protected void Scroll (float delta)
	{
		for (int i = 0; i < this._positions.Count; i++)
		{
			// Every offset moves by the same delta, then wrapping, selection and drawing are
			// updated.
			this._positions[i] += delta;
		}
		this.Sort();
		this.UpdateChilds();
	}

	private IEnumerator Momentum (float impulse)
	{
		// With no release speed, it snaps straight back to the current selection.
		if (impulse == 0f)
		{
			//Null momentum
			this._snaping = this.StartCoroutine(Snap(this._selectedIndex, SnapPerSecond));
		}
		if (impulse > 0)
		{
			while (impulse > 0)
			{
				// Each frame moves impulse * deltaTime; e.g. 625 at 0.016 s moves 10 and leaves
				// 625 - 10 * 4 = 585.
				var delta = CorrectDelta(impulse * Time.deltaTime);
				impulse -= delta * MomentumForce;
				this.Scroll(delta);
				yield return new WaitForEndOfFrame();
				// Checked after the frame yields; once the step falls below DeadZone, snapping
				// takes over and the loop ends.
				if (delta < DeadZone)
				{
					this._snaping = this.StartCoroutine(Snap(this._selectedIndex, SnapPerSecond));
					impulse = 0f;
				}
			}
		}
		else
		{
			while (impulse < 0f)
			{
				var delta = CorrectDelta(impulse * Time.deltaTime);
				impulse -= delta * MomentumForce;
				this.Scroll(delta);
				yield return new WaitForEndOfFrame();
				if (delta > -DeadZone)
				{
					this._snaping = this.StartCoroutine(Snap(this._selectedIndex, SnapPerSecond));
					impulse = 0f;
				}
			}
		}
		this._momentum = null;
	}

	/// <summary>
	/// Snap to the given element and time.
	/// </summary>
	/// <returns><c>If element was found</c>, <c>false</c> otherwise.</returns>
	public bool SnapTo (KGUI element, float time, Action callback = null)
	{
		for(int i = 0; i < this._childs.Count; i++)
		{
			if(this._childs[i] == element)
			{
				// Delegates to the index overload; the element is matched by reference.
				this.SnapTo(i, time, callback);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Snap to the given element index and time.
	/// </summary>
	public void SnapTo (int i, float time, Action callback = null)
	{
		// Speed is chosen so the move takes about the given time. A time of 0 gives infinite
		// speed, which lands at once. A snap still running is replaced.
		if(this._snaping != null)
			this.StopCoroutine(this._snaping);
		// E.g. an offset of 300 with time 0.5 gives 600 units per second.
		this._snaping = this.StartCoroutine(Snap(i, Mathf.Abs(this._positions[i]) / time, callback));
	}

	public void JumpTo(int i)
	{
		// Relayouts at once with no animation: SetSelection places the children, then Start runs
		// its full layout again.
		SetSelection(i);
		this._isLoaded = false;
		Start();
	}

	/// <summary>
	/// Snap to the given element index and speed.
	/// </summary>
	private IEnumerator Snap (int toElement, float speed, Action callback = null)
	{
		// Moves at a fixed speed until the target is within DeadZone or one frame's step, then lands
		// exactly on zero. The loop exits once the offset reaches 0.
		if (this._positions[toElement] > 0)
		{
			while (this._positions[toElement] > 0)
			{
				// At 600 units per second and 0.016 s per frame a step is 9.6; once 9.6 or less
				// remains, the last step scrolls exactly the remainder.
				if (this._positions[toElement] > Math.Max(DeadZone, speed * Time.deltaTime))
				{
					this.Scroll(-speed * Time.deltaTime);
				}
				else
				{
					this.Scroll(-this._positions[toElement]);
				}
				yield return null;
			}
		}
		else
		{
			while (this._positions[toElement] < 0)
			{
				if (this._positions[toElement] < -Math.Max(DeadZone, speed * Time.deltaTime))
				{
					this.Scroll(speed * Time.deltaTime);
				}
				else
				{
					this.Scroll(-this._positions[toElement]);
				}
				yield return null;
			}
		}
		// Cleared before the callback so taps and new snaps are allowed again.
		this._snaping = null;
		if(callback != null)
			callback();
	}
	#endregion

	#region Overrides
	/// <summary>
	/// Reports the collider area, not the extent of the children.
	/// </summary>
	public override Vector2 Size{get{return this._colliderSize;}}
	public override Color Color
	{
		get
		{
			return base.Color;
		}
		set
		{
			base.Color = value;
			for(int i = 0; i < this._childs.Count; i++)
			{
				// Only the alpha reaches the children; each child keeps its own RGB.
				this._childs[i].Color = new Color(this._childs[i].Color.r, this._childs[i].Color.g, this._childs[i].Color.b, value.a);
			}
		}
	}
	#endregion
}
