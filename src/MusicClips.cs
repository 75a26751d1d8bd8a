/*
 * Scene object holding the music clips that MusicManager plays.
 */
using UnityEngine;

public class MusicClips : SingletonMonoBehaviour<MusicClips> {

    public AudioClip lobby, lobbyLoop, ingame, map, intro;
}
