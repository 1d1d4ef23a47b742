/*
 * Fixed-speed model: the value given to the constructor is returned alike as the current, minimum
 * and maximum speed.
 */
using UnityEngine;

namespace Common.AccelerationSystem
{
    public sealed class AccelerationModel : IAccelerationModel
    {
        readonly float speed;

        public AccelerationModel(float speed)
		{
			this.speed = speed;
        }

        float IAccelerationModel.CurrentSpeed { get {return speed; } }
        float IAccelerationModel.MinSpeed { get { return speed; } }
        float IAccelerationModel.MaxSpeed { get { return speed; } }
    }
}
