using UnityEngine;

[System.Serializable]
public class VGUIImage : VGUIElement {

	private Renderer imageRendered;


	private void findRenderer()
	{
		if(imageRendered != null)		// already got it, lets skip
			return;

		imageRendered = this.GetComponent(typeof(Renderer)) as Renderer;

		if(imageRendered == null)
			imageRendered = this.GetComponentInChildren(typeof(Renderer)) as Renderer;

		if(imageRendered == null)
			Debug.LogError("VGUIImage does not have Renderer! " + name);
	}

	public virtual void setMaterial(Material to)
	{
		findRenderer();
		imageRendered.material = to;
	}
}
