// Stand-in for the iOS haptic feedback plugin: logs each feedback type.
using UnityEngine;

/// <summary>
/// Lives on a hidden object made on first use.
/// </summary>
public class iOSHapticFeedback : MonoBehaviour
{
    public enum iOSFeedbackType
    {
        ImpactLight,
        ImpactMedium,
        ImpactHeavy
    }

    private static iOSHapticFeedback _instance;

    public static iOSHapticFeedback Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("~iOSHapticFeedback");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<iOSHapticFeedback>();
            }
            return _instance;
        }
    }

    public void Trigger(iOSFeedbackType feedbackType)
    {
        Debug.Log("Haptic feedback: " + feedbackType);
    }
}
