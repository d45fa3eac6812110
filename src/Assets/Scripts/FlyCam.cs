/*
 * Flies the attached object as a free camera: the cursor's offset from screen center steers
 * rotation, W/A/S/D and R/F set a direction, and the scroll wheel changes speed, with movement
 * easing in and out.
 */
using UnityEngine;

public class FlyCam : MonoBehaviour
{

    public bool inverted;
    /// <summary>
    /// Ramp factor from 0 to 1 that scales speed.
    /// </summary>
    private float actSpeed = 0.0f;
    public float speed = 1.0f;
    public float sensitivity = 100.0f;
    public float acceleration = 0.1f;
    /// <summary>
    /// Kept after keys are released so the object glides to a stop.
    /// </summary>
    private Vector3 lastDir = new Vector3();

    void Start()
    {
        Cursor.visible = false;

    }

    void Update()
    {
        Vector3 euler = Input.mousePosition;
        euler.x /= Screen.width;
        euler.y /= Screen.height;
        euler -= new Vector3(0.5f, 0.5f, 0);
        // Squares the offset but keeps its sign, so 0.4 becomes 0.16 and -0.4 becomes -0.16, and
        // small offsets turn slowly.
        euler.x *= Mathf.Sign(euler.x) * euler.x;
        euler.y *= Mathf.Sign(euler.y) * euler.y;
        if (!inverted)
            euler.y = -euler.y;
        // With sensitivity 100, the cursor at the right edge (0.25 after squaring) aims 25 degrees
        // of yaw past the current angle; pitch gets half.
        euler *= sensitivity;
        euler.y *= 0.5f;
        euler = new Vector3(transform.eulerAngles.x + euler.y, transform.eulerAngles.y + euler.x, 0);
        Quaternion rot = transform.rotation;
        rot = Quaternion.Slerp(rot, Quaternion.Euler(euler), 0.1f);
        transform.rotation = rot;

        Vector3 dir = Vector3.zero;
        // If there is translational movement, then update the velocity and record the direction.
        speed += Input.GetAxis("Mouse ScrollWheel");
        if (Input.GetKey(KeyCode.W))
            dir.z++;
        if (Input.GetKey(KeyCode.S))
            dir.z--;
        if (Input.GetKey(KeyCode.D))
            dir.x++;
        if (Input.GetKey(KeyCode.A))
            dir.x--;
        if (Input.GetKey(KeyCode.R))
            dir.y += 0.5f;
        if (Input.GetKey(KeyCode.F))
            dir.y -= 0.5f;
        // normalize the translation direction to create a unit vector.
        dir.Normalize();
        if (dir.magnitude > 0.001f)
        {
            // accelerate if below max.
            if (actSpeed < 1)
                actSpeed += acceleration * Time.deltaTime * 40.0f;
            else
                actSpeed = 1f;
            lastDir = dir;
        }
        else
        {
            // Otherwise slow down.
            if (actSpeed > 0)
                actSpeed -= acceleration * Time.deltaTime * 20.0f;
            else
                actSpeed = 0;
        }
        // Do the actual translation
        transform.Translate(lastDir * actSpeed * speed * Time.deltaTime);
    }

}
