using UnityEngine;
using UnityEngine.UI;

//
// samples the furniture
//
[RequireComponent(typeof(RawImage))]
[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(RectTransform))]
public class FurnitureSampler: MonoBehaviour
{
    /// <summary>
    /// Each access looks the component up again; none of the three is cached.
    /// </summary>
    Camera camera
    {
        get
        {
            return GetComponent<Camera>();
        }
    }
    RawImage image
    {
        get
        {
            return GetComponent<RawImage>();
        }
    }
    RectTransform rt
    {
        get
        {
            return (RectTransform)transform;
        }
    }

    Texture2D captureTexture;
    RenderTexture renderTexture;

    bool setup = false;

    void Start()
    {
        // The flag lets SampleFurniture call Start early so sampling works before Unity's Start
        // runs.
        if(!setup)
        {
            setup = true;

            // setup texture size
            captureTexture = new Texture2D((int)rt.sizeDelta.x, (int)rt.sizeDelta.y, TextureFormat.RGBA32, false);
            renderTexture = new RenderTexture((int)rt.sizeDelta.x, (int)rt.sizeDelta.y, 0);
            
            camera.targetTexture = renderTexture;
            camera.orthographic = true;
            camera.orthographicSize = 1.0f;
            camera.enabled = true;
            camera.nearClipPlane = -3; /// matching the furniture prefab for proper z rendering (if not enforced, this field will be set to 0 by default, eclipsing the furniture's children)
            camera.farClipPlane = 1000;
            image.texture = captureTexture;
            
            // Kept disabled so it draws only on the manual Render call below.
            camera.enabled = false;
            camera.gameObject.SetActive(true);
        }
    }

    // Update is slow, only sample when required
    public void SampleFurniture(FurnitureInstance furniture)
    {
        if(!setup)
        {
            Start();
        }

        camera.enabled = true;
        // instantiate a new instance and sample from it
        FurnitureInstance new_instance = Instantiate(furniture);
        new_instance.transform.SetParent(transform);
        new_instance.StopInteraction();

        // Disabling the copy's own behaviours keeps it from acting as a live furniture during the
        // one frame it exists.
        foreach (FurnitureInstance instance in new_instance.GetComponents<FurnitureInstance>()) // prevent lock up in this camera
        {
            instance.enabled = false;
        }
        // remove changes to sorting order, to prevent lock-up'd values
        foreach (AutoSortZ zsort in new_instance.GetComponents<AutoSortZ>())
        {
            zsort.enabled = false;
        }

        // set the render images back into mid's position in sampler
        new_instance.transform.localPosition = new Vector3(0,0, 0);

        camera.Render();
        // ReadPixels reads the active render texture, so it must be set before reading and cleared
        // afterwards.
        RenderTexture.active = renderTexture;
        captureTexture.ReadPixels(
            new Rect(0, 0, renderTexture.width, renderTexture.height),
            0,
            0);
        captureTexture.Apply();
        RenderTexture.active = null;
        camera.enabled = false;

        // remove the instance
        Destroy(new_instance.gameObject);
    }
}
