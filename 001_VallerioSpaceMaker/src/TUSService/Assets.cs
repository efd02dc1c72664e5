using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// One color preset: the materials and renderers it refers to, exposed both as serialized fields
/// and as read-only properties that return the same lists.
/// </summary>
[Serializable]
public class ColorPreset
{
    [UnityEngine.SerializeField]
    public List<UnityEngine.Material> referenceMaterials;
    [UnityEngine.SerializeField]
    public List<UnityEngine.Renderer> referenceRednedrer;
    public List<UnityEngine.Material> ReferenceMaterials => referenceMaterials;
    public List<UnityEngine.Renderer> ReferenceRednedrer => referenceRednedrer;
}

[CreateAssetMenu(fileName = "AddressableResourceMetaSO", menuName = "MapStudioAuthoring/AddressableResourceMetaSO")]
public class AddressableResourceMetaSO : ScriptableObject
{
    [SerializeField]
    private List<ColorPreset> colorPresets;
    public List<ColorPreset> ColorPresets => colorPresets;

    /// <summary>
    /// Maps the renderers of the preset at the given index to their object names. An index outside
    /// colorPresets throws ArgumentOutOfRangeException.
    /// </summary>
    public List<string> ReferenceRendererName(int colorPresetIndex)
    {
        return colorPresets[colorPresetIndex].ReferenceRednedrer.Select(r => r.name).ToList();
    }

    /// <summary>
    /// Returns the preset's own list rather than a copy, so changes the caller makes to it change
    /// the asset's data.
    /// </summary>
    public List<Material> ReferenceMaterial(int colorPresetIndex)
    {
        return colorPresets[colorPresetIndex].referenceMaterials;
    }
}

[CreateAssetMenu(fileName = "AnimationCurveSO", menuName = "ScriptableObjects/AnimationCurveSO", order = 1)]
public class AnimationCurveSO : ScriptableObject
{
    [Header("Position")]
    public AnimationCurve positionLinearGraph;
    public AnimationCurve positionEaseInCurve;
    public AnimationCurve positionEaseOutCurve;
    public AnimationCurve positionEaseInOutCurve;

    [Header("Rotation")]
    public AnimationCurve rotationLinearGraph;
    public AnimationCurve rotationEaseInCurve;
    public AnimationCurve rotationEaseOutCurve;
    public AnimationCurve rotationEaseInOutCurve;

    [Header("Scale")]
    public AnimationCurve scaleLinearGraph;
    public AnimationCurve scaleEaseInCurve;
    public AnimationCurve scaleEaseOutCurve;
    public AnimationCurve scaleEaseInOutCurve;

    #region Get AnimationCurve
    /// <summary>
    /// Picks one of the twelve serialized curves by animation kind and easing, for example Rotation
    /// with EaseOut gives rotationEaseOutCurve. Any combination not listed gets a new curve with no
    /// keys instead of null.
    /// </summary>
    public AnimationCurve GetAnimationCurve(AnimType type, AnimEaseType easeType)
    {
        AnimationCurve curve;

        switch (type)
        {
            case AnimType.Position:
                if (easeType == AnimEaseType.EaseIn)
                    curve = positionEaseInCurve;
                else if (easeType == AnimEaseType.EaseOut)
                    curve = positionEaseOutCurve;
                else if (easeType == AnimEaseType.EaseInOut)
                    curve = positionEaseInOutCurve;
                else if (easeType == AnimEaseType.Linear)
                    curve = positionLinearGraph;
                else
                    curve = new AnimationCurve();
                break;
            case AnimType.Rotation:
                if (easeType == AnimEaseType.EaseIn)
                    curve = rotationEaseInCurve;
                else if (easeType == AnimEaseType.EaseOut)
                    curve = rotationEaseOutCurve;
                else if (easeType == AnimEaseType.EaseInOut)
                    curve = rotationEaseInOutCurve;
                else if (easeType == AnimEaseType.Linear)
                    curve = rotationLinearGraph;
                else
                    curve = new AnimationCurve();
                break;
            case AnimType.Scale:
                if (easeType == AnimEaseType.EaseIn)
                    curve = scaleEaseInCurve;
                else if (easeType == AnimEaseType.EaseOut)
                    curve = scaleEaseOutCurve;
                else if (easeType == AnimEaseType.EaseInOut)
                    curve = scaleEaseInOutCurve;
                else if (easeType == AnimEaseType.Linear)
                    curve = scaleLinearGraph;
                else
                    curve = new AnimationCurve();
                break;
            // Unknown animation kinds fall through to an empty curve as well, so callers always
            // get a non-null curve back.
            default:
                curve = new AnimationCurve();
                break;
        }

        return curve;
    }
    #endregion
}

