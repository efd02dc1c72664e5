/*
 * Serializes a CurvedLineArrowLayout in two stages. Process and Solve restore Sclar, the minimum
 * arrow width, the handle pivot and the start and end tailor positions onto a layout fetched with
 * TryGetOrAddComponent. The five game-object references are kept as instance IDs in
 * GameObjectBinder fields and are resolved only in PostBind. PostBind also applies thickness and
 * color once the layout's graphics and tailor position are configured, so it needs Solve to have
 * added the layout first.
 */
using System.Xml.Serialization;
using Vallerio.SpaceMaker.Graphics;

using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class CurvedLineArrowLayoutComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.CurvedLineArrow;

        public float Sclar;
        public float MinArrowWidth;
        public Vector2 HandlePivot;
        public Vector3 StartTailorPosition;
        public Vector3 EndTailorPosition;

        public GameObjectBinder EndUIMeshObject     = new GameObjectBinder();
        public GameObjectBinder StartUIMeshObject   = new GameObjectBinder();
        public GameObjectBinder HandleUIMeshObject  = new GameObjectBinder();
        public GameObjectBinder HeadUIPositionObject = new GameObjectBinder();
        public GameObjectBinder HeadUIMeshObject    = new GameObjectBinder();

        public float Thickness;

        public string MaterialUrl;
        public Color Color;

        public override void Process(GameObject gameObject)
        {
            var layout = gameObject.TryGetOrAddComponent<CurvedLineArrowLayout>();
            if (layout)
            {
                Solve(layout);
            }
        }

        internal CurvedLineArrowLayoutComponent Build(CurvedLineArrowLayout layout)
        {
            base.Build(layout);

            Sclar = layout.Sclar;
            MinArrowWidth = layout.MinArrowWidth;

            HandlePivot = layout.HandlePivot;

            StartTailorPosition = layout.StartTailorPosition;
            EndTailorPosition   = layout.EndTailorPosition;

            // Each binder is built only when its reference is set, so an unset reference keeps its
            // binder as constructed.
            if (layout.EndUIMeshObject) EndUIMeshObject.Build(layout.EndUIMeshObject.GetInstanceID());
            if (layout.StartUIMeshObject) StartUIMeshObject.Build(layout.StartUIMeshObject.GetInstanceID());
            if (layout.HandleUIMeshObject) HandleUIMeshObject.Build(layout.HandleUIMeshObject.GetInstanceID());
            if (layout.HeadUIPositionObject) HeadUIPositionObject.Build(layout.HeadUIPositionObject.GetInstanceID());
            if (layout.HeadUIMeshObject) HeadUIMeshObject.Build(layout.HeadUIMeshObject.GetInstanceID());

            Thickness                   = layout.Thickness;

            Color = layout.Color;

            return this;
        }

        /// <summary>
        /// Looks the layout up on refNode's game object rather than using refObject, and returns
        /// false when no layout is there.
        /// </summary>
        public override bool PostBind(BindingType type)
        {
            var layout = refNode.RefGameObject.GetComponent<CurvedLineArrowLayout>();
            return layout && Bind(layout, type);
        }

        /// <summary>
        /// Thickness and Color are not applied here; Bind sets them after the graphics are
        /// configured.
        /// </summary>
        internal void Solve(CurvedLineArrowLayout layout)
        {
            base.Solve(layout);

            layout.Sclar = Sclar;
            layout.MinArrowWidth = MinArrowWidth;

            layout.HandlePivot = HandlePivot;

            layout.StartTailorPosition  = StartTailorPosition;
            layout.EndTailorPosition    = EndTailorPosition;
        }

        private bool Bind(CurvedLineArrowLayout layout, BindingType type)
        {
            bool success = true;

            // The five references are resolved only when every bit of the Object flag is present
            // in type. When it is not, success stays true and configuration still runs.
            if ((type & BindingType.Object) == BindingType.Object)
            {
                EndUIMeshObject.Solve(refDocument, ref success, (GameObject go) => { layout.EndUIMeshObject = go; });
                StartUIMeshObject.Solve(refDocument, ref success, (GameObject go) => { layout.StartUIMeshObject = go; });
                HandleUIMeshObject.Solve(refDocument, ref success, (GameObject go) => { layout.HandleUIMeshObject = go; });
                HeadUIPositionObject.Solve(refDocument, ref success, (GameObject go) => { layout.HeadUIPositionObject = go; });
                HeadUIMeshObject.Solve(refDocument, ref success, (GameObject go) => { layout.HeadUIMeshObject = go; });
            }

            // ConfigGraphics and ConfigTailorPosition run before Thickness and Color are assigned,
            // and none of the four happens once a binder has cleared success.
            if (success)
            {
                layout.ConfigGraphics();
                layout.ConfigTailorPosition();

                layout.Thickness = Thickness;
                layout.Color = Color;
            }

            return success;
        }
        public override bool NeedToBinding { get; } = true;
    }
}
