/*
 * Scrolls texture offsets on this object's Renderer by Speed times the fixed time step on each
 * FixedUpdate. It moves the main texture when TextureNames is empty, and otherwise each named
 * texture property. With Speed (0.5, 0) and a 0.02 s step, offsets move 0.01 per step, or 0.5 per
 * second.
 */
using System.Collections.Generic;

namespace Toolbox.Rendering
{
	using UnityEngine;

	public class Panner : MonoBehaviour 
	{
		public Vector2 Speed = Vector2.zero;
		public List<string> TextureNames = new List<string>();

		protected virtual void Start()
		{
			if(gameObject.GetComponent<Renderer>()==null)
			{
				Logger.Warning.Log(this, "No Renderer component on object '" + gameObject + "'. Panner will be useless.");
			}
		}

		protected virtual void FixedUpdate() 
		{

			var r = gameObject.GetComponent<Renderer>();
			if(r!=null)
			{
				// Renderer.material gives this renderer its own material instance, so the
				// scrolling does not change the shared asset.
				Material currentMaterial = r.material;
				if(currentMaterial!=null)
				{
					if (TextureNames.Count == 0)
					{
						currentMaterial.mainTextureOffset += Time.fixedDeltaTime * Speed;
					}
					else
					{
						for (int i=0; i<TextureNames.Count; i++)
						{
							currentMaterial.SetTextureOffset(TextureNames[i], currentMaterial.GetTextureOffset(TextureNames[i]) + Time.fixedDeltaTime * Speed);
						}
					}
				}
			}
		}
	}
}
