/*
 * Attaches one public integer id to a game object as a component.
 */
using UnityEngine;

public class Id : MonoBehaviour {

    public int id;
}
