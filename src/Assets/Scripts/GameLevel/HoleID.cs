/*
 * Holds an integer tile ID on a GameObject for other scripts.
 */
using UnityEngine;

public class HoleID : MonoBehaviour {

    public int tileID;
}
