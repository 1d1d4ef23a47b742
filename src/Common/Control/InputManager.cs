using Common.Control.Strategy;
using Container;
using System;
using UnityEngine;
using UniRx;

namespace Common.Control
{
    /// <summary>
    /// Holds the active control strategy and calls its DoUpdate once per frame from a UniRx
    /// subscription made in the constructor, whenever a strategy is set. ApplyStrategy disposes the
    /// previous strategy, installs the new one, then raises StrategyChanged. Components subscribe
    /// through GetStrategy, so their handlers belong to whichever strategy was current at that
    /// time. Disposing through the container interface releases the strategy and the frame
    /// subscription.
    /// </summary>
    public sealed class InputManager : IContainerItem
	{
		#region Constants

		public const string RIGHT_HORIZONTAL_AXIS_NAME = "RightHorizontal";
		public const string RIGHT_VERTICAL_AXIS_NAME = "RightVertical";
		public const string LEFT_HORIZONTAL_AXIS_NAME = "LeftHorizontal";
		public const string LEFT_VERTICAL_AXIS_NAME = "LeftVertical";
		public const string LEFT_BUTTON_NAME = "LeftButton";
		public const string RIGHT_BUTTON_NAME = "RightButton";
		public const string ALT_LEFT_BUTTON_NAME = "AltLeftButton";
		public const string ALT_RIGHT_BUTTON_NAME = "AltRightButton";

		#endregion

		private IControlStrategy strategy;
		private Type itemType;
		private readonly IDisposable updater;

		/// <summary>
		/// The empty default delegate lets StrategyChanged be raised with no null check.
		/// </summary>
		public event Action StrategyChanged = delegate { };

		public InputManager()
		{
			updater = Observable.EveryGameObjectUpdate().Subscribe(_ => DoUpdate());
		}

		public void ApplyStrategy(IControlStrategy strategy)
		{
			if (this.strategy != null)
			{
				this.strategy.Dispose();
			}

			this.strategy = strategy;

			StrategyChanged();
		}

		public IControlStrategy GetStrategy()
		{
			return strategy;
		}

		private void DoUpdate()
		{
			if (strategy != null)
			{
				strategy.DoUpdate();
			}
		}

		#region IContainerItem

		Type IContainerItem.ItemType { get { return typeof(InputManager); } }

		void IDisposable.Dispose()
		{
			if (strategy != null)
				strategy.Dispose();
			if (updater != null)
				updater.Dispose();
		}

		#endregion
	}
}
