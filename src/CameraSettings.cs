/*
 * Shifts parallax layers by depth. In LateUpdate each layer moves by a share of the camera's
 * movement since the last frame, set by its z between orthoZero and orthoBack. SkipParallax and
 * SetPrev reset that baseline after jumps. UpdateParallax instead places layers absolutely from
 * layerOrigins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraSettings : MonoBehaviour
{
    [SerializeField] public float orthoZero;
    [SerializeField] public float orthoFront = -10, orthoBack = 30;
    [SerializeField] public float xScaling = 1, yScaling =1;
	public bool disabled;

    public List<Transform> layers = new List<Transform>();
    public List<Vector3> layerOrigins = new List<Vector3>();

    public static float defaultOrtho;
    Vector3 prevCamPos;

    // Start is called before the first frame update
    void Start()
    {
        defaultOrtho = Camera.main.orthographicSize;
        // With orthoZero 0 and orthoFront -10, the camera sits at z -10.
        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y,orthoFront-orthoZero);

        SetCamZoom(defaultOrtho);
        prevCamPos = Camera.main.transform.position;
    }

    /// <summary>
    /// Matches SceneManager.sceneLoaded and unsubscribes itself, so it moves the player to
    /// startingFrame's center once per subscription.
    /// </summary>
    void TestFrame(Scene s, LoadSceneMode m) //test only
    {
        Vector2 pos = GameObject.Find("startingFrame").GetComponent<ScreenBox>().center;
        GetComponent<CameraMovement>().player.transform.position = new Vector3(pos.x, pos.y, GetComponent<CameraMovement>().player.transform.position.z);
        SceneManager.sceneLoaded -= TestFrame;
    }

    public static void SetCamZoom(float oSize)
    {
        Camera.main.orthographicSize = oSize;
    }

    void LateUpdate()
    {
        OrthoParallax();
        prevCamPos = Camera.main.transform.position;
    }

    public void OrthoParallax()
    {
        if (disabled) return;
        Vector3 movement = (Camera.main.transform.position - prevCamPos);
        Vector3 movementWZ = new Vector3(movement.x, movement.y, 0);
        for (int i = 0; i < layers.Count; i++)
        {
            if (!layers[i]) continue;
            // With orthoZero 0 and orthoBack 30, a layer at z 15 gets 0.5 and moves half as far as
            // the camera. At z 30 it moves with the camera; at a negative z it moves the opposite
            // way.
            float percent = (layers[i].position.z - orthoZero) / (orthoBack - orthoZero);

			layers[i].position += Vector3.Scale(movementWZ, new Vector2(percent * xScaling, percent * yScaling));
        }
    }

    public void SkipParallax()
    {
        prevCamPos = Camera.main.transform.position;
    }
	public void SetPrev(Vector3 pos)
	{
		prevCamPos = pos;
	}

    public void UpdateParallax()
    {
        // Needs an origin at each layer's index; SetGlobal's origins have z zero, so each layer
        // keeps its own z.
        for (int i = 0; i < layers.Count; i++)
        {
            Vector3 camPos = Vector3.Scale(Camera.main.transform.position, new Vector3(1, 1, 0));
            float percent =  (layers[i].position.z - orthoZero) / (orthoBack - orthoZero);

			Vector3 cameraMovement = new Vector3(camPos.x * percent * xScaling, camPos.y * percent * yScaling, layers[i].position.z);
            layers[i].position = cameraMovement + layerOrigins[i];
        }
    }
}