/// <summary>
/// uesd to find sprite
/// </summary>
[CreateAssetMenu(fileName = "AuthoringFactorySO", menuName = "ScriptableObjects/AuthoringFactorySO", order = 10)]
public class AuthoringFactorySO : Vallerio.ScriptableSingleton<AuthoringFactorySO>
{
    /// <summary>
    /// Scheme prefixes for references. Only AssetSchema is used in this file, as the prefix
    /// stripped by the Find methods and added by GenMaterialUrl.
    /// </summary>
    public const string HttpSchema = "http://";
    public const string HttpsSchema = "https://";
    public const string AssetSchema = "asset://";

    [DisplayWithoutEdit]
    public Camera worldCamera;

    [SerializeField]
    public SerializableDictionary<string, Sprite> sprites = new SerializableDictionary<string, Sprite>();
    [SerializeField]
    public SerializableDictionary<string, TMP_FontAsset> tmpFontAssets = new SerializableDictionary<string, TMP_FontAsset>();
    [SerializeField]
    public SerializableDictionary<string, Material> materials = new SerializableDictionary<string, Material>();
    [SerializeField]
    public SerializableDictionary<string, ScriptableObject> scriptableObjects = new SerializableDictionary<string, ScriptableObject>();

    /// <summary>
    /// Callers should check this before FindSprite or FindMaterial, because those methods strip the
    /// prefix by length without checking it.
    /// </summary>
    public bool IsAssetSchema(string url)
    {
        return url.StartsWith(AssetSchema);
    }

    public Sprite FindSprite(string url)
    {
        string key = url.Substring(AssetSchema.Length);
        if(sprites.TryGetValue(key, out var sprite))
        {
            return sprite;
        }

        //resource not found
        return null;
    }

    /// <summary>
    /// Looks up by plain name, with no scheme. A stored object of a different type comes back as
    /// null through the "as" cast, the same result as a missing key.
    /// </summary>
    public T FindScriptableObject<T>(string name) where T : ScriptableObject
    {
        if(scriptableObjects.TryGetValue(name, out var so))
        {
            return so as T;
        }

        return null;
    }

    /// <summary>
    /// Also takes a plain name without a scheme, and returns null when the name is not registered.
    /// </summary>
    public TMP_FontAsset FindTMP_FontAsset(string name)
    {
        if(tmpFontAssets.TryGetValue(name, out var tmpFont))
        {
            return tmpFont;
        }
        return null;
    }

    public Material FindMaterial(string url)
    {
        string key = url.Substring(AssetSchema.Length);
        if (materials.TryGetValue(key, out var material))
        {
            return material;
        }

        //resource not found
        return null;
    }

    public string GenMaterialUrl(Material material)
    {
        // The "!material" test uses Unity's object bool operator, which also counts destroyed
        // materials as missing.
        if (!material || string.IsNullOrEmpty(material.name))
        {
            return null;
        }
        // Only the key is checked. The stored material does not have to be the same instance as
        // the argument for the url to be produced.
        if (materials.TryGetValue(material.name, out var materialObject))
        {
            return AssetSchema + material.name;
        }
        return null;
    }
}

/// <summary>
/// Plays one looping or one-shot animation on a placed object. Update adds frame time, waits out
/// Delay, then evaluates the chosen curve against the start position, rotation or scale captured by
/// SetStartTransform.
/// </summary>
public class PlacedAssetAnimation : MonoBehaviour
{
    [field: SerializeField]
    [field: DisplayWithoutEdit]
    public AnimType Type { get; private set; }
    [field: SerializeField]
    [field: DisplayWithoutEdit]
    public string Name { get; private set; }
    [field: SerializeField]
    [field: DisplayWithoutEdit] 
    public AnimEaseType EaseType { get; private set; }
    [field: SerializeField]
    [field: DisplayWithoutEdit] 
    public float Duration { get; private set; } = 1;
    [field: SerializeField]
    [field: DisplayWithoutEdit] 
    public float Delay { get; private set; }
    [field: SerializeField]
    [field: DisplayWithoutEdit] 
    public bool Iteration { get; private set; }
    [field: SerializeField]
    [field: DisplayWithoutEdit] 
    public AnimDirection Direction { get; private set; }

