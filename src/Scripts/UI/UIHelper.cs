/*
 * Maps a world position to a canvas point measured from the canvas centre.
 */
using UnityEngine;

public static class UIHelper
{
	// 해당 world 좌표가 canvas에서 어디에 위치하는지 2D 좌표로 돌려줍니다. 
	public static Vector2 WorldToCanvas(Canvas canvas, Vector3 world_position, Camera camera = null)
	{
		if (camera == null) 
		{
			camera = CameraController._sharedInstance.GetComponent<Camera>();
		}

		Vector3 viewport_position = camera.WorldToViewportPoint(world_position);
		RectTransform canvas_rect = canvas.GetComponent<RectTransform>();

 		// The viewport value (0 to 1) is scaled by canvas size and shifted by half. On an 800-wide
 		// canvas, x 0.25 gives 200-400 = -200.
 		return new Vector2((viewport_position.x * canvas_rect.sizeDelta.x)-(canvas_rect.sizeDelta.x * 0.5f),
		                   (viewport_position.y * canvas_rect.sizeDelta.y)-(canvas_rect.sizeDelta.y * 0.5f));
	}
}
