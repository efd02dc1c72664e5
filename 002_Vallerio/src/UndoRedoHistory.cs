/*
 * Rebuilds a debug list of the redo/undo history each time RedoUndoScope raises
 * UpdateRedoUndoHistory, subscribing in Start and unsubscribing in OnDestroy.
 */
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.RedoUndo;
using UnityEngine;
using TMPro;

public class UndoRedoHistory : InjectorBehaviour
{
    [DI(DIScope.TypeScope, DIComponent.StudioScene, null)]
    private RedoUndoScope RedoUndoScope { get; }
    [SerializeField] Transform content;
    [SerializeField] GameObject undoRedoActionItem;

    private void Start()
    {
        RedoUndoScope.UpdateRedoUndoHistory.AddListener(OnUpdateRedoUndo);
    }

    void OnUpdateRedoUndo()
    {
        content.DestroyAllChildren();
        for (int i = 0; i < RedoUndoScope.Actions.Count; i++)
        {
            var item = GameObject.Instantiate(undoRedoActionItem, content);
            string full = RedoUndoScope.Actions[i].GetType().ToString();
            // Each row shows the index, the short type name and DetailInfo in braces. The short
            // name is the text after the last '.', so A.B.Move gives Move. A name with no '.' is
            // kept whole, because LastIndexOf returns -1 and the substring starts at 0.
            item.GetComponentInChildren<TMP_Text>().text =
                $"{i} {full.Substring(full.LastIndexOf('.') + 1)}" + " \n " +
                "{ " + RedoUndoScope.Actions[i].DetailInfo() + " }";
            if (RedoUndoScope.CurrentIndex == i)
            {
                // The row at CurrentIndex is tinted red at alpha 100 of 255 to mark the current
                // position.
                item.GetComponentInChildren<UnityEngine.UI.Image>().color = new Color32(255, 0, 0, 100);
            }
        }
    }

    private void OnDestroy()
    {
        RedoUndoScope.UpdateRedoUndoHistory.RemoveListener(OnUpdateRedoUndo);
    }
}