    /// <summary>
    /// Needs to be set through SetPropertyValues or SetCurveSO before playing starts, because
    /// PlayAnim reads a curve from it on every animated frame.
    /// </summary>
    [SerializeField]
    [DisplayWithoutEdit]
    private AnimationCurveSO curveSO;
    [SerializeField]
    [DisplayWithoutEdit]
    private AnimationCurve animationCurve;
    
    /// <summary>
    /// Baseline for all three animation kinds. Position and scale are computed from these values,
    /// and rotation targets are built from startRot.
    /// </summary>
    private Vector3 startPos;
    private Quaternion startRot;
    private Vector3 startScale;

    /// <summary>
    /// Maximum offset from the baseline: a curve value of 1 moves Y by 0.35 units, or scales by
    /// 1.35 or 0.65 depending on direction.
    /// </summary>
    [SerializeField]
    private float posRange = 0.35f;

    public bool IsPlaying { get; private set; }

    /// <summary>
    /// Counts from 0 at the start of each cycle, including the delay. Because cycles reset it to 0,
    /// Delay is waited out again before each iteration.
    /// </summary>
    private float elapsedTime;

    /// <summary>
    /// Sign applied to the curve offset: 1 goes up, grows or spins forward, and -1 goes the other
    /// way.
    /// </summary>
    [SerializeField]
    [DisplayWithoutEdit]
    private int animDir = 1;

    /// <summary>
    /// Finished-cycle counter. Its parity picks the direction for Both with iteration. Setting
    /// iteration through OnSetAnimIteration starts it at -1, so the first completed cycle makes it
    /// 0 and keeps the forward direction.
    /// </summary>
    [SerializeField]
    [DisplayWithoutEdit]
    private int iterationCount;

    /// <summary>
    /// Setters for outside callers. They exist only while the component is enabled, so callers must
    /// check them for null.
    /// </summary>
    public System.Action<AnimType> OnSetAnimType;
    public System.Action<string> OnSetAnimName;
    public System.Action<AnimEaseType> OnSetAnimEaseType;
    public System.Action<float> OnSetAnimDuration;
    public System.Action<float> OnSetAnimDelay;
    public System.Action<bool> OnSetAnimIteration;
    public System.Action<AnimDirection> OnSetAnimDirection;

    private void Awake()
    {
        SetStartTransform();
    }


    /// <summary>
    /// Creates the setter delegates each time the component is enabled, and OnDisable clears them.
    /// </summary>
    private void OnEnable()
    {
        OnSetAnimType = (AnimType type) => Type = type;
        OnSetAnimName = (string name) => Name = name;
        OnSetAnimEaseType = (AnimEaseType easeType) => EaseType = easeType;
        OnSetAnimDuration = (float duration) => Duration = duration;
        OnSetAnimDelay = (float delay) => Delay = delay;
        // Turning iteration on sets iterationCount to -1 and turning it off sets it to 0, so the
        // parity used by SwitchDirection restarts from a known value.
        OnSetAnimIteration = (bool iteration) => { Iteration = iteration; iterationCount = Iteration ? -1 : 0; };
        OnSetAnimDirection = (AnimDirection direction) =>
        {
            Direction = direction;
            // Both keeps the current animDir, so a reversing animation continues from whichever
            // way it was last going.
            if (direction != AnimDirection.Both)
            {
                animDir = direction == AnimDirection.Forward ? 1 : -1;
            }
        };
    }

    private void OnDisable()
    {
        OnSetAnimType = null;
        OnSetAnimName = null;
        OnSetAnimEaseType = null;
        OnSetAnimDuration = null;
        OnSetAnimDelay = null;
        OnSetAnimIteration = null;
        OnSetAnimDirection = null;
    }

