using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the solar chart's lines (points in the chart camera's viewport space) and draws the
/// current one with GL after that camera renders.
/// </summary>
public class VectorLines : MonoBehaviour
{
    public SciData sciScript;
    public Material lineMaterial;
    public Color lineColor = new Color(1f, 0.6f, 0.2f, 1f);

    List<List<Vector2>> lines = new List<List<Vector2>>();
    int currentLine;

    public void InitializeLines(List<List<Vector2>> points)
    {
        lines = points;
    }

    public void SetCurrentLine(int line)
    {
        currentLine = line;
        sciScript.UpdateText(line);
    }

    void OnPostRender()
    {
        if (currentLine >= lines.Count)
        {
            return;
        }
        if (lineMaterial)
        {
            lineMaterial.SetPass(0);
        }
        List<Vector2> line = lines[currentLine];
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.Begin(GL.LINES);
        GL.Color(lineColor);
        for (int i = 1; i < line.Count; i++)
        {
            GL.Vertex(line[i - 1]);
            GL.Vertex(line[i]);
        }
        GL.End();
        GL.PopMatrix();
    }
}
