/*
 * A Unity component with no fields or methods, so attaching it adds nothing.
 */
using UnityEngine;

public class tRequestManager : MonoBehaviour
{
}
