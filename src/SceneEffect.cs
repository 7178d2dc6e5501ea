using UnityEngine;

/// <summary>
/// The theme's ambient effects over the map: under the scene's "SceneEffect" object, the child
/// named after the theme is shown and the others are hidden; a theme without its own child gets
/// the effect prefab of that theme when there is one.
/// </summary>
public class SceneEffect : MonoBehaviour
{
    public void StartShowEffect(GameObject effectRoot, string themeName)
    {
        if (effectRoot == null)
            return;
        bool found = false;
        foreach (Transform child in effectRoot.transform)
        {
            bool isTheme = child.name == themeName;
            child.gameObject.SetActive(isTheme);
            found |= isTheme;
        }
        if (found)
            return;
        GameObject prefab = Resources.Load("Prefabs/Theme/" + themeName + "SceneEffect") as GameObject;
        if (prefab == null)
            return;
        GameObject effect = Instantiate(prefab);
        effect.name = themeName;
        effect.transform.parent = effectRoot.transform;
    }
}
