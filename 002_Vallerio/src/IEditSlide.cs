/*
 * Exposes cancel and save Buttons, each with a matching click handler to implement.
 */
using UnityEngine.UI;

public interface IEditSlide
{
    Button CancelButton { get; }
    Button SaveButton { get; }

    void OnClickCancelButton();
    void OnClickSaveButton();
}
