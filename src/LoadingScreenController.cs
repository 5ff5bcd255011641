using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Photon.Pun;

/// <summary>
/// Persistent singleton that fades between scenes through an intermediate "Loading Screen" scene.
/// </summary>
public class LoadingScreenController : MonoBehaviour
{
    public BlackScreen blackScreen;

    public float minimumLoadTime = 0.5f;

    public static LoadingScreenController controller;

    #region MonoBehaviour
    /// <summary>
    /// The first instance survives scene loads; any later one destroys itself.
    /// </summary>
    void Start()
    {
        if (controller == null)
        {
            controller = this;
            DontDestroyOnLoad(gameObject);
        }

        else if (controller != this)
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    #endregion

    #region Loading
    public void StartLoadingScene(string sceneName, bool multiplayerMatchmaking = false)
    {
        StartCoroutine(LoadScene(sceneName, multiplayerMatchmaking));
    }

    /// <summary>
    /// Fades to black, shows the loading scene, loads the target additively with its roots hidden,
    /// waits at least minimumLoadTime, then swaps and fades in.
    /// </summary>
    public IEnumerator LoadScene(string sceneName, bool multiplayerMatchmaking = false)
    {
        //give it some time to do something
        yield return null;

        //need to fade in, since we're about to start loading a scene quickly
        yield return StartCoroutine(blackScreen.FadeInAsync());

        //start loading teh scene async and wait until loaded
        yield return SceneManager.LoadSceneAsync("Loading Screen");

        //fade out since teh load screen scene will be entered
        yield return StartCoroutine(blackScreen.FadeOutAsync());

        //keep track the current time to check how long the load time has taken
        float endTime = Time.unscaledTime + minimumLoadTime;
        
        //start loading teh real scene async, in the background (this will activate the pause)
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        // The target must be active so GetActiveScene below returns its roots.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));

        //the root gamesobjects of the load scene (just for beginning steps)
        Scene loadscene = SceneManager.GetActiveScene();
        GameObject[] rootObjects = loadscene.GetRootGameObjects();

        //turn off all the gameobjects in that scene while its hidden in the background
        foreach (GameObject go in rootObjects)
        {
            go.SetActive(false);
        }

        //check how long teh load time of this scene is
        if (Time.unscaledTime < endTime)
        {
            yield return new WaitForSecondsRealtime(endTime - Time.unscaledTime);
        }

        //fade back in so that the new scene will never be visible
        yield return StartCoroutine(blackScreen.FadeInAsync());

        //is the loading screen scene still loaded? if so. unload it
        bool sceneLoaded = false;

        Scene[] loadedScenes = SceneManager.GetAllScenes();

        for (int i = 0; i < loadedScenes.Length; i++)
        {
            // Stops at the first match, so sceneLoaded reflects whether any loaded scene has that
            // name.
            sceneLoaded = loadedScenes[i].name == "Loading Screen";

            if (sceneLoaded)
            {
                break;
            }
        }

        if (sceneLoaded)
        {
            yield return SceneManager.UnloadSceneAsync("Loading Screen");
        }

        //for some reason the audiolistener always goes on after the loading scene unloads... (this is to prevent it)
        GameObject cam = null;

        //finally, turn on the root gameobjects of the loaded scene
        foreach (GameObject go in rootObjects)
        {
            //just in case the audiolistener is a rootobject
            if (go)
            {
                if (go.tag == "MainCamera")
                {
                    cam = go;
                }

                go.SetActive(true);
            }
        }

        // The camera is toggled off for one frame and back on after the roots are activated.
        if (cam)
        {
            cam.SetActive(false);

            yield return null;
        }

        if (cam)
        {
            cam.SetActive(true);
        }

        //finally, fade out and allow you to see the load
        yield return StartCoroutine(blackScreen.FadeOutAsync());
    }

    /// <summary>
    /// Without a controller this falls back to a plain single-scene load with no fade.
    /// </summary>
    public static void LoadUsingLoadingScreen(string sceneName)
    {
        if (!controller)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Single);

            return;
        }

        controller.StartLoadingScene(sceneName);
    }

    public static void LoadUsingLoadingScreenWithText(string sceneName)
    {
        if (!controller)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Single);

            return;
        }

        controller.StartLoadingScene(sceneName, true);
    }

    // this is simply a quick replacement for PhotonManager
    IEnumerator PhotonLoadScene(string sceneName)
    {
        yield return StartCoroutine(blackScreen.FadeInAsync());

        PhotonNetwork.LoadLevel(sceneName);

        yield return null;

        yield return StartCoroutine(blackScreen.FadeOutAsync());

        //photon loads are much quicker than regular scene loads, generally speaking... so we dont bother with another scene
    }

    /// <summary>
    /// With a controller and a Photon connection the scene is handed to PhotonLoadScene; without a
    /// controller PhotonNetwork.LoadLevel is used when connected.
    /// </summary>
    public static void LoadLevelAcrossPhotonRoom(string sceneName)
    {
        //load without controller for whatever reason
        if (!controller)
        {
            if (PhotonNetwork.IsConnected)
            {
                PhotonNetwork.AutomaticallySyncScene = true;

                PhotonNetwork.LoadLevel(sceneName);

                return;
            }

            SceneManager.LoadScene(sceneName, LoadSceneMode.Single);

            return;
        }

        //if photon scene...
        if (PhotonNetwork.IsConnected)
        {
            // Only the master client sets AutomaticallySyncScene here.
            if (PhotonNetwork.IsMasterClient)
            {
                PhotonNetwork.AutomaticallySyncScene = true;
            }

            controller.StartCoroutine(controller.PhotonLoadScene(sceneName));

            return;
        }

        //load normally
        controller.StartLoadingScene(sceneName);
    }


    #endregion
}
