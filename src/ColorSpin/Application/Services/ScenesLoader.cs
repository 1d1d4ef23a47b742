/*
 * Static helper that switches Unity scenes by name or by build index. A load runs either at once
 * or asynchronously, with any registered SceneLoadingView showing the operation. Async loads by
 * name are guarded by isLoading, which is set when the load starts and reset by a one-shot
 * sceneLoaded handler.
 */
using System;
using ColorSpin.UI;
using Container;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ColorSpin.Application.Services
{
    public static class ScenesLoader
    {
        static bool isLoading;

        public static string CurrentSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }

        public static void LoadScene(ApplicationScenes sceneName, bool loadAscyc)
        {
           
            if (!loadAscyc)
                SceneManager.LoadScene(sceneName.ToString());
            else
            {
                // A second async request by name while one is still in flight is dropped.
                if (isLoading)
                    return;

                isLoading = true;
                SceneManager.sceneLoaded += OnLevelFinishedLoading;

                var async = SceneManager.LoadSceneAsync(sceneName.ToString());

                if (ContainerManager.Contains<SceneLoadingView>())
                    ContainerManager.Get<SceneLoadingView>().Show(async);
            }
        }

        public static void LoadScene(int sceneIndex, bool loadAscyc)
        {
            if (!loadAscyc)
                SceneManager.LoadScene(sceneIndex);
            else
            {
                // This overload neither checks nor sets isLoading.
                var async = SceneManager.LoadSceneAsync(sceneIndex);

                if (ContainerManager.Contains<SceneLoadingView>())
                    ContainerManager.Get<SceneLoadingView>().Show(async);
            }
        }

        static void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        { 
            isLoading = false;
            // Unsubscribes itself, so the flag is reset only for the load that registered the
            // handler.
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }
    }
}
