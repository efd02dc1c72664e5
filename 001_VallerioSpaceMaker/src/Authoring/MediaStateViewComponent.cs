using Vallerio.SpaceMaker.Authoring;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class MediaStateViewComponent : BehaviourComponent
    {
        public override         ComponentType ComponentType { get; } = ComponentType.MediaStateView;
        public                              string        photoUrl;
        public                              string        playUrl;
        public                              string        pauseUrl;
        public                              string        stopUrl;
        public                              string        loadingUrl;
        /// <summary>
        /// Read on every access, so each sprite lookup in Solve goes through the singleton's
        /// current instance.
        /// </summary>
        private                             AuthoringFactorySO AuthoringFactorySO => ScriptableSingleton<AuthoringFactorySO>.Instance;

        public ComponentBinder<Image>  stateIconBinder = new ComponentBinder<Image>();
        public ComponentBinder<Button> stateButtonBinder = new ComponentBinder<Button>();

        public override bool NeedToBinding { get; } = true;

        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<MediaStateView>();
            if (component)
            {
                Solve(component);
            }
        }
        public override bool PostBind(BindingType type)
        {
            var component = refNode.RefGameObject.GetComponent<MediaStateView>();
            return component && Bind(component, type);
        }
        internal MediaStateViewComponent Build(MediaStateView mediaStateView)
        {
            base.Build(mediaStateView);

            // Only assigned references are recorded; a missing image or button leaves its binder
            // as constructed.
            if (mediaStateView.stateImage)
            {
                stateIconBinder.Build(mediaStateView.stateImage.gameObject.GetInstanceID());
            }

            if (mediaStateView.stateButton)
            {
                stateButtonBinder.Build(mediaStateView.stateButton.gameObject.GetInstanceID());
            }

            photoUrl      = "asset://" + (mediaStateView.photo ? mediaStateView.photo.name : string.Empty);
            playUrl       = "asset://" + (mediaStateView.play ? mediaStateView.play.name : string.Empty);
            pauseUrl      = "asset://" + (mediaStateView.pause ? mediaStateView.pause.name : string.Empty);
            stopUrl       = "asset://" + (mediaStateView.stop ? mediaStateView.stop.name : string.Empty);
            loadingUrl    = "asset://" + (mediaStateView.loading ? mediaStateView.loading.name : string.Empty);

            return this;
        }
        internal void Solve(MediaStateView mediaStateView)
        {
            base.Solve(mediaStateView);

            // Every sprite field is overwritten from the lookup, including those whose URL carries
            // no name.
            mediaStateView.photo     = AuthoringFactorySO.FindSprite(photoUrl);
            mediaStateView.play      = AuthoringFactorySO.FindSprite(playUrl);
            mediaStateView.pause     = AuthoringFactorySO.FindSprite(pauseUrl);
            mediaStateView.stop      = AuthoringFactorySO.FindSprite(stopUrl);
            mediaStateView.loading   = AuthoringFactorySO.FindSprite(loadingUrl);
        }

        private bool Bind(MediaStateView mediaStateView, BindingType type)
        {
            bool success = true;

            // Any overlap with the Component flag resolves both binders, which share the success
            // flag that Bind returns.
            if ((type & BindingType.Component) != BindingType.None)
            {
                stateIconBinder.Solve(refDocument, ref success, (Image pi) => { mediaStateView.stateImage = pi; });
                stateButtonBinder.Solve(refDocument, ref success, (Button btn) => { mediaStateView.stateButton = btn; });
            }

            return success;
        }
    }
}
