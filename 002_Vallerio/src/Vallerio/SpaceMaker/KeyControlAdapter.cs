/*
 * Turns key presses into commands for the state being updated. Embedding methods register handlers
 * in a key map, plus before and after hooks for arrow movement, and return the adapter so the
 * calls can be chained. A state calls OnVisit on each update. Nothing runs while a TextMeshPro
 * input field has focus or while no key is held. Otherwise the before hook runs, then each mapped
 * key pressed this frame fires its handler, and then the after hook applies the gathered movement.
 * Handlers act on the state from the latest visit.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Vallerio.SpaceMaker
{
    public class KeyControlAdapter
    {
        private UnityAction OnVisitPrev;
        private UnityAction OnVisitPost;


        /// <summary>
        /// One handler per key; registering a key twice, for example by calling the same Embedding
        /// method again, makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<KeyCode, UnityAction> KeyEvent { get; } = new();
        private BaseState state;

        private FocusState focusState;

        /// <summary>
        /// Static, so every adapter shares the per-frame cache.
        /// </summary>
        private static int previousFrame = -1;
        private static bool isInputFieldEditing = false;
        private bool isLayoutDirty;
        private bool isMicroUnit;
        private Vector3 delta = Vector3.zero;
        /// <summary>
        /// True while any key or mouse button is held, not only on the frame it goes down.
        /// </summary>
        public static bool IsIteratable => Input.anyKey;


        public static bool IsInputFieldEditing
        {
            get
            {
                // 최적화를 위해 이전 프레임에서 호출된 경우 결과 캐싱
                if (previousFrame != Time.frameCount)
                {
                    previousFrame = Time.frameCount;
                    return isInputFieldEditing = CheckInputFieldIsFocus();
                }

                return isInputFieldEditing;
            }
        }

        public void OnVisit(BaseState state)
        {
            if (IsInputFieldEditing) return;
            if (!IsIteratable) return;
            // This overload leaves focusState as it is; paste, redo and undo use the state set
            // here.
            this.state = state;

            OnVisitPrev?.Invoke();

            foreach (var item in KeyEvent)
            {
                if (Input.GetKeyDown(item.Key))
                {
                    item.Value();
                }
            }

            OnVisitPost?.Invoke();
        }

        public void OnVisit(FocusState state)
        {
            if (IsInputFieldEditing) return;
            if (!IsIteratable) return;
            this.state = state;
            // Setting focusState lets delete, copy and arrow movement reach the focused asset.
            this.focusState = state;

            OnVisitPrev?.Invoke();

            foreach (var item in KeyEvent)
            {
                if (Input.GetKeyDown(item.Key))
                {
                    item.Value();
                }
            }

            OnVisitPost?.Invoke();
        }

        private KeyCode AdditionKey()
        {
            // Returns Command on macOS players and in the editor on macOS, and left Control
            // elsewhere; right-side modifiers are not checked.
            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
                return KeyCode.LeftCommand;
            return KeyCode.LeftControl;
        }

        private static bool CheckInputFieldIsFocus()
        {
            // 현재 선택된 것이 없으면 건너뜀
            if (EventSystem.current.currentSelectedGameObject)
            {
                // 현재 인풋필드에 에디팅 모드가 활성화되어있으면 건너뜀
                // 뷰가 겹쳐 있어도 하나만 Editing(focus) 상태인 문제를 해결
                if (EventSystem.current.currentSelectedGameObject.GetComponent<TMP_InputField>() is { } inputField)
                    return inputField.isFocused;
            }

            return false;
        }

        public KeyControlAdapter EmbeddingCopy()
        {
            KeyEvent.Add(KeyCode.C, OnCopy);
            return this;
        }

        //일단 물어보지 않고 무조건 진행함
        private void OnCopy()
        {
            // C must go down this frame while the modifier is held or released in that same frame.
            if (Input.GetKeyUp(AdditionKey()) || Input.GetKey(AdditionKey()))
            {
                focusState?.CommandCopy();
            }
        }

        public KeyControlAdapter EmbeddingDelete()
        {
            KeyEvent.Add(KeyCode.Delete, OnDelete);
            // Delete and Backspace both delete, and neither needs a modifier.
            KeyEvent.Add(KeyCode.Backspace, OnDelete);
            return this;
        }

        private void OnDelete()
        {
            focusState?.CommandDelete();
        }

        public KeyControlAdapter EmbeddingLayout()
        {
            OnVisitPrev += OnVisitPrevLayout;
            OnVisitPost += OnVisitPostLayout;
            KeyEvent.Add(KeyCode.LeftArrow, OnLeft);
            KeyEvent.Add(KeyCode.RightArrow, OnRight);
            KeyEvent.Add(KeyCode.UpArrow, OnUp);
            KeyEvent.Add(KeyCode.DownArrow, OnDown);
            return this;
        }

        private void OnVisitPrevLayout()
        {
            delta = Vector3.zero;
            isLayoutDirty = false;
            // Left Control selects the fine step on every platform, whatever AdditionKey returns.
            isMicroUnit = Input.GetKey(KeyCode.LeftControl);
        }

        private void OnVisitPostLayout()
        {
            // Example: Right and Up in one frame give a delta of (0.1, 0.1, 0), or (0.01, 0.01, 0)
            // with Left Control held; Left and Right together cancel to zero but still send a
            // translation.
            if (isLayoutDirty)
            {
                focusState?.CommandTranslate(ref delta);
            }
        }

        private void OnLeft()
        {
            delta.x += isMicroUnit ? -0.01f : -0.1f;
            isLayoutDirty = true;
        }

        private void OnRight()
        {
            delta.x += isMicroUnit ? 0.01f : 0.1f;
            isLayoutDirty = true;
        }

        private void OnUp()
        {
            delta.y += isMicroUnit ? 0.01f : 0.1f;
            isLayoutDirty = true;
        }

        private void OnDown()
        {
            delta.y += isMicroUnit ? -0.01f : -0.1f;
            isLayoutDirty = true;
        }

        public KeyControlAdapter EmbeddingPaste()
        {
            KeyEvent.Add(KeyCode.V, OnPaste);
            return this;
        }

        private void OnPaste()
        {
            if (Input.GetKeyUp(AdditionKey()) || Input.GetKey(AdditionKey()))
            {
                // Uses state rather than focusState, so paste works for any state whose adapter
                // embeds it.
                state.CommandPaste();
            }
        }

        public KeyControlAdapter EmbeddingRedoUndo()
        {
            KeyEvent.Add(KeyCode.Y, OnRedo);
            KeyEvent.Add(KeyCode.Z, OnUndo);
            return this;
        }

        private void OnRedo()
        {
            if (Input.GetKeyUp(AdditionKey()) || Input.GetKey(AdditionKey()))
            {
                state.CommandRedo();
            }
        }

        private void OnUndo()
        {
            if (Input.GetKeyUp(AdditionKey()) || Input.GetKey(AdditionKey()))
            {
                state.CommandUndo();
            }
        }

        /// <summary>
        /// ctrl + shift + z -> redo
        /// ctrl + z -> undo
        /// </summary>
        private void OnRedoUndo()
        {
            if (Input.GetKey(AdditionKey()))
            {
                if (Input.GetKey(KeyCode.LeftShift))
                {
                    state.CommandRedo();
                }
                else
                {
                    state.CommandUndo();
                }
            }
        }
    }
}
