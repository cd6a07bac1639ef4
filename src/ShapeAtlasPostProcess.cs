/*
 * Edit-mode MonoBehaviour with no members, so attaching it adds no behaviour.
 */
using UnityEngine;
using VacuumShaders.MeshMaterializer;

[ExecuteInEditMode]
public class ShapeAtlasPostProcess : MonoBehaviour {



}
