/*
 * Replaces the attachments of named Spine skeleton slots with sprites. Attach builds a region
 * attachment from each configured sprite through an ItemAttachmentLoader using the Sprites/Default
 * shader, and assigns it to the slot found by name on the sibling SkeletonRenderer. It runs in
 * Start when attachOnStart is set, and again on the next Update after updateAttachment is switched
 * on, which then clears the flag.
 */
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

public class ItemAttacher : MonoBehaviour {
	[Serializable]
	public class SlotAttachment {
		[SpineSlot("", "", false)]
		public string slot;
		public Sprite sprite;
	}

	public bool attachOnStart = true;
	public bool keepLoaderInMemory = true;
	public bool updateAttachment;

	public SlotAttachment[] slotAttachments;

	private ItemAttachmentLoader loader;
	private Spine.RegionAttachment attachment;

	private void Start() {
		if( this.attachOnStart )
			this.Attach();
	}

	public void Attach() {
		var skeletonRenderer = this.GetComponent<SkeletonRenderer>();

		foreach( var slotAttachment in this.slotAttachments ) {
			loader = new ItemAttachmentLoader( slotAttachment.sprite, Shader.Find( "Sprites/Default" ) );
			attachment = loader.NewRegionAttachment( null, slotAttachment.sprite.name, string.Empty );
			skeletonRenderer.skeleton.FindSlot( slotAttachment.slot ).Attachment = attachment;
			// The field holds only the most recent loader; with keepLoaderInMemory off, that
			// reference is dropped after each slot.
			if( !this.keepLoaderInMemory )
				loader = null;
		}
	}

	private void Update() {
		if( this.updateAttachment ) {
			this.Attach();
			this.updateAttachment = false;
		}
	}
}
