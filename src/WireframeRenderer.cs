/*
 * While enabled, hides the renderers under its object and, after each camera renders, traces every
 * triangle of their meshes with GL lines in each renderer's world pose; disabling shows them
 * again. The list is taken in OnEnable, so renderers added later are neither hidden nor traced.
 */
using UnityEngine;

/// <summary>
/// Draws the meshes under this object as a plain wireframe: while enabled their renderers are
/// hidden and each triangle's edges are drawn with GL.
/// </summary>
public class WireframeRenderer : MonoBehaviour
{
    public Color lineColor = new Color(0.8f, 0.6f, 0.8f, 1f);
    public Material lineMaterial;

    /// <summary>
    /// Empty until the first OnEnable, so OnDisable and OnRenderObject have nothing to walk before
    /// it.
    /// </summary>
    Renderer[] renderers = new Renderer[0];

    void OnEnable()
    {
        renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            r.enabled = false;
        }
    }

    void OnDisable()
    {
        foreach (Renderer r in renderers)
        {
            if (r)
            {
                r.enabled = true;
            }
        }
    }

    void OnRenderObject()
    {
        if (lineMaterial)
        {
            lineMaterial.SetPass(0);
        }
        foreach (Renderer r in renderers)
        {
            MeshFilter mf = r.GetComponent<MeshFilter>();
            if (!r || mf == null || mf.sharedMesh == null)
            {
                continue;
            }
            Vector3[] vertices = mf.sharedMesh.vertices;
            int[] triangles = mf.sharedMesh.triangles;
            GL.PushMatrix();
            GL.MultMatrix(r.transform.localToWorldMatrix);
            GL.Begin(GL.LINES);
            GL.Color(lineColor);
            // Triangle (0, 2, 1) gives edges 0-2, 2-1 and 1-0; edges shared by two triangles are
            // drawn twice, and a trailing partial triangle is ignored.
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                for (int e = 0; e < 3; e++)
                {
                    GL.Vertex(vertices[triangles[i + e]]);
                    GL.Vertex(vertices[triangles[i + (e + 1) % 3]]);
                }
            }
            GL.End();
            GL.PopMatrix();
        }
    }
}
