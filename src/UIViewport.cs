/*
 * Each LateUpdate, fits this camera's viewport to the screen rectangle between two world-space
 * corners seen through a source camera, and scales the orthographic size by that rectangle's
 * height.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	
	public Camera sourceCamera;
	public Transform topLeft, bottomRight;
	public float fullSize = 1f;
	

	Camera mCam;
	
	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width,
			                     (tl.y - br.y) / Screen.height);
			
			// With fullSize 1, a rectangle half the screen tall gives size 0.5.
			float size = fullSize * rect.height;
			
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
