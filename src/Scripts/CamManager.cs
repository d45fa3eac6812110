/*
 * Toggles the camera between a free mode driven by the CAM component and a first-person mode
 * attached to the player's FPS child, flipping on each C key press.
 */
using UnityEngine;

public class CamManager : MonoBehaviour
{
    public CAM cam_script;
    public Transform fps_pos;
    public bool inside = false;
    public float FieldOfViewTarget = 50f;
    public float FOVInside = 60;

    void Start()
    {
        fps_pos = GameObject.FindGameObjectWithTag("Player").transform.Find("FPS");
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.C)) {
            ChangeView ();
        }
    }

    public void ChangeView()
    {
        inside = !inside;

        if (!inside){
            GetComponent<Camera>().fieldOfView = FieldOfViewTarget;
            cam_script.enabled = true;
            // Unparenting keeps the camera at its current world position rather than returning it
            // somewhere.
            transform.parent = null;
        }else{
            GetComponent<Camera>().fieldOfView = FOVInside;
            cam_script.enabled = false;
            transform.parent = fps_pos;
            // Zeroing the local pose after parenting snaps the camera onto the FPS point.
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
        }
    }
}
