/*
 * Lists a figure's other controller objects, which Figure force-selects when placing it.
 */
using UnityEngine;

public class FigureControllerPoints : MonoBehaviour
{
	public GameObject[] OtherControls;
}
