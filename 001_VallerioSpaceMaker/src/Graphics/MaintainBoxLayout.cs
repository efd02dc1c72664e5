/*
 * Splits this RectTransform between two layout objects at a stored ratio and keeps a handle,
 * ratioControlObject, at the split point. The ratio comes from the first layout's anchors at Start
 * or from the handle's position in ProcessRatioUpdate. It can also be passed in through
 * RestoreLayout and SetRatioControlPositionOnLoad. UpdateLayoutSize turns the ratio into anchors
 * and UpdateRatioControlPosition turns it into a handle position. The split axis comes from the
 * RatioPropertyControl on the handle or its parents. The two Invisible methods hide the handle and
 * stretch both layouts over the whole rect until RestoreLayout brings the split back.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Graphics
{
    public class MaintainBoxLayout : MonoBehaviour
    {
        /// <summary>
        /// Fraction of this rect's width (X) or height (Y) where the split sits; 0.3 until Start or
        /// another call replaces it.
        /// </summary>
        [SerializeField]
        private float positionRatio = 0.3f;

        [SerializeField]
        private GameObject firstLayoutObject;

        [SerializeField]
        private GameObject secondLayoutObject;

        [SerializeField]
        private GameObject ratioControlObject;

        [SerializeField]
        private Canvas canvas;

        /// <summary>
        /// Starts from the first layout's split edge as the ratio: anchorMax.x on X, anchorMin.y on Y.
        /// </summary>
        private void Start()
        {
            // 초기 비율용
            var axis = ratioControlObject.GetComponentInParent<RatioPropertyControl>(true).ApplyAxis;
            var lrt = firstLayoutObject.GetComponent<RectTransform>();
            var ratio = axis == UnityEngine.Animations.Axis.Y ? lrt.anchorMin.y : lrt.anchorMax.x; 
            SetRatioControlPositionOnLoad(ratio);
        }

        /// <summary>
        /// 화면 크기에 따른 레이아웃 변화를 처리하는 코드
        /// 좌우, 상하 레이아웃의 경우 해상도 비율만 유지하고 사이즈만 알아서 변경되기 때문에 
        /// (레이아웃중 하나의 비율이 변하여도 나머지 하나의 레이아웃의 비율이 고정될 수 있도록 수정해야 한다.)
        /// (MaintainLayoutRatio는 Scene 파일 비율에 맞춰 동작할 뿐 외형으로는 비율 유지 불가능)
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            // Only the handle is moved here; the layout anchors are fractions of the parent and
            // rescale by themselves.
            if (!Application.isPlaying)
                return;
            
            var axis = ratioControlObject.GetComponentInParent<RatioPropertyControl>(true).ApplyAxis;
            UpdateRatioControlPosition(axis);
        }
        
        public void ProcessRatioUpdate(GameObject gameObject, UnityEngine.Animations.Axis axis)
        {
            // The ratio is the handle's anchored position measured from the pixel-adjusted left or
            // bottom edge, e.g. xMin -400, width 800 and x 0 give 0.5; a zero-size bound gives a
            // non-finite ratio.
            var bound = RectTransformUtility.PixelAdjustRect(GetComponent<RectTransform>(), this.canvas);
            var gp = gameObject.GetComponent<RectTransform>().anchoredPosition;
            switch (axis)
            {
                case UnityEngine.Animations.Axis.X:
                    this.positionRatio = (gp.x - bound.xMin) / bound.width;
                    break;
                case UnityEngine.Animations.Axis.Y:
                    this.positionRatio = (gp.y - bound.yMin) / bound.height;
                    break;
            }
            UpdateLayoutSize(axis);
        }

        /// <summary>
        /// Reports the first layout's current pixel width even when it returns false.
        /// </summary>
        public bool FirstLayoutInvisible(out float width)
        {
            var lrt = firstLayoutObject.GetComponent<RectTransform>();
            var bound = RectTransformUtility.PixelAdjustRect(lrt, canvas);
            width = bound.width;
            
            // A hidden handle means the split is already collapsed, so the call does nothing more
            // and returns false.
            if (!ratioControlObject.activeSelf)
                return false;
            // Ratio 0 records the first layout as collapsed, but both layouts are then stretched
            // over the full rect rather than given zero size.
            positionRatio = 0;
            
            UpdateLayoutFullRect();
            ratioControlObject.SetActive(false);
            return true;
        }
        
        public bool SecondLayoutInvisible(out float width)
        {
            var rrt = secondLayoutObject.GetComponent<RectTransform>();
            var bound = RectTransformUtility.PixelAdjustRect(rrt, canvas);
            width = bound.width;
            
            if (!ratioControlObject.activeSelf)
                return false;
            positionRatio = 1;
            
            UpdateLayoutFullRect();
            ratioControlObject.SetActive(false);
            return true;
        }

        public void RestoreLayout(float ratio)
        {
            // 1. 비율 정보 전달
            // 2. position 제어
            // 3. 사이즈 갱신

            if (ratioControlObject.activeSelf)
                return;
            
            // Skipped while the handle is visible, so a restore only undoes a prior collapse; the
            // handle is reactivated before its position and the anchors are recomputed from the
            // given ratio.
            positionRatio = ratio;
            ratioControlObject.SetActive(true);
                
            var axis = ratioControlObject.GetComponentInParent<RatioPropertyControl>(true).ApplyAxis;
            UpdateRatioControlPosition(axis);
            UpdateLayoutSize(axis);
        }
        
        private void UpdateLayoutFullRect()
        {
            var lrt = firstLayoutObject.GetComponent<RectTransform>();
            var rrt = secondLayoutObject.GetComponent<RectTransform>();
            
            lrt.anchorMin = Vector2.zero;
            lrt.anchorMax = Vector2.one;
            
            rrt.anchorMin = Vector2.zero;
            rrt.anchorMax = Vector2.one;
        }

        /// <summary>
        /// On X the first layout takes the left part and the second the right, e.g. 0.3 gives first
        /// 0 to 0.3 and second 0.3 to 1; on Y the first spans from the ratio to the top and the
        /// second from the bottom up to the ratio. Other axes leave the anchors unchanged.
        /// </summary>
        private void UpdateLayoutSize(UnityEngine.Animations.Axis axis)
        {
            var lrt = firstLayoutObject.GetComponent<RectTransform>();
            var rrt = secondLayoutObject.GetComponent<RectTransform>();
            switch (axis)
            {
                case UnityEngine.Animations.Axis.X:
                    lrt.anchorMin = Vector2.zero;
                    lrt.anchorMax = new Vector2(positionRatio, 1);

                    rrt.anchorMin = new Vector2(positionRatio, 0);
                    rrt.anchorMax = Vector2.one;
                    break;
                case UnityEngine.Animations.Axis.Y:
                    lrt.anchorMin = new Vector2(0, positionRatio);
                    lrt.anchorMax = Vector2.one;

                    rrt.anchorMin = Vector2.zero;
                    rrt.anchorMax = new Vector2(1, positionRatio);
                    break;
            }
        }

        private void UpdateRatioControlPosition(UnityEngine.Animations.Axis axis)
        {
            var bound = RectTransformUtility.PixelAdjustRect(GetComponent<RectTransform>(), canvas);
            var rt = ratioControlObject.GetComponent<RectTransform>();
            var pos = rt.anchoredPosition;
            switch (axis)
            {
                case UnityEngine.Animations.Axis.X:
                    // The handle position is the left or bottom edge plus that fraction of the
                    // size, e.g. xMin -400, width 800 and ratio 0.25 give -200.
                    float x = (bound.xMin) + (bound.width * positionRatio);
                    rt.anchoredPosition = pos.Apply(x);
                    break;
                case UnityEngine.Animations.Axis.Y:
                    float y = (bound.yMin) + (bound.height * positionRatio);
                    rt.anchoredPosition = pos.Apply(null, y);
                    break;
            }
        }

        public void SetRatioControlPositionOnLoad(float ratio)
        {
            positionRatio = ratio;
            var axis = ratioControlObject.GetComponentInParent<RatioPropertyControl>(true).ApplyAxis;
            UpdateRatioControlPosition(axis);
        }
    }
}
