/*
 * Turns a force value into device feedback: iOS picks one of three haptic impact levels, Android
 * passes a scaled intensity to Vibrator, and other platforms get nothing.
 */
using UnityEngine;
using ToolShed.Android.OS;

public static class DeviceVibration
{
    public static void Vibrate(float force)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            TriggerHaptic(force);
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            TriggerAndroidVibration(force);
        }
    }

    static void TriggerHaptic(float force)
    {
        var feedbackType = iOSHapticFeedback.iOSFeedbackType.ImpactLight;

        // Example: 0.2 gives light, 0.5 medium and 0.9 heavy; 0.33 itself already counts as
        // medium.
        if (force < 0.33f)
            feedbackType = iOSHapticFeedback.iOSFeedbackType.ImpactLight;
        else if (force < 0.66f)
            feedbackType = iOSHapticFeedback.iOSFeedbackType.ImpactMedium;
        else
            feedbackType = iOSHapticFeedback.iOSFeedbackType.ImpactHeavy;

        iOSHapticFeedback.Instance.Trigger(feedbackType);
    }

    static void TriggerAndroidVibration(float force)
    {
        // Example: force 0.5 gives 127.5, which RoundToInt rounds to 128, and force 1 gives 255.
        Vibrator.Vibrate(1, Mathf.RoundToInt(force * 255));
    }
}
