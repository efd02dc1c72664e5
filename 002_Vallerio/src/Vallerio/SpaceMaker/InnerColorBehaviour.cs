/*
 * Forwards each color a StyleTracker emits to onUpdateColor and sends typed color text back to it.
 * ValueChecker.CheckColor checks the text, with RestoreColorProperty as the alternative path, so
 * ToBind must run before any edit.
 */
using UnityEngine;
using UniRx;
using System;
using UnityEngine.Events;
using UnityEngine.Assertions;

namespace Vallerio.SpaceMaker
{
	public class InnerColorBehaviour : MonoBehaviour, IPropertyTrackerBinder
	{
		[SerializeField] private UnityEvent<Color> onUpdateColor;

		private StyleTracker styleTracker;
		private ValueChecker valueChecker = new();

		public void ToBind(PropertyTracker tracker)
		{
			styleTracker = tracker as StyleTracker;
			styleTracker.Color.Subscribe(value =>
			{
				onUpdateColor?.Invoke(value);
			}).AddTo(this);
		}

		public void ColorValueOnEndEdit(string value)
		{
			valueChecker.CheckColor(value,
				styleTracker.SetColorFromInspector,
				styleTracker.RestoreColorProperty);
		}

	}
}
