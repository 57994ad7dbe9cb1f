/*
 * Colours Spine skeleton slots from inspector-configured groups, where each SlotInfo lists slot
 * names and a palette of candidate colours. FillColorScheme lazily builds a name-to-colour map
 * with every listed slot starting at white, and each successful Repaint records the colour it
 * applied. RepaintAllWithCurrentColorScheme can therefore reapply the last colours, while the
 * random repaints draw new colours from the palettes.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpineSlotRepaint : MonoBehaviour {
	[Serializable]
	public class SlotInfo {
		[SpineSlot("", "", false)]
		public string[] slots;
		public Color[] colors;
	}

	[SerializeField]
	private SlotInfo[] _slotInfos;

	private Dictionary<string, Color> _slotColorScheme;
	private SkeletonAnimation _animation;

	private SkeletonAnimation Animation {
		get {
			if( _animation == null ) {
				_animation = GetComponent<SkeletonAnimation>();
			}
			return _animation;
		}
	}

	private void Awake() {
		FillColorScheme();
	}

	public void RepaintAllWithCurrentColorScheme() {
		FillColorScheme();
		// Iterates a copy because Repaint writes into _slotColorScheme, and changing a dictionary
		// while enumerating it throws.
		var savedSchemeCopy = new Dictionary<string, Color>( _slotColorScheme );
		foreach( var pair in savedSchemeCopy ) {
			Repaint( pair.Key, pair.Value );
		}
	}

	public void RepaintAll() {
		FillColorScheme();
		for( int i = 0; i < _slotInfos.Length; i++ ) {
			// One colour is drawn per group from its first slot's palette, so every slot in a
			// group gets the same colour; each group needs at least one slot.
			var color = GetRandomColorForSlot( _slotInfos[ i ].slots[ 0 ] );
			for( int j = 0; j < _slotInfos[ i ].slots.Length; j++ ) {
				Repaint( _slotInfos[ i ].slots[ j ], color );
			}
		}
	}

	public void Repaint( string slotName ) {
		FillColorScheme();
		var color = GetRandomColorForSlot( slotName );
		Repaint( slotName, color );
	}

	public void Repaint( string slotName, Color color ) {
		FillColorScheme();
		// Takes the first slot whose string form contains slotName, so a name that is a substring
		// of another slot's name can match that slot; if nothing matches, the scheme is left
		// untouched.
		var slot = Animation.Skeleton.Slots.Find( ( s ) => { return s.ToString().Contains( slotName ); } );
		if( slot != null ) {
			slot.R = color.r;
			slot.G = color.g;
			slot.B = color.b;
			slot.A = color.a;
			UpdateSlotColorInScheme( slotName, color );
		}
	}

	private void FillColorScheme() {
		if( _slotColorScheme == null ) {
			_slotColorScheme = new Dictionary<string, Color>();
			for( int i = 0; i < _slotInfos.Length; i++ ) {
				for( int j = 0; j < _slotInfos[ i ].slots.Length; j++ ) {
					// Dictionary.Add throws if the same slot name is listed twice across groups.
					_slotColorScheme.Add( _slotInfos[ i ].slots[ j ], Color.white );
				}
			}
		}
	}

	private void UpdateSlotColorInScheme( string slot, Color color ) {
		if( !_slotColorScheme.ContainsKey( slot ) ) {
			_slotColorScheme.Add( slot, color );
		}
		else {
			_slotColorScheme[ slot ] = color;
		}
	}

	private Color GetRandomColorForSlot( string slotName ) {
		var color = Color.white;
		for( int i = 0; i < _slotInfos.Length; i++ ) {
			if( _slotInfos[ i ].slots.Contains( slotName ) ) {
				// Integer Random.Range excludes its maximum, so with 3 colours the index is 0, 1
				// or 2. A slot found in no group stays white.
				color = _slotInfos[ i ].colors[ UnityEngine.Random.Range( 0, _slotInfos[ i ].colors.Length ) ];
				break;
			}
		}
		return color;
	}
}
