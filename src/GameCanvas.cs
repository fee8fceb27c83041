/*
 * Empty component that serves only as an attachable marker on objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCanvas : MonoBehaviour {
}
