/*
 * Switches the ISpineOptimizable components under this object on or off to follow the camera
 * visibility reported by the required CameraVisionTest. It subscribes to the visibility event
 * while enabled and applies the current visibility at once on both enable and disable.
 */
using System;
using UnityEngine;

[RequireComponent( typeof( CameraVisionTest ) )]
public class SpineAnimationOptimizator : MonoBehaviour {
	private CameraVisionTest _visionTest;
	private ISpineOptimizable[] _optimizables;

	protected void Awake() {
		_visionTest = GetComponent<CameraVisionTest>();
	}

	protected void Start() {
		// Inactive children are included. Unity runs OnEnable before Start, so the first immediate
		// call in OnEnable finds this array null and returns, and children follow only from the
		// next visibility change or re-enable.
		_optimizables = GetComponentsInChildren<ISpineOptimizable>( true );
	}

	private void OnEnable() {
		if( _visionTest != null ) {
			_visionTest.OnObjectVisibilityChangedEvent += SetAnimationActivity;
			SetAnimationActivity( _visionTest.IsObjectInCamera );
		}
	}

	private void OnDisable() {
		if( _visionTest != null ) {
			_visionTest.OnObjectVisibilityChangedEvent -= SetAnimationActivity;
			SetAnimationActivity( _visionTest.IsObjectInCamera );
		}
	}

	private void SetAnimationActivity( bool active ) {
		if( _optimizables == null || _optimizables.Length == 0 ) {
			return;
		}

		for( int i = 0; i < _optimizables.Length; i++ ) {
			var animation = _optimizables[ i ] as UnityEngine.Object;
			// Skips Unity objects that are already destroyed (a non-null reference that Unity
			// reports as false); implementations that are not Unity objects are always updated.
			if( !object.ReferenceEquals( animation, null ) && !animation ) {
				continue;
			}
			_optimizables[ i ].Enabled = active;
		}
	}
}
