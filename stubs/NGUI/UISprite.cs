// Stand-in for the NGUI UI library: a sprite showing one atlas entry.
using UnityEngine;

public class UISprite : MonoBehaviour
{
    public string spriteName;
}
