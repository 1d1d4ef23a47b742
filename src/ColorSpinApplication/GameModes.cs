/*
 * Names the two game modes, Simple and Endless.
 */
using ColorSpin.Advertisement;
using UnityEngine;

namespace ColorSpinApplication
{
    public enum GameModes
    {
        Simple,
        Endless
    }
}
