/*
 * Each time this is enabled, including in the editor, it raises the parent canvas's sorting order
 * by one.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IncCanvasSortOrderOnEnable : MonoBehaviour 
{
	void OnEnable()
	{
		GetComponentInParent<Canvas> ().sortingOrder += 1;
	}
}
