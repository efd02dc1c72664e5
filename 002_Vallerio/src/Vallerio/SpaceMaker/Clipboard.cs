/*
 * Clipboard holds one ClipboardRepo, and each repo pairs a payload with a callback wrapped in a
 * UnityEvent. Execute passes the payload to the callback only while it is usable: a GameObject or
 * StateMachine that is neither null nor destroyed, or a string that is neither null nor empty.
 * Execute can run any number of times and invokes the callback each time.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker
{
    public class Clipboard : Injector
    {
        public ClipboardRepo RepoData { get; set; }


        protected Clipboard() { }
    }

    public class CBGameObjectRepo : ClipboardRepo
    {
        public override ClipboardType Type { get; } = ClipboardType.GameObject;

        private readonly UnityEvent<GameObject> actionEvent = new();
        private readonly GameObject data;


        public CBGameObjectRepo(GameObject go, UnityAction<GameObject> action)
        {
            data = go;
            actionEvent.AddListener(action);
        }

        public override void Execute()
        {
            // Unity's object truth test is false for destroyed objects as well as null, so an
            // object deleted since the copy is skipped.
            if (data)
            {
                actionEvent?.Invoke(data);
            }
        }
    }

    public class CBStateMachineRepo : ClipboardRepo
    {
        public override ClipboardType Type { get; } = ClipboardType.StateMachine;

        private readonly UnityEvent<StateMachine> actionEvent = new();
        private readonly StateMachine data;


        public CBStateMachineRepo(StateMachine machine, UnityAction<StateMachine> action)
        {
            data = machine;
            actionEvent.AddListener(action);
        }

        public override void Execute()
        {
            if (data)
            {
                actionEvent?.Invoke(data);
            }
        }
    }

    public class CBStringRepo : ClipboardRepo
    {
        public override ClipboardType Type { get; } = ClipboardType.String;

        private readonly UnityEvent<string> actionEvent = new();
        private readonly string data;


        public CBStringRepo(string str, UnityAction<string> action)
        {
            data = str;
            actionEvent.AddListener(action);
        }

        public override void Execute()
        {
            if(!string.IsNullOrEmpty(data))
            {
                actionEvent?.Invoke(data);
            }
        }
    }
}