    /// <summary>
    /// Each playing frame re-applies Direction and then plays. After a non-repeating cycle ends,
    /// IsPlaying stays true, but nothing moves any more because elapsedTime keeps exceeding the
    /// duration.
    /// </summary>
    private void Update()
    {
        if (IsPlaying)
        {
            elapsedTime += Time.deltaTime;
            // Skips the frame while still inside the delay. PlayAnim repeats the check with <= to
            // also skip the frame where the time equals the delay exactly.
            if (elapsedTime < Delay) { return; }

            // Re-applied every frame, so Forward or Backward overrides whatever SwitchDirection
            // set, and only Both can reverse between cycles.
            SetDirection(Direction);
            PlayAnim(Type, EaseType, Delay);
        }
    }

    /// <summary>
    /// Stores the configuration, captures the current transform as the baseline and starts playing.
    /// It does not reset elapsedTime, iterationCount or animDir.
    /// </summary>
    public void SetPropertyValues(AnimType type, string name, AnimEaseType easeType, float duration, float delay, bool iteration, AnimDirection direction, AnimationCurveSO animationCurveSO)
    {
        curveSO = animationCurveSO;
        Type = type;
        Name = name;
        EaseType = easeType;
        Duration = duration;
        Delay = delay;
        Iteration = iteration;
        Direction = direction;
        // Captures the baseline after the fields are set, so a reconfigured animation starts from
        // where the object is now.
        SetStartTransform();
        IsPlaying = true;
    }

    public void SetCurveSO(AnimationCurveSO so)
    {
        curveSO = so;
    }

    public void SetIsPlay(bool isPlay)
    {
        IsPlaying = isPlay;
    }

