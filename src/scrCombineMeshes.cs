using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class scrCombineMeshes : MonoBehaviour
{
	// Use this for initialization
	void Start () {

		// This also returns this object's own MeshFilter. It is combined and deactivated too, and
		// the SetActive(true) at the end reactivates it.
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];

		int i = 0;
		while (i < meshFilters.Length) {
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = transform.worldToLocalMatrix * meshFilters[i].transform.localToWorldMatrix;
			meshFilters[i].gameObject.SetActive(false);
			i++;
		}

		transform.GetComponent<MeshFilter>().mesh = new Mesh();

		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);

		transform.gameObject.SetActive(true);
	}
}
