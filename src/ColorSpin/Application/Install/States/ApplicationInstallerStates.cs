/*
 * Names the application installer's states; None is the first member, so it is the enum's default
 * value.
 */
using UnityEngine;

namespace ColorSpin.Application.Install.States
{
    public enum ApplicationInstallerStates
    {
        None,
        ApplicationManagerInstall,
        AdsInstall,
        ConnectToServer,
        Authorization,
        UpdateDatabase,
        CreateInputStrategy
    }
}
