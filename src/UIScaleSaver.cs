/*
 * Keeps the object's world scale at targetScale while parent scaling changes.
 */
using UnityEngine;

public class UIScaleSaver : MonoBehaviour 
{
	public Vector3 targetScale = Vector3.one;
	
	public int framesPerRefresh = 1;

	public void Update(  )
	{
        if (Time.frameCount % framesPerRefresh == 0)
        {
    		// Only the x axis is used as the ratio. For example, with a parent scale of 2 and a
    		// local scale of 1, the lossy scale is 2, so the local scale becomes targetScale ×
    		// 0.5.
    		transform.localScale = targetScale * transform.localScale.x / transform.lossyScale.x;
        }
	}
}
