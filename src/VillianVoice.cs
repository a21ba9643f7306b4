/*
 * Rate-limits villain voice lines on one AudioSource. Normal requests need intervalBetween seconds
 * since the last line; priority ones need 60% of that, 3 s with the default 5. Both refuse the
 * clip already loaded. SetNewClip plays without checks and restarts the timer.
 */
using UnityEngine;

public class VillianVoice : MonoBehaviour {

    public float intervalBetween = 5;
    public float lastTimePlayed;
    public AudioClip laugh;
    public AudioClip lowHealth;
    public AudioClip dontUDare;
    public AudioClip dontScare;
    public AudioClip feebleEfforts;
    public AudioClip[] onAttack;
    public AudioClip[] afterKill;
    public AudioClip[] randomQuotes;
    private AudioSource _audioSource;

	void Start () {
        // Starting the timer now means no line plays through TryToSetClip or
        // PlayRandomSongFromList in the first intervalBetween seconds.
        lastTimePlayed = Time.time;
        _audioSource = GetComponent<AudioSource>();
	}

    public bool CanPlayAudio(AudioClip newClip){
        return Time.time - lastTimePlayed > intervalBetween && _audioSource.clip != newClip;
    }

    public bool CanPlayPriorityAudio(AudioClip newClip){
        return Time.time - lastTimePlayed > intervalBetween * 0.6f && _audioSource.clip != newClip;
    }


    public void SetNewClip(AudioClip newClip){
        _audioSource.clip = newClip;
        _audioSource.Play();
        lastTimePlayed = Time.time;
    }

    public void LaughPrior(){
        PlayWithPriority(laugh);
    }

    public void PlayWithPriority(AudioClip newClip){
        if (CanPlayPriorityAudio(newClip)) SetNewClip(newClip);
    }

    public void TryToSetClip(AudioClip newClip){
        if (CanPlayAudio(newClip)) SetNewClip(newClip);
    }

    public void RandomQuote(){
        PlayRandomSongFromList(randomQuotes);
    }

    public void AfterKill(){
        PlayRandomSongFromList(afterKill);
    }

    public void PlayRandomSongFromList(AudioClip[] clips){
        // The array must be non-empty; the randomly picked clip is then checked against the normal
        // cooldown.
        AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Length)];
        if (CanPlayAudio(clip)) {
            SetNewClip(clip);
        }
    }

    public void OnAttack(){
        PlayRandomSongFromList(onAttack);
    }
}
