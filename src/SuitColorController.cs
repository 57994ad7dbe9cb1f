/*
 * Applies a human's suit colour scheme to Spine slots looked up through a SpineSkeletonSlotsCache.
 * Init uses the scheme saved on the human type's view, or a computed one from the static colour
 * holder when none is given. Repainting is allowed only for Common recognition, and a scheme that
 * was not saved before is written back to the view. As an ISpineOptimizable it repaints whenever
 * it is switched on while active, and Sync copies another controller's scheme and repaint
 * permission.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class SuitColorController : BehaviourPresenter<IHuman>, ISpineOptimizable {
	public Dictionary<string, Color> SuitColorScheme { get; private set; }

	private SkeletonAnimation _animation;
	private bool _canRepaint;
	private SpineSkeletonSlotsCache _slotsCache;

	private SkeletonAnimation Animation {
		get {
			if( _animation == null ) {
				_animation = GetComponent<SkeletonAnimation>();
			}
			return _animation;
		}
	}

	protected void Awake() {
		_slotsCache = new SpineSkeletonSlotsCache( Animation, false );
	}

	public override void Init( IHuman controller ) {
		var data = controller.Type.View.SuitColorScheme;
		// An empty stored scheme counts as unsaved, but being non-null it is still copied as is,
		// so that empty copy is what gets written back.
		var hadBeenSavedEarlier = data != null && data.Count > 0;
		Init( data );

		_canRepaint = controller.Type.Recognition == HumanCharacteristic.Recognition.Common;
		RepaintAll();

		if( _canRepaint && !hadBeenSavedEarlier ) {
			controller.Type.View.SuitColorScheme = SuitColorScheme;
		}
	}

	private void Init( IDictionary<string, Color> data ) {
		if( data != null ) {
			SuitColorScheme = new Dictionary<string, Color>( data );
		}
		else {
			// With no game controller the scheme is empty, and RepaintAll changes nothing.
			SuitColorScheme = Game.Controller == null ? new Dictionary<string, Color>() : 
										Game.Controller.StaticData.PeopleStaticData.ColorHolder.GetSuitColorSchemeCalculated( string.Empty );
		}
	}

	public void RepaintAll() {
		if( Animation == null || Animation.Skeleton == null ) {
			return;
		}
		if( !_canRepaint ){
			return;
		}
		foreach( var pair in SuitColorScheme ) {
			Repaint( pair.Key, pair.Value );
		}
	}

	private void Repaint( string slotName, Color color ) {
		var slot = _slotsCache.FetchSlot( slotName );
		if( slot != null ) {
			slot.R = color.r;
			slot.G = color.g;
			// Alpha is left unchanged.
			slot.B = color.b;
		}
	}

	/// <summary>
	/// The getter always reports enabled. Switching off does nothing, and switching on reapplies
	/// the colours, for example when the optimizer sees the object come into view.
	/// </summary>
	bool ISpineOptimizable.Enabled {
		get {
			return true;
		}
		set {
			if( gameObject.activeInHierarchy && enabled && value ) {
				RepaintAll();
			}
		}
	}

	/// <summary>
	/// Copies the scheme into a new dictionary without repainting; colours change only on the next
	/// RepaintAll. A null scheme on other falls back to the computed one.
	/// </summary>
	public void Sync( SuitColorController other ) {
		if( other != null ) {
			_canRepaint = other._canRepaint;
			Init( other.SuitColorScheme );
		}
	}

	private Color GetRandomColorForSlot( Color[] colors ) {
		if( colors == null || colors.Length == 0 ) {
			return Color.white;
		}
		return colors[ Random.Range( 0, colors.Length ) ];
	}
}
