/*
 * Plays a random song on its own AudioSource, survives scene loads, and sets the volume from the
 * saved MusicVolume every frame.
 */
using UnityEngine;

public class random_song : MonoBehaviour
{
    public AudioClip[] songs;
    public int current_song;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        current_song = Random.Range(0, songs.Length);
        PlaySong();
    }

    void Update()
    {
        GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("MusicVolume");
    }

    public void NextTrack()
    {
        // The offset runs from 1 to Length-1, so with four songs the next song always differs from
        // the current one.
        current_song = (current_song + Random.Range(1, songs.Length)) % songs.Length;
        PlaySong();
    }

    void PlaySong()
    {
        GetComponent<AudioSource>().clip = songs[current_song];
        GetComponent<AudioSource>().Play();
    }
}
