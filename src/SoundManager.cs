using UnityEngine;

/// <summary>
/// Plays one clip at a time on a shared source; a new clip replaces the current one.
/// </summary>
public class SoundManager : MonoBehaviour {
    public AudioSource efxSource;
    // Use this for initialization
    void Start () {
		
	}
	
    public void PlaySingle(AudioClip clip)
    {
        efxSource.clip = clip;
        efxSource.Play();
    }
}
