using System.Collections.Generic;
using UnityEngine;

//Holds the prefabs and assets used to generate levels and players
[System.Serializable]
public class Generator
{
    //Hides this list in the inspector.
    public List<List<GameObject>> prefabObjects;

    /// <summary>
    /// These lists are shared by reference with prefabObjects, so changes show up in both places.
    /// </summary>
    public List<GameObject> levels, hairStyles, wands, testLevels;
    public List<Material> hairColors;
    public List<Texture> playerTextures;

    public Generator()
    {
        levels = new List<GameObject>();
        hairStyles = new List<GameObject>();
        wands = new List<GameObject>();
        testLevels = new List<GameObject>();
        hairColors = new List<Material>();
        playerTextures = new List<Texture>();

        // Holds the same list instances, not copies; hairColors and playerTextures are not
        // included.
        prefabObjects = new List<List<GameObject>>();
        prefabObjects.Add(levels);
        prefabObjects.Add(hairStyles);
        prefabObjects.Add(wands);
        prefabObjects.Add(testLevels);
    }

    public void Clear()
    {
        levels.Clear();
        hairStyles.Clear();
        wands.Clear();
        testLevels.Clear();
        hairColors.Clear();
        playerTextures.Clear();
        // prefabObjects is rebuilt from the cleared lists, so it still holds the same instances.
        prefabObjects.Clear();
        prefabObjects.AddRange(new[] { levels, hairStyles, wands, testLevels });
    }
}
