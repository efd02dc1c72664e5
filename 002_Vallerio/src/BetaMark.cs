/*
 * Opens a MakerConfigView under the canvas once the object has been clicked 30 times. The first
 * click starts a 10-second countdown in Update, and when it runs out the count is cleared.
 */
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class BetaMark : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Canvas canvas;
    [SerializeField] private MakerConfigView makerConfigViewPrefab;

    private int clickCount = 0;
    private int maxCount = 30;
    /// <summary>
    /// Seconds left in the current counting window. When Update brings it to zero, it is set back
    /// to 10 and the click count is cleared.
    /// </summary>
    private float timer = 10f;
    private bool isStarted = false;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isStarted)
        {
            isStarted = true;
        }
        clickCount++;
        if (clickCount >= maxCount)
        {
            clickCount = 0;
            Instantiate(makerConfigViewPrefab, canvas.transform);
            // Clearing isStarted stops the countdown in Update, and timer keeps whatever time it
            // had left for the next run.
            isStarted = false;
        }
    }
    
    void Start()
    {
    }

    private void Update()
    {
        if (!isStarted)
        {
            return;
        }

        timer -= Time.deltaTime;
        if(timer <= 0f)
        {
            clickCount = 0;
            timer = 10f;
        }
    }
}
