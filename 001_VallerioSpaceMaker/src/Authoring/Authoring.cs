/*
 * Exports a GameObject hierarchy to an XML Document and rebuilds hierarchies from such XML. The
 * exporter walks the scene tree depth first, turning each object into a Node plus authoring
 * components, and serializes the Document with XmlAttributeOverrides taken from NodeFactory and
 * ComponentFactory. The importer deserializes with the same overrides, so element names match in
 * both directions. Import then walks the Document's nodes, creates or instantiates a GameObject
 * for each, applies its components, and runs binding passes after each non-Object node and once at
 * the end. UrlAction is a clickable URL component that an ExportHelper on the same object
 * silences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Vallerio.SpaceMaker.Graphics;
using TMPro;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Image = UnityEngine.UI.Image;
using Object = UnityEngine.Object;

namespace Vallerio.SpaceMaker.Authoring
{
    /// <summary>
    /// Holds a URL, notifies a subscriber whenever it changes, and on click either hands the URL to
    /// ExternalAction or opens it through Application.OpenURL.
    /// </summary>
    public class UrlAction : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        [SerializeField] private string url;

        /// <summary>
        /// The setter stores whatever delegate is assigned, so a plain assignment replaces the
        /// previous subscriber.
        /// </summary>
        private Action<string> urlSubscribeAction;
        public string Url
        {
            get => url;
            set
            {
                // The value is stored before notifying, so a subscriber that reads Url sees the
                // new value.
                url = value;
                UrlSubscribeAction?.Invoke(url);
            }
        }

        public UnityAction<string> ExternalAction { get; set; }

        public Action<string> UrlSubscribeAction
        {
            get => urlSubscribeAction;
            set
            {
                // A new subscriber is called at once with the current Url, so it does not have to
                // wait for the next change.
                urlSubscribeAction = value;
                urlSubscribeAction?.Invoke(Url);
            }
        }

        public void DoExecute()
        {
            // Null and empty URLs only log a warning; nothing is opened.
            if (!string.IsNullOrEmpty(Url))
            {
                Application.OpenURL(Url);
            }
            else
            {
                Debug.LogWarning("url is empty");
            }
        }

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // While an ExportHelper sits on the same object, clicks do nothing at all.
            if (!GetComponent<ExportHelper>())
            {
                // ExternalAction takes precedence over opening the URL directly.
                if (ExternalAction != null)
                {
                    ExternalAction.Invoke(Url);
                }
                else
                {
                    DoExecute();
                }
            }
        }
    }

    /// <summary>
    /// Serializes a scene hierarchy to XML through Document and Node, passing the
    /// AuthorResourceServiceManager to the component builders and forwarding tokens to it.
    /// </summary>
    public class ContentStudioExporter : VallerioUtils.InSceneUniqueBehaviour
    {
        [SerializeField]
        private AuthorResourceServiceManager authorResourceServiceManager;

        public const string ExportFileName = "export.xml";
        public const string ExportDirectoryName = "Export";
        public const string Author = "Vallerio";

        public static ContentStudioExporter Instance(GameObject go)
        {
            return Instance<ContentStudioExporter>(go);
        }

        /// <summary>
        /// For example, with a persistentDataPath of P this gives P/Export/export.xml; the importer
        /// uses it as its default path.
        /// </summary>
        public static string FilePath => Path.Combine(Application.persistentDataPath, ExportDirectoryName, ExportFileName);
        public static string DirectoryPath => Path.Combine(Application.persistentDataPath, ExportDirectoryName);


        public void SetUserToken(string userToken)
        {
            authorResourceServiceManager.AddUserToken(userToken);
        }

        public void SetAppToken(string appToken)
        {
            authorResourceServiceManager.AddAppToken(appToken);
        }

        /// <summary>
        /// Awaits the whole write, so the file is complete and the job flagged done when the
        /// returned task finishes.
        /// </summary>
        public async UniTask SaveToAsset(RxJob rxJob, GameObject rootGameObject, string filePath, string author, string version)
        {
            await Write(rxJob, rootGameObject, filePath, author, version);
        }

        private async UniTask Write(RxJob job, GameObject rootGameObject, string filePath, string author, string version)
        {
            // The writer is opened before the hierarchy is walked and closed only after
            // serialization.
            var wr = new StreamWriter(filePath);
            var doc = new Document()
            {
                author = author,
                version = version
            };

            // Only this top-level call passes a result callback, so doc.node ends up as the root's
            // node once its entire subtree has been built.
            await ToExplain(doc, rootGameObject, null, n => doc.node = n);

            // The overrides map the node and component members to one XML element per concrete
            // type; Read uses the same overrides, so files written here can be read back.
            var c = new XmlAttributeOverrides();
            c.Add(typeof(Document), "node", NodeFactory.Attrs);
            c.Add(typeof(Document), "component", ComponentFactory.Attrs);

            var t = new XmlWriterSettings();
            t.Indent = true;
            t.Encoding = System.Text.Encoding.UTF8;

            var xmlSerializer = new XmlSerializer(typeof(Document), c);
            xmlSerializer.Serialize(wr, doc);
            wr.Close();
            // job is optional; with null nothing is signalled.
            if (job != null)
            {
                job.IsDone = true;
            }
        }

        /// <summary>
        /// Builds the node for one GameObject, attaches it under parentNode, then recurses into the
        /// children in transform order.
        /// </summary>
        public async UniTask ToExplain(Document document,
            GameObject gameObject,
            Node parentNode,
            UnityAction<Node> result)
        {
            // An ExportIgnore component drops the object and its whole subtree; its
            // excludeComponents and excludeChilds flags are not consulted here.
            if (gameObject.TryGetComponent<ExportIgnore>(out var ignore))
            {
                return;
            }

            // Objects carrying a TMP_SelectionCaret are skipped along with their children.
            if (gameObject.TryGetComponent<TMP_SelectionCaret>(out var caret))
            {
                return;
            }

            Node node;
            // Objects marked with ExportHelper become asset nodes built from the helper; all
            // others become plain nodes.
            if (gameObject.TryGetComponent<ExportHelper>(out var helper))
            {
                node = NodeFactory.CreateAsset(gameObject, helper);
            }
            else
            {
                node = NodeFactory.CreateNode(gameObject);
            }

            // refDocument is set first so Build and the component builders can reach the document.
            node.refDocument = document;
            node.Build(gameObject);
            await ComponentFactory.CreateComponents(gameObject, node, authorResourceServiceManager);
            // The root call has no parent; every node is appended to its parent before its own
            // children are visited.
            parentNode?.Childs.Add(node);
            document.Mapping(node);

            foreach (UnityEngine.Transform child in gameObject.transform)
            {
                await ToExplain(document, child.gameObject, node, null);
            }

            // After a non-Object node and its subtree are done, the walk waits for the end of the
            // frame before returning to the parent.
            if (node.NodeType != NodeType.Object)
            {

                await UniTask.WaitForEndOfFrame(this);
            }

            // Called only after the whole subtree is complete.
            result?.Invoke(node);
        }
    }

    /// <summary>
    /// Reads an XML Document from a file or a string and rebuilds the GameObject hierarchy, either
    /// as a coroutine reporting into an RxJob or as an awaitable task.
    /// </summary>
    public class ContentStudioImporter : VallerioUtils.InSceneUniqueBehaviour
    {
        [SerializeField]
        public Camera mainCamera;

        [SerializeField]
        private AuthorResourceServiceManager authorResourceServiceManager;

        [SerializeField]
        public UnityEvent<RectAssetNode, GameObject> assetLoadEvent;

        [SerializeField]
        public UnityEvent<Node, GameObject> nodeLoadEvent;

        private readonly AuthoringVersionHelper authoringVersionHelper = new AuthoringVersionHelper();

        /// <summary>
        /// The first GameObject generated in the current load; cleared at the start of each load
        /// and returned by LoadToAssetAsync.
        /// </summary>
        private GameObject rootGameObject;

        public static ContentStudioImporter Instance(GameObject go)
        {
            return Instance<ContentStudioImporter>(go);
        }

        /// <summary>
        /// Pushes mainCamera into the shared AuthoringFactorySO each time this component is
        /// enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            Settings(mainCamera);
        }

        public void Settings(Camera camera)
        {
            AuthoringFactorySO.Instance.worldCamera = camera;
        }

        public void SetUserToken(string userToken)
        {
            authorResourceServiceManager.AddUserToken(userToken);
        }

        public void SetAppToken(string appToken)
        {
            authorResourceServiceManager.AddAppToken(appToken);
        }

        /// <summary>
        /// Starts the coroutine and returns at once; completion and failures are reported through
        /// job, and a missing file sets the job's exception immediately. Unlike LoadToAssetAsync,
        /// no version validation is done here.
        /// </summary>
        public void LoadToAsset(RxJob job, GameObject rootObject, string filePath = "")
        {
            rootGameObject = null;
            // A null or empty path falls back to the exporter's default file.
            if (string.IsNullOrEmpty(filePath)) filePath = ContentStudioExporter.FilePath;
            var doc = Read(filePath);

            if (doc != null)
            {
                doc.Mode = ExecuteMode.Import;
                doc.Options = ImporterOptions.InactiveScene;
                // The check sheet watcher is reset before each load starts generating.
                CheckSheetWatcher.Instance.Reset();
                StartCoroutine(Generate(job, doc, rootObject));
            }
            else
            {
                if (job != null)
                {
                    job.Exception = new Exception("LoadToAsset fail !!!");
                    job.IsDone = true;
                }
            }
        }

        /// <summary>
        /// Throws when the file does not exist; otherwise returns the first GameObject created,
        /// after every node has been generated and the final binding pass has run.
        /// </summary>
        public async UniTask<GameObject> LoadToAssetAsync(GameObject rootObject, string filePath = "")
        {
            rootGameObject = null;
            if (string.IsNullOrEmpty(filePath))
                filePath = ContentStudioExporter.FilePath;
            var document = Read(filePath);

            if (document != null)
            {
                authoringVersionHelper.ValidateVersion(document.version);
                document.Mode = ExecuteMode.Import;
                document.Options = ImporterOptions.InactiveScene;
                CheckSheetWatcher.Instance.Reset();
                await GenerateAsync(document, rootObject);
            }
            else
            {
                throw new Exception("LoadToAsset fail !!!");
            }

            return rootGameObject;
        }

        /// <summary>
        /// Returns null when the file is missing. Prefers the document's top-level component;
        /// otherwise returns the first root-node component that is a T.
        /// </summary>
        public T LoadComponentFromFile<T>(string path) where T : Component
        {
            var document = Read(path);

            if (document == null)
                return null;

            authoringVersionHelper.ValidateVersion(document.version);

            if (document.component is T obj)
            {
                return obj;
            }

            // For example, with root components [CanvasComponent, ImageComponent] and T =
            // ImageComponent, the Select yields [null, image] and the image is returned; if none
            // matches the result is null.
            return document.node.Components.Select(component => component as T).FirstOrDefault(r => r != null);
        }

        /// <summary>
        /// Same lookup as LoadComponentFromFile, but from XML text; null or empty text returns
        /// null.
        /// </summary>
        public T LoadComponentFromData<T>(string xmlResponseData) where T : Component
        {
            var document = ReadByXMLData(xmlResponseData);

            if (document == null)
                return null;

            authoringVersionHelper.ValidateVersion(document.version);

            if (document.component is T obj)
            {
                return obj;
            }

            return document.node.Components.Select(component => component as T).FirstOrDefault(r => r != null);
        }

        /// <summary>
        /// Returns null for a missing file instead of throwing; malformed XML still makes
        /// Deserialize throw.
        /// </summary>
        public Document Read(string path)
        {
            if (File.Exists(path))
            {
                // The reader is disposed even if deserialization throws.
                using (var streamFile = new StreamReader(path))
                {
                    var c = new XmlAttributeOverrides();
                    c.Add(typeof(Document), "node", NodeFactory.Attrs);
                    c.Add(typeof(Document), "component", ComponentFactory.Attrs);
                    return new XmlSerializer(typeof(Document), c).Deserialize(streamFile) as Document;
                }
            }
            else
            {
                return null;
            }
        }
        
        public Document ReadByXMLData(string xmlData)
        {
            if (!string.IsNullOrEmpty(xmlData))
            {
                using (var streamFile = new StringReader(xmlData))
                {
                    var c = new XmlAttributeOverrides();
                    c.Add(typeof(Document), "node", NodeFactory.Attrs);
                    c.Add(typeof(Document), "component", ComponentFactory.Attrs);
                    return new XmlSerializer(typeof(Document), c).Deserialize(streamFile) as Document;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each node is parented to its parent's RefGameObject, so a parent must already be
        /// generated when its children come up in the enumeration; top-level nodes go under
        /// rootObject.
        /// </summary>
        private async UniTask GenerateAsync(Document document, GameObject rootObject)
        {
            // Gives up one frame before generation when playing; in edit mode it runs without
            // yielding.
            if (Application.isPlaying)
                await UniTask.Yield();

            await foreach (var node in document.node.GetEnumerable().ToUniTaskAsyncEnumerable())
            {
                var root = node.Parent != null ? node.Parent.RefGameObject : rootObject;
                await ToGenerate(document, node, root);

                // Pending bindings are processed after every non-Object node, followed by a frame
                // yield when playing.
                if (node.NodeType != NodeType.Object)
                {
                    document.ProcessPostBinding(BindingType.All);
                    if (Application.isPlaying)
                        await UniTask.Yield();
                }

                if (node is RectAssetNode assetNode)
                {
                    // Both events receive this importer's own GameObject as their second argument,
                    // not the object just created.
                    assetLoadEvent?.Invoke(assetNode, gameObject);
                }
                else
                {
                    nodeLoadEvent?.Invoke(node, gameObject);
                }
            }

            // A final pass after all nodes; anything still queued is only logged as a warning, not
            // thrown.
            document.ProcessPostBinding(BindingType.All);

            if (document.BindingComponents.Count > 0)
            {
                Debug.LogWarning("Generate BindingComponents is not all binding");
            }
        }

        /// <summary>
        /// Creates the node's GameObject, records the first one of the load as rootGameObject,
        /// applies the components, then maps the node into the document.
        /// </summary>
        private async UniTask ToGenerate(Document document, Node node, GameObject rootObject)
        {
            node.refDocument = document;
            GameObject gameObejct = null;
            // Dynamic nodes must carry a PlacedAsset component, whose item id selects the
            // addressable to instantiate; without one this throws.
            if (node.LoadType == LoadType.Dynamic)
            {
                var placedAssetCompoennt = node.Components
                    .Where(component => component.ComponentType == ComponentType.PlacedAsset)
                    .Select(c => (PlacedAssetComponent)c)
                    .FirstOrDefault() ?? throw new Exception("PlacedAssetCompoennt is null");
                gameObejct = await DynamicConfigDefault(node, placedAssetCompoennt.assetMeta.itemId, rootObject);
            }
            else
            {
                gameObejct = ConfigDefault(node, rootObject);
            }

            if (rootGameObject == null)
            {
                rootGameObject = gameObejct;
            }

            await ToCompoenents(node, gameObejct);
            document.Mapping(node);
        }

        private GameObject ConfigDefault(Node node, GameObject rootObject)
        {
            // A RectTransform is added at creation when the node's transform is a RectTransform;
            // otherwise the default Transform is used.
            var gameObject = node.Transform switch
            {
                RectTransform _ => new GameObject(node.name, typeof(UnityEngine.RectTransform)),
                _ => new GameObject(node.name)
            };

            if (rootObject)
            {
                // The one-argument SetParent keeps the world position; Solve is called only after
                // parenting.
                gameObject.transform.SetParent(rootObject.transform);
            }

            node.Solve(gameObject);

            return gameObject;
        }

        private async UniTask<GameObject> DynamicConfigDefault(Node node, int itemId, GameObject rootObject)
        {
            // Three awaited steps: fetch the asset metadata for the current platform, load the
            // catalog locations of its first resource, and take the first location whose type is
            // GameObject; the loaded prefab is then instantiated, with an empty progress callback.
            var addressableAssetMetaResponse = await authorResourceServiceManager.GetAddressableAsset(itemId, AuthoringConstants.GetPlatformName());
            var loc = (await authorResourceServiceManager.LoadAddressableLocations(addressableAssetMetaResponse.resources.First().catalogUri))
                .Where(loc => loc.ResourceType == typeof(GameObject)).FirstOrDefault();
            var gameObject = Instantiate(await authorResourceServiceManager.LoadAddressableAsset<GameObject>(loc, (progress) =>
            {
            }));

            if (rootObject)
            {
                gameObject.transform.SetParent(rootObject.transform);
            }

            node.Solve(gameObject);

            return gameObject;
        }

        private async UniTask ToCompoenents(Node node, GameObject gameObject)
        {
            // References are set before Process so each component can reach its node and document.
            // Components needing binding are queued for ProcessPostBinding, and dynamic processing
            // is awaited one component at a time in list order.
            foreach (var compoennt in node.Components)
            {
                compoennt.refNode = node;
                compoennt.refDocument = node.refDocument;
                compoennt.Process(gameObject);

                if (compoennt.NeedToBinding)
                {
                    node.refDocument.AddBindingComponent(compoennt);
                }

                if (compoennt.NeedToDynamicProcess)
                {
                    await compoennt.DynamicProcess(authorResourceServiceManager, gameObject);
                }
            }
        }

        /// <summary>
        /// Like GenerateAsync, this waits for each ToGenerate, so dynamic asset loads and
        /// DynamicProcess finish before later nodes or the binding passes run.
        /// </summary>
        private IEnumerator Generate(RxJob job, Document document, GameObject rootObject)
        {
            if (Application.isPlaying)
                yield return new WaitForEndOfFrame();

            // Same per-node sequence as GenerateAsync, with end-of-frame waits in place of yields.
            foreach (var node in document.node.GetEnumerable())
            {
                var root = node.Parent != null ? node.Parent.RefGameObject : rootObject;
                // Waits until the node, including any awaited work inside, is fully built.
                yield return ToGenerate(document, node, root).ToCoroutine(exception =>
                {
                    // A failing node records its exception on the job and the loop moves on to the
                    // next node; the job is flagged done only after the final pass.
                    if (job != null)
                        job.Exception = exception;
                });

                if (node.NodeType != NodeType.Object)
                {
                    document.ProcessPostBinding(BindingType.All);
                    if (Application.isPlaying)
                        yield return new WaitForEndOfFrame();
                }

                if (node is RectAssetNode assetNode)
                {
                    assetLoadEvent?.Invoke(assetNode, gameObject);
                }
                else
                {
                    nodeLoadEvent?.Invoke(node, gameObject);
                }
            }

            document.ProcessPostBinding(BindingType.All);

            if (document.BindingComponents.Count > 0)
            {
                Debug.LogWarning("Generate BindingComponents is not all binding");
            }

            if (job != null)
            {
                job.IsDone = true;
            }
        }
    }
}