    private void SetDirection(AnimDirection dir)
    {
        switch (dir)
        {
            case AnimDirection.Forward:
                animDir = 1;
                break;
            case AnimDirection.Backward:
                animDir = -1;
                break;
            // Both leaves animDir alone, because SwitchDirection manages it at the end of each
            // cycle.
            case AnimDirection.Both:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 양방향 애니메이션의 방향전환을 진행하는 함수
    /// </summary>
    /// <param name="dir">애니메이션 진행 방향</param>
    /// <param name="iteration">반복 진행 여부</param>
    private void SwitchDirection(AnimDirection dir, bool iteration)
    {
        // Only used for reversing loops. For example, with iterationCount 1 after the first cycle
        // animDir becomes -1, and with 2 it becomes 1 again.
        if (dir == AnimDirection.Both && iteration)
        {
            animDir = iterationCount % 2 == 0 ? 1 : -1;
        }
    }

    private void PlayAnim(AnimType type, AnimEaseType easeType, float delay)
    {
        // Guards the exact-delay frame that Update lets through, where passed time would be 0.
        if (elapsedTime <= delay) { return; }

        // The curve is fetched again every frame, so changes to Type or EaseType made through the
        // setters take effect right away.
        animationCurve = curveSO.GetAnimationCurve(type, easeType);

        switch (type)
        {
            case AnimType.Position:
                Float(startPos.y, delay, Duration, Iteration);
                break;
            case AnimType.Rotation:
                Spin(delay, Duration, Iteration, easeType);
                break;
            case AnimType.Scale:
                SwellShrink(delay, Duration, Iteration);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Records the baseline that animations are relative to and that ResetToStartTransform
    /// restores.
    /// </summary>
    public void SetStartTransform()
    {
        startPos = transform.position;
        startRot = transform.rotation;
        startScale = transform.localScale;
    }

    public void ResetToStartTransform()
    {
        transform.position = startPos;
        transform.rotation = startRot;
        transform.localScale = startScale;
    }

    /// <summary>
    /// Restarts the cycle clock. This also re-applies Delay, because Update compares elapsedTime
    /// with Delay again.
    /// </summary>
    public void ResetElapsedTime()
    {
        elapsedTime = 0f;
    }

    #region AnimType Position
    /// <summary>
    /// Moves only the Y coordinate. X and Z are read from the current position, so other movement
    /// on those axes is kept.
    /// </summary>
    private void Float(float startYPos, float delay, float duration, bool iteration)
    {
        float passedTime = elapsedTime - delay;  //최종 경과시간
        // Inside the cycle, the ratio runs from 0 to 1, for example 0.5 seconds into a 2-second
        // duration gives 0.25 as the curve input.
        if (passedTime <= duration)
        {
            float ratio = passedTime / duration;
            float curveEvaluatedSpread = animationCurve.Evaluate(ratio);

            // 지정된 범위 내에서 상하 반복
            Vector3 newPos = transform.position;
            // With a curve value of 0.5 and animDir -1, Y becomes startY - 0.175.
            newPos.y = startYPos + (animDir * (curveEvaluatedSpread * posRange));  // Y축 이동
            transform.position = newPos;
        }
        else
        {
            // A finished cycle without iteration leaves the object at its last evaluated position.
            if (iteration)
            {
                iterationCount++;
                ResetElapsedTime();
                SwitchDirection(Direction, iteration);
            }
        }
    }
    #endregion

    #region AnimType Scale
    /// <summary>
    /// Scales uniformly around the start scale. The curve result gives the fractional change on
    /// every axis.
    /// </summary>
    private void SwellShrink(float delay, float duration, bool iteration)
    {
        float passedTime = elapsedTime - delay;
        if (passedTime <= duration)
        {
            float ratio = passedTime / duration;
            float curveEvaluatedSpread = animationCurve.Evaluate(ratio);

            // For a start scale of (2,2,2), a curve value of 1 and animDir 1, the result is
            // (2.7,2.7,2.7).
            Vector3 newScale = startScale * (1 + (animDir * curveEvaluatedSpread * posRange));
            transform.localScale = newScale;
            transform.localScale = newScale;
        }
        else
        {
            if (iteration)
            {
                iterationCount++;
                ResetElapsedTime();
                SwitchDirection(Direction, iteration);
            }
        }
    }
    #endregion

    #region AnimType Rotation
    /// <summary>
    /// Spins around the world-up axis. Linear adds a fixed step per frame, while eased modes steer
    /// toward a curve-driven angle from startRot.
    /// </summary>
    private void Spin(float delay, float duration, bool iteration, AnimEaseType easeType)
    {
        //경과시간을 통한 회전 속도 계산
        float rotationSpeed = 360f / duration;
        float validatedElapsedTime = elapsedTime - delay;
        float ratio = validatedElapsedTime / duration;

        // rotationSpeed is degrees per second for one full turn per duration, for example 180 for
        // a 2-second duration.
        if (validatedElapsedTime <= duration)
        {
            switch (easeType)
            {
                // Linear adds angle frame by frame instead of computing it from the ratio, so the
                // total turn depends on the summed frame times within the cycle.
                case AnimEaseType.Linear:
                    // 선형 회전
                    float angle = animDir * rotationSpeed * Time.deltaTime;
                    transform.Rotate(0f, angle, 0f);
                    break;
                case AnimEaseType.EaseIn:
                case AnimEaseType.EaseOut:
                case AnimEaseType.EaseInOut:
                    float curveEvaluatedSpread = animationCurve.Evaluate(ratio);

                    // The target is startRot turned by 360 times the curve value, and its sign
                    // follows animDir. Lerp then moves part of the way from the current rotation
                    // by the eased ratio.
                    Quaternion endRotation = Quaternion.AngleAxis(360 * animDir * curveEvaluatedSpread, Vector3.up);
                    transform.rotation = Quaternion.Lerp(transform.rotation, startRot * endRotation, EaseWithoutCurve(easeType, ratio));
                    break;
                default:
                    break;
            }

        }
        else
        {
            // After the cycle ends, the rotation is pulled toward startRot turned a full 360
            // degrees, using the ratio that is now above 1.
            transform.rotation = Quaternion.Lerp(transform.rotation, startRot * Quaternion.AngleAxis(360, Vector3.up), ratio);

            if (iteration)
            {
                iterationCount++;
                ResetElapsedTime();
                SwitchDirection(Direction, iteration);
            }
        }
    }

    /// <summary>
    /// Easing done in code rather than by a curve. Linear and other values return the ratio
    /// unchanged.
    /// </summary>
    private float EaseWithoutCurve(AnimEaseType easeType, float lerpValue)
    {
        switch (easeType)
        {
            case AnimEaseType.EaseIn:
                lerpValue = EaseIn(lerpValue);
                break;
            case AnimEaseType.EaseOut:
                lerpValue = EaseOut(lerpValue);
                break;
            case AnimEaseType.EaseInOut:
                lerpValue = EaseInOut(lerpValue);
                break;
        }
        return lerpValue;
    }
    #endregion

    #region CurveFunctions
    /// <summary>
    /// At t = 0.5 this gives 0.25.
    /// </summary>
    public static float EaseIn(float t)
    {
        return t * t;
    }

    public static float EaseOut(float t)
    {
        // Computes 1 - sqrt(1 - t), so t = 0.5 gives about 0.293.
        return Flip(Mathf.Sqrt(Flip(t)));
    }

    public static float EaseInOut(float t)
    {
        // Blends the two by t itself, so t = 0.5 gives about 0.271. Each of the three functions
        // maps 0 to 0 and 1 to 1.
        return Mathf.Lerp(EaseIn(t), EaseOut(t), t);
    }

    public static float Flip(float x)
    {
        return 1 - x;
    }
    #endregion
}

public static class ComponentExtensions
{
    /// <summary>
    /// Copies state from other into comp through reflection and returns comp, so the call can be
    /// chained. It logs an error and returns null when the runtime types differ.
    /// </summary>
    public static T GetCopyOf<T>(this T comp, T other) where T : Component
    {
        // 컴포넌트의 타입 정보를 가져옴
        Type type = comp.GetType();
        Type otherType = other.GetType();
        // Types are compared by their runtime types, not by T, so two subclasses of the same
        // component type are rejected.
        if (type != otherType)
        {
            Debug.LogError(string.Format("The type \"{0}\" of \"{1}\" does not match the type \"{2}\" of \"{3}\"!", type.AssemblyQualifiedName, comp, otherType.AssemblyQualifiedName, other));
            return null;
        }

        // Includes non-public instance members, so private and internal state is copied along with
        // public state.
        BindingFlags flags =
            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        // PropertyInfo를 가져옴
        PropertyInfo[] pinfos = type.GetProperties(flags);
        // PropertyInfo를 가리키는 배열을 순환하면서 Property의 값을 변경함
        foreach (var pinfo in pinfos)
        {
            // PropertyInfo가 쓰기 속성이면?
            if (pinfo.CanWrite)
            {
                try
                {
                    // comp에 othercomp의 pinfo.GetValue(other, null) 값을 pinfo에 대입함
                    pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
                }
                catch { } // In case of NotImplementedException being thrown. For some reason specifying that exception didn't seem to catch it, so I didn't catch anything specific.
            }
        }


        // Fields are set without a try block, unlike properties, so a failing field assignment
        // throws to the caller.
        FieldInfo[] finfos = type.GetFields(flags);
        foreach (var finfo in finfos)
        {
            finfo.SetValue(comp, finfo.GetValue(other));
        }



        return comp;
    }
}

/// <summary>
/// Compares strings ordinally while ignoring case, and hashes the lower-cased text, so "ABC" and
/// "abc" fall into the same bucket and compare equal.
/// </summary>
class TUSIEqualityComparer : IEqualityComparer<string> // Case Insensitive
{
    public bool Equals(string x, string y)
    {
        return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
    }

    public int GetHashCode(string obj)
    {
        return obj.ToLower().GetHashCode();
    }
}

namespace TUSService
{
    using Cysharp.Threading.Tasks;
    using Vallerio.SpaceMaker.Authoring;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using TusDotNetClient;
    using UnityEngine;
    using UnityEngine.Networking;

    /// <summary>
    /// TUS 업로드할 빌드자산 정보
    /// </summary>
    public class TUSUploadParam
    {
        /// <summary>
        /// Values given to the constructor. The metadata array and the header dictionary are built
        /// from them once, at construction.
        /// </summary>
        public readonly string token;
        public readonly string localFilePath;
        public readonly string uploadDomain;         //업로드 설정 경로(mlv admin 베이스 주소, storage 메타서버 서버, 로컬 스토리지 서버 등) 
        public readonly string uploadSubContainerPath; //업로드 서버 filepath

        public readonly string originalFileName;
        public readonly string assetResourceUUID;
        public readonly bool isCatalog;
        public readonly string description;

        /// <summary>
        /// Snapshot of metadatas taken in the constructor. Adding to the private list later would
        /// not change this array.
        /// </summary>
        public (string, string)[] metadata;

        public Dictionary<string, string> Header
        {
            get { return header; }
        }

        private List<(string, string)> metadatas = new List<(string, string)>();
        private readonly Dictionary<string, string> header = new Dictionary<string, string>();

        /// <summary>
        /// When hasRemoteContainer is false, the stored sub-container path is blank, and the given
        /// path goes into sub_path metadata instead.
        /// </summary>
        public TUSUploadParam(string token, string localFilePath, string uploadDomain, string uploadSubContainerPath, bool hasRemoteContainer, string originalFileName, bool isCatalog, string assetResourceUUID, string description)
        {
            this.token = token;
            this.localFilePath = localFilePath;
            this.uploadDomain = uploadDomain;
            this.uploadSubContainerPath = hasRemoteContainer ? uploadSubContainerPath : "";
            this.originalFileName = originalFileName;
            this.assetResourceUUID = assetResourceUUID;
            this.isCatalog = isCatalog;
            this.description = description;

            metadatas.Add(("filename", originalFileName));
            metadatas.Add(("is_catalog", isCatalog.ToString()));

            if (!hasRemoteContainer)
            {
                // Wraps the path in slashes, so "assets/v1" is sent as "/assets/v1/".
                metadatas.Add(("sub_path", $"/{uploadSubContainerPath}/"));
            }

            // assetResourceUUID는 null이가능. (asset service에 등록 시, 새로 생성되기때문)
            if (!string.IsNullOrEmpty(assetResourceUUID))
            {
                metadatas.Add(("asset_resource_uuid", assetResourceUUID));
            }

            // Key/value pairs sent with the upload creation request in StartUpload.
            metadata = metadatas.ToArray();

            // Header
            header.Add("Authorization", token);

            // The Description header is sent only when a description is given. Authorization is
            // always added, even for an empty token.
            if (!string.IsNullOrEmpty(description))
                header.Add("Description", description);

        }
    }

    public class TUSServiceClient
    {

        /// <summary>
        /// Resumes an existing upload with logging off, and forwards progress only when the whole
        /// percentage changes.
        /// </summary>
        public async UniTask ResumeAsync(TUSResourceParameter uploadParam, Action<int> progress = null)
        {
            int debouncePercent = -1;
            //TUSUploadHelper에 직접 업로드 진행상황 리스너(Event) 등록 시 혹은 파라미터로 넘길시 진행상황에 대한 로그를 구현
            await new TUSUploadHelper(uploadParam)
                .SetEnabledLog(false)
                .ResumeAsync((percent) =>
                {
                    // Drops repeated values, so reports 10, 10, 11 reach the caller as 10, 11. The
                    // -1 start ensures that a first report of 0 is passed on.
                    if (debouncePercent != percent)
                    {
                        debouncePercent = percent;
                        progress?.Invoke(percent);
                    }
                });
        }



    }

    /// <summary>
    /// A TusDotNetClient client that adds the token header and converts byte progress into
    /// percentages for a single listener.
    /// </summary>
    public class TUSUploadHelper : TusClient
    {
        string uploadStorageEndPoint = null;

        private bool enabledLog;

        TUSResourceParameter param;

        /// <summary>
        /// 업로드 진행상황에 대한 리스너
        /// </summary>
        private Action<int> progressed;


        public TUSUploadHelper(TUSResourceParameter param)
        {
            this.param = param;
        }

        public TUSUploadHelper SetEnabledLog(bool enabledLog)
        {
            this.enabledLog = enabledLog;
            return this;
        }

        /// <summary>
        /// Stores the listener for UploadProgressed and then continues the upload described by the
        /// constructor parameter.
        /// </summary>
        public async UniTask ResumeAsync(Action<int> progressed)
        {
            this.progressed = progressed;
            await ResumeUploadAsync(param, progressed);
        }

        /// <summary>
        /// Continues sending the file to the resource's existing storagePath, with the token in the
        /// Authorization header.
        /// </summary>
        private async UniTask ResumeUploadAsync(TUSResourceParameter resourceParam, Action<int> progressed)
        {
            // Adds to the client's shared AdditionalHeaders. TUSServiceClient creates a new helper
            // for each call, so the header is added once per instance.
            AdditionalHeaders.Add("Authorization", resourceParam.token);

            TusOperation<List<TusHttpResponse>> request = UploadAsync(resourceParam.storagePath, resourceParam.fileInfo);
            // Removing the handler before adding it keeps a single subscription, so each progress
            // report reaches the listener once.
            request.Progressed -= UploadProgressed; //detach progress event
            request.Progressed += UploadProgressed; //attach progress event
            await request;
        }

        /// <summary>
        /// Creates a new upload and sends the whole file. It returns the storage endpoint, so the
        /// upload can later be continued from that address.
        /// </summary>
        private async UniTask<string> StartUpload(TUSUploadParam param)
        {
            if (enabledLog) Debug.Log("[TUSUploadHelper] : StartUpload");
            Log("StartUpload");

            if (string.IsNullOrEmpty(param.localFilePath))
                throw new Exception("TUS Local FilePath is Empty");

            //업로드할 파일 정보
            FileInfo fileInfo = new FileInfo(param.localFilePath);

            Log($"{fileInfo}", "FileInfo");
            Log(param.localFilePath ?? "", "FilePath");
            Log(param.uploadSubContainerPath ?? "", "UploadEndPoint");

            Log(param.uploadDomain ?? "", "UploadDomain");
            Log(param.uploadSubContainerPath ?? "", "Upload Sub Container Path");
            SetHeader(param);

            // The creation request goes to the domain plus an optional sub-container path and
            // "/tusUpload".
            string createDomain = CreateDomian(param);
            Log(createDomain ?? "", "createDomain");

            string upInfo = await CreateAsync(createDomain, fileInfo, param.metadata);
            // The value returned by CreateAsync is appended to uploadDomain, so it is treated as a
            // path relative to that domain.
            uploadStorageEndPoint = param.uploadDomain + upInfo;

            if (enabledLog) Log(uploadStorageEndPoint ?? "", "uploadStorageEndPoint");

            // Sends the file to the endpoint that was just created, not to the creation address.
            TusOperation<List<TusHttpResponse>> request = UploadAsync(uploadStorageEndPoint, fileInfo);
            request.Progressed -= UploadProgressed; //detach progress event
            request.Progressed += UploadProgressed; //attach progress event
            await request;

            Log("StartUpload Process end", "");
            // Callers need this address to continue the upload later through ResumeAsync.
            return uploadStorageEndPoint;
        }

        /// <summary>
        /// Called by the TusDotNetClient operation as bytes are sent. progressed is the listener
        /// stored by ResumeAsync.
        /// </summary>
        private void UploadProgressed(long bytesTransferred, long bytesTotal)
        {
            // The double cast makes the division floating-point before rounding, so 512 of 2048
            // bytes gives 25.
            int percentage = (int)Math.Round((100 * bytesTransferred) / (double)bytesTotal);
            progressed.Invoke(percentage);

            Log($"{bytesTransferred}", "bytesTransferred");
            if (bytesTransferred == bytesTotal)
                Log("Upload Complete!!", "UploadProgressed");
        }

        /// <summary>
        /// Copies Authorization and any Description header from the parameter into the client's
        /// headers for all following requests.
        /// </summary>
        void SetHeader(TUSUploadParam param)
        {
            foreach (KeyValuePair<string, string> header in param.Header)
            {
                Log(header.Key + " : " + header.Value, "AddHeader");
                AdditionalHeaders.Add(header.Key, header.Value);
            }
        }

        string CreateDomian(TUSUploadParam param)
        {
            // mlv admin, storage 메타서버
            string uploadDomainEndPoint = param.uploadDomain;

            //로컬 스토리지 서버
            if (!string.IsNullOrEmpty(param.uploadSubContainerPath))
                uploadDomainEndPoint += "/" + param.uploadSubContainerPath;

            return uploadDomainEndPoint += "/tusUpload";
        }

        /// <summary>
        /// Writes nothing unless SetEnabledLog(true) was called. The position argument labels the
        /// message.
        /// </summary>
        private void Log(string message, string position = "")
        {
            if (!enabledLog) return;
            Debug.Log($"[TUSUploadHelper] {position} => {message}");
        }

    }
}
