/*
 * Fits an orthographic camera to the screen. On screens wider than the reference aspect, the size
 * stays at baseCameraSize. On narrower screens the size grows so the reference width stays
 * visible. It runs in edit mode, one frame after Start and then every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class UICameraScaler: MonoBehaviour
{
	public float baseCameraSize = 8;
	public Camera targetCamera;
	public Vector2Int screenReferenceSize;

	void Reset()
	{
		targetCamera = GetComponent<Camera>();
	}

	IEnumerator Start()
	{
		yield return true;
		Update();
	}

	void Update()
	{
		if (screenReferenceSize.x <= 0 || screenReferenceSize.y <= 0)
			return;
		float ratio = Screen.width * 1.0f / Screen.height;
		float referenceRatio = screenReferenceSize.x * 1.0f / screenReferenceSize.y;
		if (referenceRatio < ratio)
		{
			targetCamera.orthographicSize = baseCameraSize;
			return;
		}
		// For example, a 16:9 reference (1.78) on a 4:3 screen (1.33) turns size 8 into 8 × 1.78 /
		// 1.33 ≈ 10.7.
		targetCamera.orthographicSize = baseCameraSize * referenceRatio / ratio;
	}
}
