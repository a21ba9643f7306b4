/*
 * Keeps one music player alive across scene loads. Whenever the current clip ends, it picks the
 * next track at random: 10% intro, 55% battle, 35% panic.
 */
using UnityEngine;

public class BackGroundMusic : MonoBehaviour {

    public static BackGroundMusic controller;
    public AudioClip introClip;
    public AudioClip panicClip;
    public AudioClip battleClip;
    [HideInInspector]
    public AudioSource _audioSource;

	void Awake () {
        DontDestroyOnLoad(gameObject);
        // A second copy created by reloading a scene destroys itself, so the first instance keeps
        // playing.
        if (controller != null && controller != this) {
            Destroy(gameObject);
        } else {
            controller = this;
        }
	}

    void Start(){
        _audioSource = GetComponent<AudioSource>();
        Invoke("PlayAnotherMusic", _audioSource.clip.length);
    }

    void PlayAnotherMusic () {
        float rand = UnityEngine.Random.Range(0f, 100f);
        if (rand < 10) PlayAudio(introClip);
        else if (rand < 65)  PlayAudio(battleClip);
        else  PlayAudio(panicClip);
        // Rescheduled by the new clip's length, so tracks chain one after another.
        Invoke("PlayAnotherMusic", _audioSource.clip.length);
    }

    void PlayAudio(AudioClip newAudio){
        _audioSource.clip = newAudio;
        _audioSource.Play();
    }
}
