/*
 * Drives movement sounds for processedTransform by sampling its local rotation and position every
 * soundEvaluationTime seconds. For each channel, rotation and translation, it turns the change
 * between samples into a speed and passes it to ProcessSound. ProcessSound starts the channel's
 * looping source after sustained movement, scales its volume and pitch by speed, and stops it when
 * movement falls below the threshold. Start and stop one-shots play on effectSource.
 */
using UnityEngine;

public class ToolAudio : MonoBehaviour
{
	public Transform				processedTransform;

    [Header("Rotation Sound")]
    public AudioSource              rotationSource;

    [Range(0.0f, 1.0f)]
	public float 					rotationMinPitch = 0.75f;
    [Range(0.0f, 1.5f)]
    public float 					rotationMaxPitch = 1.1f;

    [Range(0.0f, 1.0f)]
	public float					rotationMinVolume = 0.7f;
	[Range(0.0f, 1.0f)]
	public float					rotationMaxVolume = 1.0f;

    public AudioClip                rotationStartSound;
    public AudioClip                rotationStopSound;

    /// <summary>
    /// Angular speed is in degrees per second: the change in local Euler angles between samples,
    /// divided by soundEvaluationTime.
    /// </summary>
    [Range(0.0f, 360.0f)]
	public float					minAngularSpeed = 2.0f;
	[Range(0.0f, 720.0f)]
	public float					maxAngularSpeed = 30.0f;


    [Header("Translation Sound")]
    public AudioSource              translationSource;

    [Range(0.0f, 1.0f)]
	public float 					translationMinPitch = 0.75f;
    [Range(0.0f, 1.5f)]
    public float 					translationMaxPitch = 1.1f;

	[Range(0.0f, 1.0f)]
	public float					translationMinVolume = 0.7f;
	[Range(0.0f, 1.0f)]
	public float					translationMaxVolume = 1.0f;

    public AudioClip                translationStartSound;
    public AudioClip                translationStopSound;


    /// <summary>
    /// Linear speed is in local units per second, measured the same way from localPosition.
    /// </summary>
    [Range(0.0f, 1.0f)]
	public float					minSpeed = 0.1f;
	[Range(0.0f, 5.0f)]
	public float					maxSpeed = 1.5f;

    public AudioSource              effectSource;

    [Header("General")]
    public float                   soundEvaluationTime = 0.1f;

    private Vector3					mPrevEulerAngles;
	private Vector3					mPrevPosition;
	private float					mAngularSpeed;
	private float					mSpeed;

    private float                   mEffectTimer;
	private float					mMainTimer;
	private bool					mIsEnabled;

    private float                   mTimer;

    /// <summary>
    /// Saved copies of mMainTimer and mIsEnabled for each channel. Update swaps them in and out
    /// around each ProcessSound call, so one method can serve both channels.
    /// </summary>
    private float                   mRotationMainTimer;
    private bool                    mRotationIsEnabled;
    private float                   mTranslationMainTimer;
    private bool                    mTranslationIsEnabled;

	#region UNITY_FUNCTIONS

	void Start()
	{
		mPrevEulerAngles = transform.localEulerAngles;
		mPrevPosition = transform.localPosition;
	}

    void ProcessSound(AudioSource source, AudioClip startClip, AudioClip stopClip, float speed,
        float minSpeed, float maxSpeed, float minPitch, float maxPitch, float minVolume, float maxVolume)
    {
        // mEffectTimer is shared by the rotation and translation calls; mMainTimer and mIsEnabled
        // hold the state of the current call. A start or stop one-shot plays at most once per
        // 1.5 s of accumulated evaluation time.
        mEffectTimer += soundEvaluationTime;

        if (speed > minSpeed)
        {
            mMainTimer += soundEvaluationTime;

            // The loop starts only after roughly three consecutive evaluations above minSpeed.
            // Resetting mMainTimer afterwards keeps this branch from re-running while the sound is
            // already playing.
            if (mMainTimer > 3 * soundEvaluationTime && mIsEnabled == false)
            {
                if (startClip != null && effectSource != null && mEffectTimer > 1.5f)
                {
                    effectSource.PlayOneShot(startClip);
                    mEffectTimer = 0;
                }
                source.Play();
                mIsEnabled = true;
                mMainTimer = 0;
            }
            // Mathf.Lerp clamps the factor to 0–1, so speeds beyond maxSpeed give the maximum
            // volume and pitch. With the translation defaults, a speed of 0.8 gives a factor of
            // (0.8-0.1)/1.4 = 0.5, so the volume is 0.85 and the pitch 0.925.
            float volumeMultiplier = (speed - minSpeed) / (maxSpeed - minSpeed);
            source.volume = Mathf.Lerp(minVolume, maxVolume, volumeMultiplier);
            source.pitch = Mathf.Lerp(minPitch, maxPitch, volumeMultiplier);
        }
        else
        {
            // Dropping below the threshold restarts the start delay from zero.
            mMainTimer = 0;

            if (mIsEnabled == true)
            {
                // The stop one-shot plays only if the loop had been started.
                if (stopClip != null && effectSource != null && mEffectTimer > 1.5f)
                {
                    effectSource.PlayOneShot(stopClip);
                    mEffectTimer = 0;
                }
            }

            if (source.isPlaying)
                source.Stop();
            mIsEnabled = false;
        }
    }

	void Update()
	{
        mTimer += Time.deltaTime;

        // The divisor is the fixed interval, not the time actually elapsed, so frame hitches make
        // the measured speed slightly high.
        if(mTimer > soundEvaluationTime)
        {
            mTimer = 0;

            if(rotationSource != null)
            {
                mAngularSpeed = ((Vector3)(processedTransform.localEulerAngles - mPrevEulerAngles) / soundEvaluationTime).magnitude;
                mMainTimer = mRotationMainTimer;
                mIsEnabled = mRotationIsEnabled;
                ProcessSound(rotationSource, rotationStartSound, rotationStopSound, mAngularSpeed, minAngularSpeed, maxAngularSpeed,
                    rotationMinPitch, rotationMaxPitch, rotationMinVolume, rotationMaxVolume);
                mRotationMainTimer = mMainTimer;
                mRotationIsEnabled = mIsEnabled;
                // The new sample is stored after processing, so the next evaluation compares
                // against it.
                mPrevEulerAngles = processedTransform.localEulerAngles;
            }

            if(translationSource != null)
            {
                mSpeed = ((Vector3)(processedTransform.localPosition - mPrevPosition) / soundEvaluationTime).magnitude;
                mMainTimer = mTranslationMainTimer;
                mIsEnabled = mTranslationIsEnabled;
                ProcessSound(translationSource, translationStartSound, translationStopSound, mSpeed, minSpeed, maxSpeed,
                    translationMinPitch, translationMaxPitch, translationMinVolume, translationMaxVolume);
                mTranslationMainTimer = mMainTimer;
                mTranslationIsEnabled = mIsEnabled;
                mPrevPosition = processedTransform.localPosition;
            }
        }
	}

	#endregion
}
