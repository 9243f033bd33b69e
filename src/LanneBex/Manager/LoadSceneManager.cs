/*
 * Loads the current level's content from asset bundles and places it under the UI root. Start
 * reads the loaded level index and resets the shared load flag and counters on the global
 * instance. For some levels it starts LoadBG alongside LoadScene. LoadScene polls a shared flag
 * every 0.1 seconds and fetches the scene bundle only once the background step has finished, so
 * the background is instantiated first. MoveScene records the level being left before switching to
 * another level.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using LanneBex.Global;

using Debug = UnityEngine.Debug;

namespace LanneBex.Manager
{
    /// <summary>
    /// <para>씬 로딩매니저</para>
    /// </summary>
    public class LoadSceneManager : MonoBehaviour
    {
        // 배경 인스턴스 파일 명
        public string[] m_sBG;
        // 씬 인스턴스 파일 명
        public string[] m_sScene;
        // UI 루트 셋팅여부
        public bool[] isSetUITransform;
        // 초기화 되어야할 스크립트 수
        public int m_MaxInitScript;
        // UI 루트
        private Transform trUiRoot;
        // 현재 씬 레벨
        private SceneLevel m_SceneLevel;
        // 한글 영문 전환
        private int m_nLanguage;
        // 배경에셋 로딩 완료 여부
        private bool isLoadBGComplete;
        // 로그 출력
        public UILabel m_labelLog;


        #region UNITY METHOD

        /// <summary>
        /// <para>초기화</para>
        /// </summary>
        private void Awake()
        {
            // Releases unreferenced assets and forces a garbage collection before this level's
            // bundles are loaded.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// <para>UI Root 찾기</para>
        /// </summary>
        void Start()
        {
            // Needs an active object named "UI Root"; SetTransform parents all loaded content
            // under it.
            trUiRoot = GameObject.Find ("UI Root").transform;
            // The level index is cast straight to SceneLevel, so enum values must match the build
            // order of levels.
            m_SceneLevel = (SceneLevel)Application.loadedLevel; // 현재 씬 레벨 찾기.

            // 현재 로딩된 씬 저장.
            if (GlobalInstance.Instance != null)
            {
                // Clears the completion flag so that it turns true only when LoadScene finishes,
                // and sets the counter limit to m_MaxInitScript for this level.
                GlobalInstance.Instance.IsSceneLoadComplete = false;
                GlobalInstance.Instance.InitScriptCurrentCount = 0;
                GlobalInstance.Instance.InitScriptMaxCount = m_MaxInitScript;
            }
            // 배경 에셋 로딩 완료 여부 초기화
            isLoadBGComplete = true;
            
            // Levels in neither group start no coroutine, so nothing is loaded and
            // IsSceneLoadComplete stays false.
            switch (m_SceneLevel)
            {
                // BG어셋 로딩필요하지 않는 씬
                case SceneLevel.SCENE_LOGIN: case SceneLevel.SCENE_MAINMENU: case SceneLevel.SCENE_BATTLEMENU:
                case SceneLevel.SCENE_SPECIALMENU: case SceneLevel.SCENE_TUTORIAL:
                case SceneLevel.SCENE_TEST:
                    StartCoroutine(LoadScene());
                    break;
                // BG어셋 로딩필요한 씬
                case SceneLevel.SCENE_SIMULATORMENU: case SceneLevel.SCENE_SINGLE: case SceneLevel.SCENE_BATTLE:
                case SceneLevel.SCENE_VOICECONTROL: case SceneLevel.SCENE_PATTERN: case SceneLevel.SCENE_FOLLOWME:
                    // LoadBG runs until its first yield within this call and sets isLoadBGComplete
                    // to false, so LoadScene's first 0.1-second check already sees it false and
                    // waits.
                    StartCoroutine(LoadBG());
                    StartCoroutine(LoadScene());
                    break;
            }
        }

        /// <summary>
        /// <para>배경 씬 로딩</para>
        /// </summary>
        IEnumerator LoadBG()
        {
            StringBuilder sbPath = new StringBuilder();

            // 씬 에셋 로딩 완료여부 초기화
            isLoadBGComplete = false;

            // 에셋 번들 경로 설정
            sbPath.Append(GlobalInstance.Instance.BundlePath + "/");
            // 파일명 설정.
            sbPath.Append(m_sBG[0]);
            // 확장자 설정.
            sbPath.Append(".unity3d");
            
            WWW wBG = new WWW(sbPath.ToString());
            
            // Yielding the WWW suspends the coroutine until the download finishes or fails.
            yield return wBG;
            
            // On error nothing is instantiated, but the flag below is still set, so LoadScene
            // still proceeds.
            if (wBG.error == null) 
            {
                // 씬 에셋 초기화
                GameObject scene = Instantiate(wBG.assetBundle.mainAsset) as GameObject;
                SetTransform(scene.transform);
                // Unload(false) frees the bundle's data while keeping the instantiated object
                // alive.
                wBG.assetBundle.Unload(false);
            }
            wBG.Dispose();

            // Waits one more frame before releasing LoadScene.
            yield return 0;
            
            // 씬 에셋 로딩 완료
            isLoadBGComplete = true;
        }

        /// <summary>
        /// <para>씬 로딩</para>
        /// </summary>
        IEnumerator LoadScene()
        {
            while (true)
            {
                // Checks the background flag every 0.1 seconds; it is already true for levels that
                // do not start LoadBG.
                yield return new WaitForSeconds(0.1f);

                if (isLoadBGComplete)
                {
                    break;
                }
            }

            StringBuilder sbPath = new StringBuilder();

            // 에셋 번들 경로 설정
            sbPath.Append(GlobalInstance.Instance.BundlePath + "/");
            // 파일명 설정.
            sbPath.Append(m_sScene[0]);
            // 확장자 설정.
            sbPath.Append(".unity3d");

            WWW wScene = new WWW(sbPath.ToString());
            
            yield return wScene;
            
            if (wScene.error == null) 
            {
                // The scene's main asset is instantiated and placed under the UI root in the same
                // way as the background.
                GameObject scene = Instantiate(wScene.assetBundle.mainAsset) as GameObject;
                SetTransform(scene.transform);
                wScene.assetBundle.Unload(false);
            }
            else
                Debug.Log("error : " + wScene.error);
            wScene.Dispose();
            
            yield return 0;
            
            // Set even when the scene bundle failed to load, so completion only means the attempt
            // ended.
            GlobalInstance.Instance.IsSceneLoadComplete = true;
        }

        /// <summary>
        /// <para>외부 로딩 씬</para>
        /// </summary>
        IEnumerator LoadTest()
        {
            string sBG = "https://downloads.example/s/bundle-bg/Login%20BG.unity3d?dl=1";
            string sScene = "https://downloads.example/s/bundle-scene/Login.unity3d?dl=1";

            // Waits until the cache is ready before any LoadFromCacheOrDownload call.
            while (!Caching.ready)
            {
                yield return null;
            }

            // Version 1 means a cached copy stored under that version is reused and a download
            // happens only otherwise.
            using (WWW wBG = WWW.LoadFromCacheOrDownload(sBG, 1))
            {
                yield return wBG;

                if (wBG.error != null)
                {
                    // On error it waits one frame and then continues to the scene bundle.
                    yield return 0;
                }
                else
                {
                    Resources.UnloadUnusedAssets();
                    Instantiate(wBG.assetBundle.mainAsset);
                    
                    wBG.assetBundle.Unload(false);
                }
                wBG.Dispose();   
            }

            using (WWW wScene = WWW.LoadFromCacheOrDownload(sScene, 1))
            {
                yield return wScene;
                
                if (wScene.error != null)
                {
                    yield return 0;
                }
                else
                {
                    Resources.UnloadUnusedAssets();
                    Instantiate(wScene.assetBundle.mainAsset);
                    
                    wScene.assetBundle.Unload(false);
                }
                wScene.Dispose();
            }

            yield return 0;            
            // Ends by setting IsSceneLoadComplete to false, whereas LoadScene ends by setting it
            // to true.
            GlobalInstance.Instance.IsSceneLoadComplete = false;
        }

        #endregion

        #region OTHER METHOD

        /// <summary>
        /// <para>선택한 씬으로 이동</para>
        /// </summary>
        public void MoveScene(string sceneName)
        {
            // Stores the index of the level being left before the new level is requested.
            GlobalInstance.Instance.PrevScene = (SceneLevel) Application.loadedLevel;
            PairingManager.instance.ClearPairingNotification();
            Application.LoadLevel(sceneName);
        }

        /// <summary>
        /// <para>위치 지정</para>
        /// </summary>
        private void SetTransform(Transform trans)
        {
            // After reparenting, scale is reset to 1 and position to the origin, so the content
            // sits at the UI root's origin.
            trans.parent = trUiRoot;
            trans.localScale = new Vector3(1f, 1f, 1f);
            trans.localPosition = new Vector3(0f, 0f, 0f);
        }

        #endregion
    }
}
