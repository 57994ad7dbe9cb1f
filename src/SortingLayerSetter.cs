/*
 * On Start, writes SortingLayerName and OrderInLayer to the Renderer on ComponentObject's
 * GameObject. It falls back to this object's own Renderer when ComponentObject is unset or has no
 * Renderer.
 */
using UnityEngine; 

public class SortingLayerSetter : MonoBehaviour
{
	public int OrderInLayer;
	public Component ComponentObject;
	public string SortingLayerName = string.Empty;

	void Start()
	{
		if (ComponentObject != null &&
		    ComponentObject.GetComponent<Renderer>() != null)
		{
			ComponentObject.GetComponent<Renderer>().sortingLayerName = SortingLayerName;
			ComponentObject.GetComponent<Renderer>().sortingOrder = OrderInLayer;
		}
		else
		{
			gameObject.GetComponent<Renderer>().sortingLayerName = SortingLayerName; 
			gameObject.GetComponent<Renderer>().sortingOrder = OrderInLayer;
		}
	}
}
