/*
 * Lists the renderers of the rim models on the shared rim object.
 */
using UnityEngine;

public class Rim_Asset : MonoBehaviour
{
    public MeshRenderer[] meshes;
}
