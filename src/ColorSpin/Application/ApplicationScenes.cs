/*
 * Names the application's scenes as values of one enum.
 */
using UnityEngine;

namespace ColorSpin.Application
{
    public enum ApplicationScenes
    {
        ApplicationInstaller,
        MainMenu,
        LevelTemplate,
        EndlessMode
    }
}
