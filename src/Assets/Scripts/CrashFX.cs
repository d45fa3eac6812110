/*
 * Plays a random clip from sounds when created and removes its object three seconds later.
 */
using UnityEngine;

public class CrashFX : MonoBehaviour
{

    public AudioClip[] sounds;

    void Awake()
    {
        GetComponent<AudioSource>().clip = sounds[Random.Range(0, sounds.Length)];
        GetComponent<AudioSource>().Play();
        Destroy(gameObject, 3);
    }

}
