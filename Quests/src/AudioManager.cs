/// <summary>
/// Meows only while the camera is in the room or kitty view, so other views stay quiet.
/// </summary>
public static class AudioManager {

    /// <summary>
    /// Play a random sound based around the game's meow sounds.
    /// </summary>
    public static void PlayRandomMeow() {
        // plays only in the room and kitty camera types.
        if (MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Room
            || MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Kitty)

            TorvaRa.MKAudioManager.Play("Meow", Utils.SoundLibraries.Sounds, false, 1f, -1f);
    }
}
