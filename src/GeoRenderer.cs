/*
 * Draws a set of child meshes in other ways than their own renderers. It hides or relayers those
 * renderers, collects triangle corners for wireframe output, queues shaded copies of the meshes
 * each Update and draws crosshair lines at a tracked point. OnEnable caches the renderers, their
 * layers and the corner list; OnDisable puts layers and visibility back and destroys the extra
 * camera. In alpha or texNoAlpha mode a second camera that follows the main one renders only layer
 * 31 with a replacement shader. The tracked point comes from PlotPoints on the object named "Main
 * Camera", and Update copies its position into glPoint for OnRenderObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GeoRenderer : MonoBehaviour
{
	/// <summary>
	/// Triangle corners are collected only when set; without useLineRenderer, OnRenderObject draws
	/// only the crosshair around glPoint, not these corners.
	/// </summary>
	public bool wireframe = true;
	private Color lineColor = new Color(0.8f, 0.6f, 0.8f, 1f);
	public bool useLineRenderer;
	public float lineRendererWidth = 0.025f;
	public bool shaded;
	public Color shadedColor = Color.gray;
	public bool alpha;
	public bool texNoAlpha;
	/// <summary>
	/// Three corners per triangle, for all meshes back to back; lineStartIndex[n] is where renderer
	/// n's corners begin.
	/// </summary>
	private List<Vector3> lines;
	public Material lineMaterial;
	public Material shadedMaterial;
	public Material alphaMaterial;
	public Material texNoAlphaMaterial;
	private Renderer[] renderers;
	private int[] lineStartIndex;
	/// <summary>
	/// Each renderer's layer before OnEnable changed it, restored in OnDisable.
	/// </summary>
	private int[] layers;
	private GameObject alphaCam;
	private Vector3 glPoint;
	/// <summary>
	/// Half the side of the square drawn around glPoint.
	/// </summary>
	private float qSize = 0.025f;
	private GameObject point;

    private void OnEnable()
    {
        point = GameObject.Find("Main Camera").GetComponent<PlotPoints>().point;
        if (alpha || texNoAlpha)
        {
            // The second camera copies the main camera, clears nothing so it draws over the main
            // image, sees only layer 31 (which the main camera stops drawing) and gets a higher
            // depth so it renders afterwards.
            alphaCam = new GameObject("alphaCam", new Type[]{typeof(Camera)});
            Camera camera = alphaCam.GetComponent<Camera>();
            camera.CopyFrom(Camera.main);
            camera.clearFlags = CameraClearFlags.Nothing;
            camera.cullingMask = 1 << 31;
            Camera.main.cullingMask &= ~(1 << 31);
            camera.depth += 1;
        }
        renderers = GetComponentsInChildren<Renderer>();
        lines = new List<Vector3>();
        lineStartIndex = new int[renderers.Length];
        layers = new int[renderers.Length];
        for (int n = 0; n < renderers.Length; n++)
        {
            Renderer r = renderers[n];
            if (wireframe)
            {
                // Each renderer needs a MeshFilter here; the vertices are read in mesh-local
                // space.
                MeshFilter mf = r.GetComponent<MeshFilter>();
                Mesh m = mf.sharedMesh;
                Vector3[] vertices = m.vertices;
                int[] triangles = m.triangles;
                if (useLineRenderer)
                {
                    // One position per triangle corner, in local space so the lines move with the
                    // object.
                    LineRenderer lr = r.gameObject.AddComponent<LineRenderer>();
                    lr.material = new Material(Shader.Find("Particles/Alpha Blended"));
                    lr.SetColors(lineColor, lineColor);
                    lr.SetWidth(lineRendererWidth, lineRendererWidth);
                    lr.SetVertexCount(triangles.Length);
                    lr.useWorldSpace = false;
                }
                lineStartIndex[n] = lines.Count;
                // Example: a mesh with 12 triangle indices adds 12 corners, forming 4 triangles.
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    lines.Add(vertices[triangles[i]]);
                    lines.Add(vertices[triangles[i + 1]]);
                    lines.Add(vertices[triangles[i + 2]]);
                }
            }
            layers[n] = r.gameObject.layer;
            if (alpha || texNoAlpha)
            {
                // Moved to layer 31 so only the second camera draws it; in the other modes the
                // renderer is hidden and only this component's output remains.
                r.gameObject.layer = 31;
            }
            else
            {
               r.enabled = false;
            }
        }
    }

    private void OnDisable()
    {
        for (int n = 0; n < renderers.Length; n++)
        {
            Renderer r = renderers[n];
            // Renderers destroyed since OnEnable are skipped.
            if (r)
            {
               Destroy(r.GetComponent<LineRenderer>());
               r.gameObject.layer = layers[n];
               r.enabled = true;
            }
        }
        Destroy(alphaCam);
    }

    private void Start()
    {
    }

    private void Update()
    {
        glPoint = point.transform.position;
        if (shaded)
        {
            foreach (Renderer r in renderers)
            {
                MeshFilter mf = r.GetComponent<MeshFilter>();
                Mesh m = mf.sharedMesh;
                // The shared material's color is set again for every renderer, under both the
                // default property and "_MainColor".
                shadedMaterial.color = shadedColor;
                shadedMaterial.SetColor("_MainColor", shadedColor);
                if (wireframe)
                {
                    shadedMaterial.SetPass(0);
                    // Queued like the non-wireframe branch, as a mesh drawn now in Update never
                    // reaches the screen.
                    Graphics.DrawMesh(m, r.transform.localToWorldMatrix, shadedMaterial, 0);
                }
                else
                {
                    for (int n = 0; n < m.subMeshCount; n++)
                    {
                        // One queued draw per submesh, all with the same material.
                        Graphics.DrawMesh(m, r.transform.localToWorldMatrix, shadedMaterial, 0, null, n);
                    }
                }
            }
        }
        if (alpha || texNoAlpha)
        {
            alphaCam.transform.position = Camera.main.transform.position;
            alphaCam.transform.rotation = Camera.main.transform.rotation;
            Camera camera = alphaCam.GetComponent<Camera>();
            if (alpha)
            {
               // An empty tag replaces the shader of every object the second camera renders.
               camera.SetReplacementShader(alphaMaterial.shader, string.Empty);
            }
            else
            {
               camera.SetReplacementShader(texNoAlphaMaterial.shader, string.Empty);
            }
        }
    }

    private void OnRenderObject()
    {
        if (wireframe)
        {
            if (useLineRenderer)
            {
                // lsi walks lineStartIndex: when i reaches a renderer's start, positions switch to
                // that renderer's LineRenderer and count from 0 again. With starts 0 and 36, i =
                // 36 writes position 0 of the second renderer.
                int lsi = 0;
                LineRenderer curLr = null;
                int curLsi = 0;
                for (int i = 0; i < lines.Count; i += 3)
                {
                    if (lsi < lineStartIndex.Length && i == lineStartIndex[lsi])
                    {
                        curLsi = lineStartIndex[lsi];
                        curLr = renderers[lsi].GetComponent<LineRenderer>();
                        lsi++;
                    }
                    curLr.SetPosition(i - curLsi, lines[i]);
                    curLr.SetPosition(i - curLsi + 1, lines[i + 1]);
                    curLr.SetPosition(i - curLsi + 2, lines[i + 2]);
                }
            }
            else
            {
                lineMaterial.SetPass(0);
                GL.Color(lineColor);
                GL.PushMatrix();
                GL.MultMatrix(renderers[0].transform.localToWorldMatrix);
                GL.Begin(GL.LINES);
                GL.Vertex(new Vector3(glPoint.x, -6f, glPoint.z));
                GL.Vertex(new Vector3(glPoint.x, 6f, glPoint.z));
                GL.Vertex(new Vector3(-6f, glPoint.y, glPoint.z));
                GL.Vertex(new Vector3(6f, glPoint.y, glPoint.z));
                GL.End();
                GL.PopMatrix();
                GL.PushMatrix();
                GL.MultMatrix(renderers[0].transform.localToWorldMatrix);
                GL.Begin(GL.LINES);
                // Pairs in order: left edge, right edge, bottom edge, top edge.
                GL.Vertex(new Vector3(glPoint.x - qSize, glPoint.y - qSize, glPoint.z - 0.02f));
                GL.Vertex(new Vector3(glPoint.x - qSize, glPoint.y + qSize, glPoint.z - 0.02f));
                GL.Vertex(new Vector3(glPoint.x + qSize, glPoint.y - qSize, glPoint.z - 0.02f));
                GL.Vertex(new Vector3(glPoint.x + qSize, glPoint.y + qSize, glPoint.z - 0.02f));
                GL.Vertex(new Vector3(glPoint.x - qSize, glPoint.y - qSize, glPoint.z - 0.02f));
                GL.Vertex(new Vector3(glPoint.x + qSize, glPoint.y - qSize, glPoint.z - 0.02f));
                GL.Vertex(new Vector3(glPoint.x - qSize, glPoint.y + qSize, glPoint.z - 0.02f));
                GL.Vertex(new Vector3(glPoint.x + qSize, glPoint.y + qSize, glPoint.z - 0.02f));
                GL.End();
                GL.PopMatrix();
            }
        }
    }	
}
