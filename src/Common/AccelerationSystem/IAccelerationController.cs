/*
 * Splits acceleration into a read-only model, which holds the current, minimum and maximum speed,
 * and a controller that accelerates toward a target speed.
 */
namespace Common.AccelerationSystem
{
    public interface IAccelerationModel
    {
        float CurrentSpeed { get; }

        float MinSpeed { get; }

        float MaxSpeed { get; }
    }

    public interface IAccelerationController
    {
        void Accelerate(float targetSpeed);

        IAccelerationModel AccelerationModel { get; }
    }
}
