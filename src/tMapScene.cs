using UnityEngine;

/// <summary>
/// Marks the level map scene's script object.
/// </summary>
public class tMapScene : MonoBehaviour
{
}
