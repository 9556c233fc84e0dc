/*
 * Converts a physical drag distance in centimeters into the EventSystem's pixel drag threshold,
 * once on Awake, using the screen's DPI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SetEventSystem : MonoBehaviour
{
    // Physical size in centimeters.
    private const float inchToCm = 2.54f;

    // Drag threshold in centimeters.
    [SerializeField]
    private float dragThresholdCM = 0.5f;

    private EventSystem eventSystem;

    private void SetDragThreshold()
    {
        if (eventSystem != null)
        {
            // For example, 0.5 cm at 160 dpi gives 0.5*160/2.54 = 31.5, truncated to 31 pixels; a
            // reported DPI of 0 gives 0.
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }
    }

    void Awake()
    {
        if (GetComponent<EventSystem>() != null)
        {
            eventSystem = GetComponent<EventSystem>();
        }
        else
        {
            // The fallback needs an object tagged Event that holds an EventSystem.
            eventSystem = GameObject.FindGameObjectWithTag("Event").GetComponent<EventSystem>();
        }
        SetDragThreshold();
    }
}
