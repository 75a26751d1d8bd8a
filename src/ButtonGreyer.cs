/*
 * Greys out a set of renderers, either through a TextMeshPro colour or through a material shader
 * property. Each one's own colour is remembered on its first grey-out so it can be restored later.
 * The collider on this object can also be disabled, so the button can't be clicked while grey.
 */
using UnityEngine;

public class ButtonGreyer : MonoBehaviour {

	[System.Serializable]
	public class GreyOutRenderer {
		public enum Type {
			normal,
			TextMeshPro
		}
		public Type type;
		public Renderer renderer;
		public string shaderParameter = "_Color";
		public Color greyColor = Color.grey;
		[System.NonSerialized]
		public Color normalColor;
		[System.NonSerialized]
		public bool hasNormalColor;
	}

	Collider coll;

	public GreyOutRenderer[] outSettings;

	public void SetGrey(bool greyOut, bool setClickableState = true)
	{
		foreach (var render in outSettings) {
			
			// Returning here ends the whole call: later entries are not restored, and the collider
			// step is skipped as well.
			if (!greyOut && !render.hasNormalColor)
			{
				// No need to revert to normal color when normal color has not been registered
				return;
			}

			if(render.type == GreyOutRenderer.Type.TextMeshPro)
			{
				TMPro.TextMeshPro textMesh = render.renderer.GetComponent<TMPro.TextMeshPro> (); 
				if(greyOut && !render.hasNormalColor)
				{
					render.normalColor = textMesh.color;
					render.hasNormalColor = true;
				}
				
				textMesh.color = greyOut ? render.greyColor : render.normalColor;
			}
			else
			{
				// Register normal color when grey out is true for the first time
				if(greyOut && !render.hasNormalColor)
				{
					render.normalColor = render.renderer.material.GetColor(render.shaderParameter);
					render.hasNormalColor = true;
				}
				
				render.renderer.material.SetColor(render.shaderParameter, greyOut ? render.greyColor : render.normalColor);
			}

		}

		if(setClickableState)
		{
			// The collider is looked up on the first call that changes the clickable state and is
			// cached after that.
			if(!coll)
			{
				coll = GetComponent<Collider>();
			}
			coll.enabled = !greyOut;
		}
	}

}
