/*
 * Plays the footstep and axe-clash audio sources when its public methods are called.
 */
using UnityEngine;

public class SkeletonAnimSounds : MonoBehaviour {

    public AudioSource footStep;
    public AudioSource axeClash;

    public void PlayFootStep(){
        footStep.Play();
    }

    public void PlayAxeHit(){
        axeClash.Play();
    }

}
