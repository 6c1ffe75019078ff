/*
 * Plays and mutes the background music and keeps a static mute flag for sounds, which survives
 * scene loads. The sound toggles also stop or start the player truck's sounds when a player
 * exists.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager obj;
    public static bool ismutesound;
    public AudioClip[] source2clips;
    public AudioSource music;
    public AudioClip[] musicClips;

    void Awake()
    {
        obj = this;
        // Music in a new scene starts muted when sounds were muted earlier.
        music.mute = ismutesound;
    }

    public void PlayBgOf(int index, bool loop)
    {
        music.clip = musicClips[index];
        music.loop = loop;
        music.Play();
    }

    public void DisableMusic()
    {
        music.mute = true;
    }

    public void EnableMusic()
    {
        music.mute = false;
    }

    public void DisableSounds()
    {
        ismutesound = true;
        if (TruckController.player)
            TruckController.player.stopAllSounds();
    }

    public void EnableSounds()
    {
        ismutesound = false;
        if (TruckController.player)
            TruckController.player.playAllSounds();
    }
}
