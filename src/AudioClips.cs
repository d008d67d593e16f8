/*
 * Inspector-assigned clips for in-game music plus tile and line-destroyer sounds.
 */
using UnityEngine;

public class AudioClips : MonoBehaviour {
    public AudioClip inGameMusic;
    public AudioClip tileSelect;
    public AudioClip tileDestroy;
    public AudioClip spawnLineDestroyer;
}
