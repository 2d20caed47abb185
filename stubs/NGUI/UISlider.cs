// Stand-in for the NGUI UI library: a slider (0 to 1).
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public float sliderValue;
}
