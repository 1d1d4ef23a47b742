/*
 * Enum of application-wide event names, holding the single value CarUpgrade.
 */
using UnityEngine;

namespace ColorSpin.Application
{
    public enum GlobalEvents
    {
        CarUpgrade
    }
}
