/*
 * Holds an inspector-assigned Animation reference and adds no behaviour.
 */
using UnityEngine;

public class ComicsAnimation : MonoBehaviour {
	public Animation mComics;
}
