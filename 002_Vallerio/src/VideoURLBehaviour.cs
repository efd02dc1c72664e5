/*
 * Keeps the VideoURLTracker given to ToBind. When editing ends, it sends the input field's current
 * text to that tracker; the text parameter itself is not read.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

using Vallerio.SpaceMaker;

public class VideoURLBehaviour : MonoBehaviour, IPropertyTrackerBinder
{
    [SerializeField] private TMP_InputField inputField;

    private VideoURLTracker videoURLTracker;

    public void ToBind(PropertyTracker tracker)
    {
        videoURLTracker = tracker as VideoURLTracker;
    }

    public void OnEndEdit(string text)
    {
        if (videoURLTracker == null) return;

        videoURLTracker?.SetURLFromInspector(inputField.text);
    }
}
