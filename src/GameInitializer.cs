using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameInitializer : MonoBehaviour
{
    [SerializeField] public Generator generator;
    private List<Vector3> levelLocations;
    public bool generateLevels = true;
    public List<int> levels;

    private static int oldSeed;

    private PhotonView view;

    void Awake()
    {
        view = GetComponent<PhotonView>();

        if (CheckForAssets())
        {
            int randomSeed = GenerateSeed();

            if ((view) && (PhotonNetwork.IsConnected))
            {
                if (SceneManager.GetActiveScene().name != "Launcher")
                {
                SetRandomSeed(oldSeed);
                return;  
                }
            }

            if (!PhotonNetwork.IsConnected)
            {
                if (SceneManager.GetActiveScene().name != "Launcher")
                {
                    SetRandomSeed(randomSeed);
                }
            }
        }
    }

    public void SendRandomSeed(int randomSeed)
    {
        PhotonDebugger.IncrementNumberOfMessages("seed");
        if (!view)
        {
            view = GetComponent<PhotonView>();
        }
        view.RPC("SetRandomSeed", RpcTarget.OthersBuffered, randomSeed);
        SetRandomSeed(randomSeed);
    }

    [PunRPC]
    private void SetRandomSeed(int randomSeed)
    {
        oldSeed = randomSeed;
        UnityEngine.Random.InitState(randomSeed);
        BeginGeneratingLevels();
    }

    public static int GetOldRandomSeed()
    {
        return oldSeed;
    }

    public static void SetRandomToOldSeed()
    {
        UnityEngine.Random.InitState(oldSeed);
    }

    public int GenerateSeed()
    {
        int millisecond = DateTime.Now.Millisecond;
        int seconds = DateTime.Now.Second;
        int minutes = DateTime.Now.Minute;
        return int.Parse((minutes.ToString("00") + seconds.ToString("00") + millisecond.ToString("0000")));
    }

    private void GenerateLevel()
    {
        levelLocations = new List<Vector3>();

        for (var i = -1; i < 2; i++)
        {
            for (var j = -1; j < 2; j++)
            {
                levelLocations.Add(new Vector3(400 * i, 0, 400 * j));
            }
        }

        levels = Enumerable.Range(0, generator.levels.Count).ToList();
        int[] levelsToGenerate = new int[9];

        for (var i = 0; i < 9; i++)
        {
            int rand = UnityEngine.Random.Range(0, levels.Count);
            levelsToGenerate[i] = levels[rand];
            levels.Remove(levels[rand]);
        }

        GenerateLevelFromIndexes(levelsToGenerate);
    }

    private void BeginGeneratingLevels()
    {
        if (generateLevels)
        {
            if (SceneManager.GetActiveScene().name != "Launcher")
            {
                GenerateLevel();
            }
        }
    }

    private void GenerateLevelFromIndexes(int[] indexes)
    {
        for (int i = 0; i < 9; i++)
        {
            var level = Instantiate(generator.levels[indexes[i]], levelLocations[i], Quaternion.Euler(Vector3.zero), transform);


            SetLayerAndTagRecursively(level, "Environment");
        }

        transform.position = new Vector3(-10, 0, -10);
    }

    private void SetLayerAndTagRecursively(GameObject obj, string layerName)
    {
        int newLayer = LayerMask.NameToLayer(layerName);
        if (null == obj) { return; }
        obj.layer = newLayer;
        obj.tag = layerName;
        foreach (Transform child in obj.transform)
        {
            if (null == child) { continue; }
            if (child.gameObject.layer != LayerMask.NameToLayer("Level Editor") && child.gameObject.tag != "Wand" && child.gameObject.tag != "Potion")
            {
                SetLayerAndTagRecursively(child.gameObject, layerName);
            }
        }
    }

    private bool CheckForAssets()
    {
        if (generator.levels.Count < 9)
        {
            for (var i = 0; i < generator.testLevels.Count; i++)
            {
                generator.levels.Add(generator.testLevels[i]);

                if (generator.levels.Count == 9)
                {
                    break;
                }
            }
            if (generator.levels.Count < 9)
            {
                Debug.LogError("You need at least nine (9) levels to generate a map. Please add more levels (Prefab) to the Assets/Levels folder.");
                return false;
            }
        }
        if (generator.wands.Count < 1)
        {
            Debug.LogError("You need at least one (1) wand to generate a map. Please add more wands (Prefab) to the Assets/Wands folder.");
            return false;
        }
        if (generator.hairStyles.Count < 1)
        {
            Debug.LogError("You need at least one (1) hairstyle to generate a player. Please add more hairstyles (Prefab) to the Assets/Do Not Edit OR Delete/Core Prefabs/HairStyles folder.");
            return false;
        }
        if (generator.hairColors.Count < 1)
        {
            Debug.LogError("You need at least one (1) haircolor to generate a player. Please add more haircolors (Material) to the Assets/Materials/Hair Materials folder.");
            return false;
        }
        if (generator.playerTextures.Count < 1)
        {
            Debug.LogError("You need at least one (1) player texture to generate a player. Please add more player textures (Texture) to the Assets/Textures/PlayerTextures folder.");
            return false;
        }
        return true; 
    }

    // Update is called once per frame
    void Update()
    {
    }
}
