/*
 * Keeps the add button clickable only while an object has fewer than three PlacedAssetAnimation
 * components, and forwards clicks to OnAddAnimation; both hooks are set on enable and cleared on
 * disable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Vallerio.SpaceMaker;

namespace Vallerio.SpaceMaker
{
	public class AddAnimationButton : MonoBehaviour
	{
        [SerializeField]
        private Button addBtn;

		public Action<GameObject,int> OnAnimCountUpdate;
		public Action OnAddAnimation;

        private void OnEnable()
        {
			Bind();
        }
        private void OnDisable()
        {
			OnAnimCountUpdate = null;
			addBtn.onClick.RemoveAllListeners();
        }
		void Bind()
        {
			OnAnimCountUpdate = (obj,count)=> 
			{
				// The incoming count is replaced by a fresh count: for example, 2 keeps the button
				// on and 3 turns it off.
				count = obj.GetComponents<PlacedAssetAnimation>().Length;
				addBtn.interactable = count < 3;
			};

			addBtn.onClick.AddListener(() => 
			{
				OnAddAnimation();
            });

        }

    }
}
