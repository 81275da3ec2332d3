/*
 * Draws straight lines in immediate-mode GUI by stretching and rotating one shared 1×1 texture.
 * Every overload ends in the Vector2, Color and width version, defaulting to GUI.contentColor and
 * a width of 1. That version changes GUI.matrix and GUI.color only for its own draw call.
 */
using UnityEngine;

public class Drawing
{
    public static Texture2D lineTex;

    public static void DrawLine(Rect rect)
    {
        DrawLine(rect, GUI.contentColor, 1.0f);
    }

    public static void DrawLine(Rect rect, Color color)
    {
        DrawLine(rect, color, 1.0f);
    }

    public static void DrawLine(Rect rect, float width)
    {
        DrawLine(rect, GUI.contentColor, width);
    }

    public static void DrawLine(Rect rect, Color color, float width)
    {
        // The rect is read as a start point plus an offset, so (10,20,30,−5) draws from (10,20) to
        // (40,15).
        DrawLine(new Vector2(rect.x, rect.y), new Vector2(rect.x + rect.width, rect.y + rect.height), color, width);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB)
    {
        DrawLine(pointA, pointB, GUI.contentColor, 1.0f);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color)
    {
        DrawLine(pointA, pointB, color, 1.0f);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB, float width)
    {
        DrawLine(pointA, pointB, GUI.contentColor, width);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width)
    {
        //Save The Matrix
        Matrix4x4 matrixBackup = GUI.matrix;

        //Create A Texture
        if (!lineTex)
        {
            lineTex = new Texture2D(1, 1);
        }

        //Save The Color Of The GUI
        Color savedColor = GUI.color;

        //Set The New Color
        GUI.color = color;

        //Calculate Angle
        float angle = Vector3.Angle (pointB - pointA, new Vector2 (1, 0));
        // Vector3.Angle is unsigned (0–180) and GUI y grows downward, so when B is higher on
        // screen the angle is negated; A(0,0) to B(10,−10) gives −45.
        if (pointA.y > pointB.y) { angle = -angle; }

        //Scale And Rotate And Create Line
        GUIUtility.ScaleAroundPivot(new Vector2((pointB - pointA).magnitude, width), new Vector2(pointA.x, pointA.y + 0.5f));
        // The scale above stretches the 1×1 rect to the segment length and to width; its pivot
        // sits half a pixel down, so the thickness grows evenly about the line's centre before
        // this rotation about pointA.
        GUIUtility.RotateAroundPivot(angle, pointA);

        //Draw The texture
        GUI.DrawTexture(new Rect(pointA.x, pointA.y, 1, 1), lineTex);

        //Restore The Matrix
        GUI.matrix = matrixBackup;

        //Restore The Color 
        GUI.color = savedColor;
    }
}
