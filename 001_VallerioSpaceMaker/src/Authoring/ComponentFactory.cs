/*
 * Translates Unity components into the authoring Component types stored in the exported Document,
 * and supplies the XML element mapping for those types. A static constructor scans the loaded
 * assemblies once for instantiable implementors of Component and registers each under its simple
 * type name; the exporter and importer pass this as the override for the Document's component
 * member. The exporter calls CreateComponents for each GameObject, and it appends one authoring
 * component per recognized Unity component to the node, in the order GetComponents returns them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Cysharp.Threading.Tasks;
using Vallerio.SpaceMaker.Graphics;
using UnityEngine;
using UnityEngine.Video;
using Image = UnityEngine.UI.Image;
using RawImage = UnityEngine.UI.RawImage;
using Button = UnityEngine.UI.Button;
using Graphic = UnityEngine.UI.Graphic;
using Text = UnityEngine.UI.Text;
using CanvasScaler = UnityEngine.UI.CanvasScaler;
using GraphicRaycaster = UnityEngine.UI.GraphicRaycaster;
using AspectRatioFitter = UnityEngine.UI.AspectRatioFitter;
using SVGImage = Unity.VectorGraphics.SVGImage;
using RectMask2D = UnityEngine.UI.RectMask2D;
using LayoutElement = UnityEngine.UI.LayoutElement;
using TMP_InputField = TMPro.TMP_InputField;

namespace Vallerio.SpaceMaker.Authoring
{
    /// <summary>
    /// Component inside this namespace refers to Vallerio.SpaceMaker.Authoring.Component, which
    /// takes precedence over UnityEngine.Component brought in by using.
    /// </summary>
    public static class ComponentFactory
    {
        /// <summary>
        /// Built once, then shared by every XmlSerializer the exporter and importer create.
        /// </summary>
        public static XmlAttributes Attrs
        {
            get;
        }

        static ComponentFactory()
        {
            Attrs = new XmlAttributes();
            // Only assemblies loaded in the current AppDomain when the class is first used are
            // scanned; a type from an assembly loaded later gets no element.
            var instantiableImplementors = TypeEx.GetInstantiableImplementors(typeof(Component), System.AppDomain.CurrentDomain.GetAssemblies());
            foreach (var item in instantiableImplementors)
            {
                // The element name is the type's simple name, e.g. an ImageComponent is written as
                // an ImageComponent element, so these names have to be unique across assemblies.
                Attrs.XmlElements.Add(new XmlElementAttribute() { ElementName = item.Name, Type = item });
            }
        }

        /// <summary>
        /// Expects node.refDocument to be set already, since each created component copies it.
        /// </summary>
        public static async UniTask CreateComponents(GameObject gameObject, Node node, AuthorResourceServiceManager serviceManager)
        {
            var components = new List<UnityEngine.Component>();
            // The list is filled in the order the components sit on the GameObject, and that order
            // carries into node.Components.
            gameObject.GetComponents(components);

            foreach (var uniComponent in components)
            {
                Vallerio.SpaceMaker.Authoring.Component component;

                // Only the first two cases are awaited, because their builders are async and take
                // the service manager; every mapping in the inner switch is synchronous.
                switch (uniComponent)
                {
                    // Cases are tested top to bottom and the first matching type wins; an Image is
                    // handled here and never reaches the inner switch.
                    case Image _:
                        component = await new ImageComponent().BuildAsync(uniComponent as Image, serviceManager);
                        break;
                    case AutoPlayLayer _:
                        component = await new AutoPlayLayerComponent().Build(uniComponent as AutoPlayLayer, serviceManager);
                        break;
                    default:
                        switch (uniComponent)
                        {
                            // Each case copies the Unity component's state into a new authoring
                            // object through that type's Build overload.
                            case Canvas canvas:
                                component = new CanvasComponent().Build(canvas);
                                break;
                            case CanvasScaler scaler:
                                component = new CanvasScalerComponent().Build(scaler);
                                break;
                            case GraphicRaycaster raycaster:
                                component = new GraphicRaycasterComponent().Build(raycaster);
                                break;
                            case CanvasRenderer renderer:
                                component = new CanvasRendererComponent().Build(renderer);
                                break;
                            case AspectRatioFitter fitter:
                                component = new AspectRatioFitterComponent().Build(fitter);
                                break;
                            case SymbolGraphics symbol:
                                component = new SymbolComponent().Build(symbol);
                                break;
                            case SVGImage symbol:
                                component = new SVGImageComponent().Build(symbol);
                                break;
                            case RawImage image:
                                component = new RawImageComponent().Build(image);
                                break;
                            case Button button:
                                component = new ButtonComponent().Build(button);
                                break;
                            case TMP_InputField inputField:
                                component = new TMP_InputFieldComponent().Build(inputField);
                                break;
                            case TMPro.TextMeshProUGUI text:
                                component = new TextMeshProUGUIComponent().Build(text);
                                break;
                            case RectMask2D mask:
                                component = new RectMask2DComponent().Build(mask);
                                break;
                            case LayoutElement element:
                                component = new LayoutElementComponent().Build(element);
                                break;
                            case VideoPlayer player:
                                component = new VideoPlayerComponent().Build(player);
                                break;
                            case AudioSource source:
                                component = new AudioSourceComponent().Build(source);
                                break;
                            case StreamVideo streamVideo:
                                component = new StreamVideoComponent().Build(streamVideo);
                                break;
                            case TargetImage targetImage:
                                component = new TargetImageComponent().Build(targetImage);
                                break;
                            case MediaStateView mediaStateView:
                                component = new MediaStateViewComponent().Build(mediaStateView);
                                break;
                            case UrlAction urlAction:
                                component = new UrlActionComponent().Build(urlAction);
                                break;
                            case CheckSheetItemAction checkSheet:
                                component = new CheckSheetItemActionComponent().Build(checkSheet);
                                break;
                            case TriangleGraphics triangle:
                                component = new TriangleComponent().Build(triangle);
                                break;
                            case OvalGraphics oval:
                                component = new OvalComponent().Build(oval);
                                break;
                            case SquareGraphics square:
                                component = new SquareComponent().Build(square);
                                break;
                            case ParallelogramGraphics parallelogram:
                                component = new ParallelogramComponent().Build(parallelogram);
                                break;
                            case TrapezoidGraphics trapezoid:
                                component = new TrapezoidComponent().Build(trapezoid);
                                break;
                            case TextureGraphics texture:
                                component = new TextureGraphicsComponent().Build(texture);
                                break;
                            case ThickArrowsGraphics arrows:
                                component = new ThickArrowsComponent().Build(arrows);
                                break;
                            case AnchorDrawerGraphics anchorDrawerGraphics:
                                component = new AnchorDrawerComponent().Build(anchorDrawerGraphics);
                                break;

                            case LineArrowGraphics arrows:
                                component = new LineArrowComponent().Build(arrows);
                                break;
                            case CurvedLineArrowLayout arrows:
                                component = new CurvedLineArrowLayoutComponent().Build(arrows);
                                break;
                            // The importer later looks up the PlacedAssetComponent produced here
                            // to load dynamic nodes by item id.
                            case SpaceLayer space:
                                component = new SpaceLayerComponent().Build(space);
                                break;
                            case PlacedAsset asset:
                                component = new PlacedAssetComponent().Build(asset);
                                break;
                            case PlacedAssetAnimation animation:
                                component = new PlacedAssetAnimationComponent().Build(animation);
                                break;
                            // Unrecognized components, including Transform and RectTransform,
                            // produce null and are left out of the node.
                            default:
                                component = null;
                                break;
                        }

                        break;
                }

                // Each kept component records its document, node and source Unity component before
                // being appended to node.Components.
                if (component != null)
                {
                    component.refDocument = node.refDocument;
                    component.refNode = node;
                    component.refObject = uniComponent;
                    node.Components.Add(component);
                }
            }
        }
    }
}
