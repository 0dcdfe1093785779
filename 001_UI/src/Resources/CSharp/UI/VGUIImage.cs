/*
 * Sets a material on the Renderer found on this object or, failing that, on its children, and
 * caches the lookup in imageRenderer so later calls skip the search.
 */
using UnityEngine;

[System.Serializable]
public class VGUIImage : VGUIElement {

	private Renderer imageRenderer;


	private void findRenderer()
	{
		if(imageRenderer != null)		// already got it, lets skip
			return;

		imageRenderer = this.GetComponent(typeof(Renderer)) as Renderer;

		if(imageRenderer == null)
			imageRenderer = this.GetComponentInChildren(typeof(Renderer)) as Renderer;

		if(imageRenderer == null)
			Debug.LogError("VGUIImage does not have Renderer! " + name);
	}

	public virtual void setMaterial(Material to)
	{
		findRenderer();
		imageRenderer.material = to;
	}
}
