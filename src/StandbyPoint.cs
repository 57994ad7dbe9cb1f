/*
 * A placement spot that holds at most one HumanPresenter and can be reserved in advance for one
 * human. SetHuman refuses to seat anyone while the spot is occupied or reserved for someone else;
 * on success it clears the reservation and turns the human to the point's direction, which
 * UpdatePointDirection derives from the transform's facing. Occupancy and reservation are kept
 * separately: removing a human leaves any reservation, and deleting a reservation leaves the
 * human.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StandbyPoint : MonoBehaviour {
	private enum HumanDirection {
		Default,
		FrontRight,
		FrontLeft,
		BackRight,
		BackLeft
	}

	[SerializeField]
	private Transform _point;

	[SerializeField]
	private HumanDirection _pointDirection;

	/// <summary>
	/// Serialized, so a human can already be assigned in the inspector.
	/// </summary>
	[SerializeField]
	private HumanPresenter _human;
	private HumanPresenter _reservedHuman;

	public bool ContainHuman() {
		return _human != null;
	}

	public bool ContainHuman( HumanPresenter human ) {
		return _human == human;
	}

	public void SetHuman( HumanPresenter human ) {
		if( _human != null ) {
			throw new ArgumentException();
		}
		if( _reservedHuman != null && _reservedHuman != human ) {
			throw new ArgumentException();
		}
		// Falls back to this object's transform when no explicit point was set.
		if( _point == null ) {
			_point = transform;
		}
		_human = human;
		// Seating consumes the reservation, whether or not one existed for this human.
		_reservedHuman = null;
		UpdateHumanOrientation( _human, _pointDirection );
	}

	public HumanPresenter RemoveHuman() {
		var human = _human;
		_human = null;
		return human;
	}

	/// <summary>
	/// Returns false and changes nothing when a different human, or nobody, is seated.
	/// </summary>
	public bool RemoveHuman( HumanPresenter human ) {
		if( _human == human ) {
			_human = null;
			return true;
		}
		return false;
	}

	// Reservation

	public bool IsReserved() {
		return _reservedHuman != null;
	}

	public bool HasHuman() {
		return _human != null;
	}

	/// <summary>
	/// With no reservation, IsReserved(null) returns true.
	/// </summary>
	public bool IsReserved( HumanPresenter human ) {
		return _reservedHuman == human;
	}

	public bool CanBeReserved( HumanPresenter human ) {
		return _reservedHuman == null || _reservedHuman == human;
	}

	/// <summary>
	/// Throws whenever any reservation already exists, even one for the same human.
	/// </summary>
	public void ReserveForHuman( HumanPresenter human ) {
		if( _reservedHuman != null ) {
			throw new ArgumentException();
		}
		_reservedHuman = human;
	}

	public HumanPresenter DeleteReserve() {
		var reservedHuman = _reservedHuman;
		_reservedHuman = null;
		return reservedHuman;
	}

	public bool DeleteReserve( HumanPresenter human ) {
		if( _reservedHuman == human ) {
			_reservedHuman = null;
			return true;
		}
		return false;
	}

	public void SetHumanOrientation( HumanPresenter human ) {
		UpdateHumanOrientation( human, _pointDirection );
	}

	public void UpdatePointDirection() {
		// The facing is measured against the diagonal (1,0,1) and signed by forward.z, where
		// Mathf.Sign(0) is 1. Example: forward (0,0,1) gives 45 and BackLeft, while forward
		// (0,0,-1) gives 135 signed to -135 and FrontRight. An angle of exactly -180 matches no
		// branch, so the previous direction is kept.
		var forwardDefaul = new Vector3( 1,0,1 );
		var angle = Vector3.Angle( transform.forward, forwardDefaul );
		angle *= Mathf.Sign( transform.forward.z );

		if( ( angle > -180f ) && ( ( angle <= -90f ) ) ) {
			_pointDirection = HumanDirection.FrontRight;
		}
		else if( ( angle >  -90f ) && ( angle <= 0f ) ) {
			_pointDirection = HumanDirection.BackRight;
		}
		else if( ( angle >  0f ) && ( angle <= 90f ) ) {
			_pointDirection = HumanDirection.BackLeft;
		}
		else if( ( angle >  90f ) && ( angle <= 180f ) ) {
			_pointDirection = HumanDirection.FrontLeft;
		}
	}
	
	private void UpdateHumanOrientation( HumanPresenter human, HumanDirection direction ) {
		// Default matches no case, so the zero value of Orientation is applied.
		var orientation = new HumanUtilities.Orientation();
		switch( direction ) {
			case HumanDirection.BackLeft:
				orientation = HumanUtilities.Orientation.LeftBack;
			break;
			case HumanDirection.BackRight:
				orientation = HumanUtilities.Orientation.RightBack;
			break;
			case HumanDirection.FrontLeft:
				orientation = HumanUtilities.Orientation.LeftFront;
			break;
			case HumanDirection.FrontRight:
				orientation = HumanUtilities.Orientation.RightFront;
			break;
		}
		human.Orientation.Set( orientation, true );
	}
}
