/*
 * Holds one recorded drift as four arrays, one entry per sample.
 */
using UnityEngine;

public class Recorded_Drift : MonoBehaviour
{
    public Vector3[] position_history;
    public Quaternion[] rotation_history;
    public float[] throttle_history;
    public float[] steering_history;
}
