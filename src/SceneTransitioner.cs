using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BeastBreaker
{


    public class SceneTransitioner : MonoBehaviour
    {
        static SceneTransitioner instance;
        public static SceneTransitioner I
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("SceneTransitioner");
                    instance = go.AddComponent<SceneTransitioner>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        private void OnDestroy()
        {
            instance = null;
        }

        public enum SceneID { Expedition, Battle, Scoring, HomeBase, }

        public void TransitionToScene(SceneID sceneID, SceneData sceneData)
        {
            StartCoroutine(SceneTransitionCo(GetSceneName(sceneID), sceneData));
        }
        public void TransitionToScene(SceneID sceneID, params object[] data) => TransitionToScene(sceneID, new SceneData(data));

        IEnumerator SceneTransitionCo(string sceneName, SceneData sceneData)
        {
            // Single mode unloads the other scenes; DontDestroyOnLoad keeps this object and its
            // coroutine alive through it.
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
            var scene = SceneManager.GetSceneByName(sceneName);
            SceneManager.SetActiveScene(scene);
            var rootObjects = scene.GetRootGameObjects();
            foreach (var root in rootObjects)
            {
                // The true argument includes inactive objects, so disabled receivers still get the
                // data.
                var receivers = root.GetComponentsInChildren<ISceneDataReceiver>(true);
                foreach (var receiver in receivers)
                    receiver.OnReceivedData(sceneData);
            }
        }

        string GetSceneName(SceneID sceneID)
        {
            switch (sceneID)
            {
                case SceneID.Battle: return "Battle";
                case SceneID.Expedition: return "Expedition";
                case SceneID.Scoring: return "Scoring";
                case SceneID.HomeBase: return "HomeBase";
            }
            // Reached only for a SceneID not listed above.
            return null;
        }
    }
}
