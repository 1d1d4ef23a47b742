/*
 * Burns fuel at one unit per second of game time and reports the remaining amount every frame
 * through FuelCapacityChanged. It raises FuelRunOut once when the fuel is gone. FullFuelCapacity
 * keeps the amount given to Init.
 */
using System;
using UniRx;
using UnityEngine;

namespace Common.Components 
{
    public class GasTankComponent : MonoBehaviour
    {
        public event Action FuelRunOut = () => {};
        public event Action<float> FuelCapacityChanged = a => {};

        protected float fuelCapacity;
        public float FullFuelCapacity { get; private set; }

        private IDisposable updater;

        private void OnDestroy()
        {
            Deinit();
        }

        public virtual void Init(float fuelCapacity)
        {
            this.fuelCapacity = fuelCapacity;
            FullFuelCapacity = fuelCapacity;
            if (updater != null)
            {
                updater.Dispose();
            }

            updater = Observable.EveryGameObjectUpdate().Subscribe(_ => DecreaseFuelCapacity());
        }

        public virtual void Deinit()
        {
            if (updater != null)
            {
                updater.Dispose();
            }
        }

        private void DecreaseFuelCapacity()
        {
            fuelCapacity-=Time.deltaTime;
            if (fuelCapacity > 0f)
            {
                FuelCapacityChanged(fuelCapacity);
            }
            else
            {
                // Stopping first means a FuelRunOut handler that calls Init again keeps its new
                // countdown. Init(0) runs out on the first frame, and no change event ever reports
                // zero.
                Deinit();
                FuelRunOut();
            }
        }
    }
}
