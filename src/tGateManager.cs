/*
 * An empty component: it has no fields and no messages.
 */
using UnityEngine;

public class tGateManager : MonoBehaviour
{
}
