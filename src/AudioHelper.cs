using UnityEngine;


/// <summary>
/// Helper class for applying audio effects
/// </summary>
public class AudioHelper : MonoBehaviour
{
    /// <summary>
    /// Initialise an audio source for non looping sound effects.
    /// </summary>
    /// <param name="clipIn">The audio clip to use</param>
    /// <param name="volumeIn">The volume to set to</param>
    /// <param name="audioHost">Attach the source to.</param>
    /// <returns></returns>
    static public AudioSource InitAudioSourceNoLoop(AudioClip clipIn, float volumeIn, GameObject audioHost)
    {
        // The source starts playing inside InitAudioSource before loop is turned off, so the first
        // play may loop until the next Play call.
        AudioSource source = InitAudioSource(clipIn, volumeIn, audioHost);
        source.loop            = false;
        source.playOnAwake     = false;
        source.rolloffMode     = AudioRolloffMode.Linear;
        return source;
    }

    /// <summary>
    /// Initialise an audio source
    /// </summary>
    /// <param name="clipIn">The audio clip to use</param>
    /// <param name="volumeIn">The volume to set to</param>
    /// <param name="audioHost">Attach the source to.</param>
    /// <returns></returns>
    static public AudioSource InitAudioSource(AudioClip clipIn, float volumeIn, GameObject audioHost)
    {
        // Adds a new component to the host on every call; callers own removing it.
        AudioSource audioSource    = (AudioSource)audioHost.AddComponent(typeof(AudioSource));
        audioSource.loop                =   true;
        audioSource.volume              =   volumeIn;
        audioSource.clip                =   clipIn;
        audioSource.velocityUpdateMode  =   AudioVelocityUpdateMode.Dynamic;
        audioSource.rolloffMode         =   AudioRolloffMode.Linear;
        audioSource.Play();
        return audioSource;
    }

    /// <summary>
    /// Track the car
    /// </summary>
    static public void UpdateTransforms(GameObject audioHost)
    {
        // Chosen as the clamp for position and also reused for quaternion components, where a step
        // of 10 exceeds any component difference, so rotation is copied directly.
        float maximumShift = 10.0f;         // Maximum distance that the audio host can move in a frame
        // Position
        Vector3 carPosition = Car.comp.transform.position;
        Vector3 audioPosition = audioHost.transform.position;
        audioPosition.x = Smooth(carPosition.x, audioPosition.x, maximumShift);
        audioPosition.y = Smooth(carPosition.y, audioPosition.y, maximumShift);
        audioPosition.z = Smooth(carPosition.z, audioPosition.z, maximumShift);
        audioHost.transform.position = audioPosition;
        // Rotation
        Quaternion carRotation = Car.comp.transform.rotation;
        Quaternion audioRotation = audioHost.transform.rotation;
        audioRotation.x = Smooth(carRotation.x, audioRotation.x, maximumShift);
        audioRotation.y = Smooth(carRotation.y, audioRotation.y, maximumShift);
        audioRotation.z = Smooth(carRotation.z, audioRotation.z, maximumShift);
        // Only x, y and z are copied; w stays from the old rotation, and Unity normalises the
        // quaternion when it is assigned.
        audioHost.transform.rotation = audioRotation;
    }

    /// <summary>
    /// Smooths a value using a maximum step size
    /// </summary>
    /// <param name="target">The desired value</param>
    /// <param name="current">The current value</param>
    /// <param name="maxStep">The maximum step to be taken at a time</param>
    /// <returns>The smoothed value</returns>
    public static float Smooth(float target, float current, float maxStep)
    {
        // Example: target 25, current 0, maxStep 10 returns 10; target 5 returns 5 directly.
        if (target - current > maxStep)
        {
            return current + maxStep;
        }
        else if (target - current < -maxStep)
        {
            return current - maxStep;
        }
        return target;
    }
}
