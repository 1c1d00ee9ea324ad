/*
 * Bakes all child meshes into one mesh on this object at Start, hiding the source objects.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

public class ExampleClass : MonoBehaviour
{
    void Start()
    {
        MeshFilter[] meshes = GetComponentsInChildren<MeshFilter>();

        CombineInstance[] combine = new CombineInstance[meshes.Length];

        for (int i = 0; i < meshes.Length; i++)
        {
            combine[i].mesh = meshes[i].sharedMesh;
            combine[i].transform = meshes[i].transform.localToWorldMatrix;

            meshes[i].gameObject.SetActive(false);
        }

        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);

        // GetComponentsInChildren includes this object's own MeshFilter, so the loop deactivates
        // this object too; it is reactivated here.
        transform.gameObject.SetActive(true);
    }
}
