// Stand-in for the NGUI UI library: a button.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}
