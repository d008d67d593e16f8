/*
 * Sets RenderSettings.ambientLight from ambientLightColor, also in edit mode, whenever it changes;
 * the null starting value forces the first copy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AmbientLight : MonoBehaviour
{
    public Color ambientLightColor;

	private Color? _ambientLight;
	
	private void Update()
	{
		if (_ambientLight != ambientLightColor)
		{
		    _ambientLight = ambientLightColor;
            RenderSettings.ambientLight = ambientLightColor;
		}
	}
}
