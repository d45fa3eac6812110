/*
 * Drives a chase camera: each physics step it takes the object tagged CAM as its target when none
 * is set, eases its yaw and height toward the target's, then sits distance metres behind along
 * that yaw and looks at the target.
 */
using UnityEngine;

public class CAM : MonoBehaviour  {
    public Transform car;
    private Vector3 rotationVector;
    public float steerangle;
    public float distance = 6.4f;
    public float height = 1.4f;
    public float rotationDamping = 3.0f;
    public float heightDamping = 2.0f;
    public float zoomRacio = .5f;
    private Vector3 targetpos;



    private void Start(){
 
    }
 
    private void FixedUpdate(){

        if(GameObject.FindGameObjectWithTag("CAM") != null)
        if(car == null)
        {
        car = GameObject.FindGameObjectWithTag("CAM").transform;
        }
       if (car != null)
       {
        Vector3 wantedPosition;
        var wantedRotationAngle = rotationVector.y;
        var wantedHeight = car.position.y + height;

        var currentRotationAngle = transform.eulerAngles.y;
        var currentHeight = transform.position.y;

        // Dividing by 50 sets the fraction closed per step, so with rotationDamping 3 the yaw
        // moves 0.06 of the remaining angle each step.
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping/50);

        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping/50);

        var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        wantedPosition = car.position;
        wantedPosition -= currentRotation * Vector3.forward * distance;

        // Set the height of the camera
        wantedPosition.y = currentHeight;

        // Look at the target
        transform.position = wantedPosition;
        transform.LookAt(car);
        // The car's yaw is stored for the next step, so the eased yaw trails the car's heading by
        // one step.
        rotationVector.y = car.eulerAngles.y;

    }
}
}
