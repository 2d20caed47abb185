// Stand-in for the NGUI UI library: a text label.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
    public Font font;
}
