/*
 * Empty component that runs in edit mode; it holds no fields or logic.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CanvasSetter : MonoBehaviour {

}
