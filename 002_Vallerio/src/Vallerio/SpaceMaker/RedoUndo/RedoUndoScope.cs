/*
 * Keeps a bounded, linear undo history of IRedoUndoAction objects, with currentIndex pointing at
 * the last applied action. Push drops any redo tail before appending. Undo and Redo run the action
 * and then shift the index. Every index move recomputes the AvailableUndo and AvailableRedo
 * reactive flags and fires UpdateRedoUndoHistory. Errors from an out-of-range index or a failing
 * action are logged as warnings instead of thrown, and the index stays where it was.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker.RedoUndo
{
    public class RedoUndoScope : Injector
    {
        public List<IRedoUndoAction> Actions => actions;
        public int CurrentIndex => currentIndex;
        public ReactiveProperty<bool> AvailableUndo { get; } = new(false);
        public ReactiveProperty<bool> AvailableRedo { get; } = new(false);
        public UnityEvent UpdateRedoUndoHistory = new();

        private readonly List<IRedoUndoAction> actions = new();
        /// <summary>
        /// Index of the most recently applied action; -1 means nothing is left to undo.
        /// </summary>
        private int currentIndex = -1;
        public const int MAX_ACTION_CNT = 20;

        protected RedoUndoScope()
        {
        }

        public void Push(IRedoUndoAction action)
        {
            // remove redos
            RemoveRedos();

            // push try
            actions.Add(action);
            MoveCurrentIndex(1);

            // remove over actions
            if (actions.Count > MAX_ACTION_CNT)
            {
                actions.RemoveAt(0);
                MoveCurrentIndex(-1);
            }
        }

        public void Clear()
        {
            actions.Clear();
            InjectorSingleton<RecycleBin>.Instance.Clear();
            // With the list empty, MoveCurrentIndex resets the index to -1 and both flags to
            // false, whatever step it is given.
            MoveCurrentIndex(0);
        }

        public void Redo()
        {
            try
            {
                // At the newest action currentIndex + 1 is past the end, so the indexer throws and
                // the catch logs it. The index moves only if Redo returned normally.
                actions[currentIndex + 1]?.Redo();
                MoveCurrentIndex(1);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex);
                Debug.LogWarning(
                    $"RedoError : currentIndex ({currentIndex}) / TotalActionCount ({actions.Count})");
            }
        }

        public void Undo()
        {
            try
            {
                // At index -1 the indexer throws and the catch logs it, so undoing with nothing
                // applied changes nothing.
                actions[currentIndex]?.Undo();
                MoveCurrentIndex(-1);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex);
                Debug.LogWarning(
                    $"UndoError : currentIndex ({currentIndex}) / TotalActionCount ({actions.Count})");
            }
        }

        private void RemoveRedos()
        {
            for (int i = actions.Count - 1; i > currentIndex; i--)
            {
                actions.RemoveAt(i);
            }
        }

        private void MoveCurrentIndex(int movingStep)
        {
            if (actions.Count == 0)
            {
                AvailableUndo.Value = false;
                AvailableRedo.Value = false;
                currentIndex = -1;
            }
            else
            {
                var lastIndex = actions.Count - 1;
                currentIndex = Math.Clamp(currentIndex + movingStep, -1, lastIndex);
                // Clamp keeps the index within -1 to lastIndex. Undo is possible whenever the
                // index is at least 0, and redo whenever entries lie after it.
                // SetValueAndForceNotify notifies subscribers even when the value is unchanged.
                AvailableUndo.SetValueAndForceNotify(lastIndex >= currentIndex && currentIndex > -1);
                AvailableRedo.SetValueAndForceNotify(lastIndex > currentIndex);
            }

            UpdateRedoUndoHistory.Invoke();
        }
    }
}
