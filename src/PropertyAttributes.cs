using UnityEngine;

public class BoolToButton : PropertyAttribute
{
    /// <summary>
    /// The constructors store names as strings, for a property drawer to look up.
    /// </summary>
    public readonly string variableName = "";
    public readonly string nameDisplay = "";

    public BoolToButton(string varName, string nameDis)
    {
        variableName = varName;
        nameDisplay = nameDis;
    }
}

public class ColorSelect : PropertyAttribute
{
    public readonly string totalColors = "";
    public readonly string colorArray = "";
    public readonly string textureArray = "";

    /// <summary>
    /// Without the texture argument, textureArray stays the empty string.
    /// </summary>
    public ColorSelect(string colorCount, string arrayOfColors)
    {
        totalColors = colorCount;
        colorArray = arrayOfColors;
    }    
    
    public ColorSelect(string colorCount, string arrayOfColors, string arrayOfTextures)
    {
        totalColors = colorCount;
        colorArray = arrayOfColors;
        textureArray = arrayOfTextures;
    }
}

/// <summary>
/// Shows a field in the inspector without letting it be edited.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}

public class VariableToggle : PropertyAttribute
{
    /// <summary>
    /// Stores the name of the bool that toggles the field and the value given with it, for a property
    /// drawer to look up.
    /// </summary>
    public readonly string variableName = "";
    public readonly bool variableValue;

    public VariableToggle(string varName, bool varValue)
    {
        variableName = varName;
        variableValue = varValue;
    }
}
