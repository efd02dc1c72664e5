/*
 * Covers PlacedAsset's colour handling and PlacedAssetAnimation's frame-by-frame motion, each on
 * plain GameObjects built in the test. For colour, Meta builds an AddressableResourceMetaSO whose
 * one ColorPreset names a reference material and renderers by name; PlacedAsset gives matching
 * slots on its child renderers a copy of that material and colours the copy, leaving the original
 * untouched. For animation, Play puts the component on an object at (1, 2, 3) and sets it up with
 * straight-line curves, so expected poses follow from elapsed time at the host's 60 frames a
 * second.
 */
using System.Collections.Generic;
using UnityEngine;
using Vallerio.SpaceMaker.Authoring;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// A placed catalogue item recolours through its own material copies.
    /// </summary>
    public class PlacedAssetTests : StudioTest
    {
        static Material Paint(string name, string shader, Color color)
        {
            var material = new Material(Shader.Find(shader)) { name = name };
            // Shaders whose name starts with Universal take the colour as _BASE_COLOR; others take
            // _Color, which Material.color also reads.
            material.SetColor(shader.StartsWith("Universal") ? "_BASE_COLOR" : "_Color", color);
            return material;
        }

        // The asset's colour preset: which materials it recolours, on renderers named as in the model.
        static AddressableResourceMetaSO Meta(Material reference, params string[] rendererNames)
        {
            // The preset's renderers are new, loose objects, so only their names link them to the
            // asset's own children.
            var renderers = new List<Renderer>();
            foreach (var name in rendererNames)
                renderers.Add(new GameObject(name).AddComponent<MeshRenderer>());
            var preset = new ColorPreset { referenceMaterials = new List<Material> { reference }, referenceRednedrer = renderers };
            // colorPresets is set through the Set helper by field name.
            return ScriptableObject.CreateInstance<AddressableResourceMetaSO>().Set("colorPresets", new List<ColorPreset> { preset });
        }

        static MeshRenderer Part(string name, GameObject asset, params Material[] materials)
        {
            var renderer = new GameObject(name).AddComponent<MeshRenderer>();
            renderer.transform.SetParent(asset.transform, false);
            renderer.sharedMaterials = materials;
            return renderer;
        }

        [Fact]
        public void RecolouringChangesOnlyThisInstancesCopyOfThePresetMaterial()
        {
            var paint = Paint("Paint", "Standard", Color.white);
            var glass = Paint("Glass", "Standard", Color.clear);
            var chair = new GameObject("Chair");
            var body = Part("Body", chair, paint, glass);
            var legs = Part("Legs", chair, paint);
            var placed = chair.AddComponent<PlacedAsset>();

            // The preset names Body and the paint material.
            placed.SetAddressableResourceMetaSO(Meta(paint, "Body"));
            placed.SetColor(Color.red);

            // Only Body's slot 0, which held the paint, gets a copy named TargetMaterial and
            // coloured red.
            var own = body.sharedMaterials[0];
            Assert.NotSame(paint, own);
            Assert.Equal("TargetMaterial", own.name);
            Assert.Equal(Color.red, own.color);
            // The glass slot, the Legs renderer the preset doesn't name, and the original paint
            // all stay as they were.
            Assert.Same(glass, body.sharedMaterials[1]);
            Assert.Same(paint, legs.sharedMaterial);
            Assert.Equal(Color.white, paint.color);

            // Instantiate copies only the renderers' material references, so without
            // ReplaceMaterialOnClone the clone would recolour the original's copy.
            var copy = Object.Instantiate(chair).GetComponent<PlacedAsset>();
            copy.ReplaceMaterialOnClone();
            copy.SetColor(Color.blue);

            var copyOwn = copy.transform.Find("Body").GetComponent<MeshRenderer>().sharedMaterials[0];
            Assert.Equal("TargetMaterial(Cloned)", copyOwn.name);
            Assert.Equal(Color.blue, copyOwn.color);
            // Blue on the clone leaves the original's red copy, and what its GetColor reports,
            // unchanged.
            Assert.Equal(Color.red, own.color);
            Assert.Equal(Color.red, placed.GetColor);
        }

        [Fact]
        public void AColourSetBeforeTheMaterialsArriveWinsAndNoColourIsNeverSet()
        {
            var paint = Paint("Paint", "Universal Render Pipeline/Lit", Color.white);
            var lamp = new GameObject("Lamp");
            var shade = Part("Shade", lamp, paint);
            var placed = lamp.AddComponent<PlacedAsset>();

            // A null colour means no colour.
            placed.SetColor(null);
            Assert.False(placed.HasMaterialColor);
            // A saved colour is restored before the asset's preset has been downloaded.
            placed.SetColor(Color.green);
            // A colour set before the meta arrives is applied when the meta arrives, here to the
            // URP copy's _BASE_COLOR.
            placed.SetAddressableResourceMetaSO(Meta(paint, "Shade"));
            var own = shade.sharedMaterial;
            Assert.Equal(Color.green, own.GetColor("_BASE_COLOR"));

            // Clearing the meta and the colour and then setting yellow recolours the same copy in
            // place; no new copy replaces it.
            placed.SetAddressableResourceMetaSO(null);
            placed.SetColor(null);
            placed.SetColor(Color.yellow);
            Assert.Equal(Color.yellow, own.GetColor("_BASE_COLOR"));
            Assert.Same(own, shade.sharedMaterial);

            // No renderer is named Missing, so nothing is copied and GetColor reports the
            // reference material's own gray.
            var plain = new GameObject("Plain").AddComponent<PlacedAsset>();
            plain.SetAddressableResourceMetaSO(Meta(Paint("Wood", "Standard", Color.gray), "Missing"));
            Assert.Equal(Color.gray, plain.GetColor);
        }
    }

    /// <summary>
    /// Float, spin and swell animations move a placed asset frame by frame from its rest pose.
    /// </summary>
    public class PlacedAssetAnimationTests : StudioTest
    {
        // Straight lines from 0 to 1 over the cycle for every type and ease.
        static AnimationCurveSO Curves()
        {
            // All four curves share one curve from (0, 0) to (1, 1) with slope 1 at both ends,
            // which makes it the straight line y = t.
            var so = ScriptableObject.CreateInstance<AnimationCurveSO>();
            so.positionLinearGraph = so.rotationLinearGraph = so.scaleLinearGraph = so.rotationEaseInCurve =
                new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
            return so;
        }

        static PlacedAssetAnimation Play(AnimType type, AnimEaseType ease = AnimEaseType.Linear, float duration = 1, float delay = 0,
            bool iteration = false, AnimDirection direction = AnimDirection.Forward)
        {
            var go = new GameObject("Asset");
            go.transform.position = new Vector3(1, 2, 3);
            var animation = go.AddComponent<PlacedAssetAnimation>();
            // The values are set at once after AddComponent, before the component's first frame
            // runs.
            animation.SetPropertyValues(type, "Move", ease, duration, delay, iteration, direction, Curves());
            return animation;
        }

        [Fact]
        public void FloatingRaisesTheObjectAlongTheCurve()
        {
            var animation = Play(AnimType.Position);

            Host.RunFrames(30);

            // 30 frames is 0.5 s of the 1 s cycle, so y is 2 + 0.35 × 0.5 = 2.175, a rise of 0.35
            // at the curve's full height; x stays 1.
            Assert.Equal(2 + 0.35f * 0.5f, animation.transform.position.y, 4);
            Assert.Equal(1f, animation.transform.position.x);
        }

        [Fact]
        public void SpinningTurnsTheObjectAboutItsUpAxis()
        {
            var animation = Play(AnimType.Rotation);

            // 15 frames is 0.25 s, hence 90 degrees.
            Host.RunFrames(15);

            // 360 degrees a second, linear.
            Assert.True(Quaternion.Euler(0, 90, 0) == animation.transform.rotation);
        }

        [Fact]
        public void SwellingScalesTheObjectAlongTheCurve()
        {
            var animation = Play(AnimType.Scale);

            Host.RunFrames(30);

            // 1 + 0.35 × 0.5 = 1.175 on x and z, the same 0.35 amplitude as the float.
            Assert.Equal(1.175f, animation.transform.localScale.x, 4);
            Assert.Equal(1.175f, animation.transform.localScale.z, 4);
        }

        [Fact]
        public void ADelayHoldsTheObjectAndBothWithIterationReversesEachCycle()
        {
            // The 0.25 s delay is 15 frames, so after 14 frames y is still exactly 2.
            var animation = Play(AnimType.Position, duration: 0.51f, delay: 0.25f, iteration: true, direction: AnimDirection.Both);
            Host.RunFrames(14);
            Assert.Equal(2f, animation.transform.position.y);

            // At 30 frames the cycle is 0.25 s in, about 0.49 of 0.51 s, so y is near 2 + 0.35 ×
            // 0.49 ≈ 2.17.
            Host.RunFrames(16);
            Assert.True(animation.transform.position.y > 2.1f);

            // The cycle ends after 0.76 s; the delay comes again before the next one, which goes down.
            Host.RunFrames(16 + 15 + 15);
            // 76 frames is about 1.27 s: past the second delay (0.76 to 1.01 s) and about 0.26 s
            // into the downward cycle, so y is near 2 - 0.175.
            Assert.True(animation.transform.position.y < 1.9f);

            // While not playing the pose holds still, and ResetToStartTransform goes back to the
            // pose the object had when it was set up.
            animation.SetIsPlay(false);
            var y = animation.transform.position.y;
            Host.RunFrames(5);
            Assert.Equal(y, animation.transform.position.y);
            animation.ResetToStartTransform();
            Assert.Equal(new Vector3(1, 2, 3), animation.transform.position);
        }

        [Fact]
        public void TheEditorsSettersAreLiveOnlyWhileEnabledAndBackwardShrinks()
        {
            // Backward with a 0.5 s duration: 15 frames is halfway, so the scale is 1 - 0.35 × 0.5
            // = 0.825.
            var animation = Play(AnimType.Scale);
            animation.OnSetAnimDirection(AnimDirection.Backward);
            animation.OnSetAnimDuration(0.5f);

            Host.RunFrames(15);
            Assert.Equal(1 - 0.35f * 0.5f, animation.transform.localScale.y, 4);

            // While disabled, the OnSetAnimDirection delegate is null; after re-enabling,
            // OnSetAnimType takes effect again.
            animation.enabled = false;
            Assert.Null(animation.OnSetAnimDirection);
            animation.enabled = true;
            animation.OnSetAnimType(AnimType.Position);
            Assert.Equal(AnimType.Position, animation.Type);
        }

        [Fact]
        public void AnEasedSpinLerpsTowardsTheCurvesAngle()
        {
            var animation = Play(AnimType.Rotation, AnimEaseType.EaseIn);

            Host.RunFrames(30);

            // Each frame moves EaseIn(t) of the way from the last rotation towards 360 * t.
            var expected = Quaternion.identity;
            // Frame n is n/60 s, so t runs 1/60 to 0.5, and EaseIn(t) = t × t is both the curve
            // value and the lerp weight.
            for (int frame = 1; frame <= 30; frame++)
            {
                float t = frame / 60f;
                expected = Quaternion.Lerp(expected, Quaternion.AngleAxis(360 * t, Vector3.up), t * t);
            }
            Assert.True(expected == animation.transform.rotation);
            // EaseOut(0.75) is 0.5, and EaseInOut(0.5) is 0.25 + (1 - √0.5 - 0.25) × 0.5 ≈ 0.2714,
            // checked to five places.
            Assert.Equal(0.5f, PlacedAssetAnimation.EaseOut(0.75f), 5);
            Assert.Equal(0.25f + (1 - Mathf.Sqrt(0.5f) - 0.25f) * 0.5f, PlacedAssetAnimation.EaseInOut(0.5f), 5);
        }
    }
}
