/*
 * Draws straight lines in immediate-mode GUI by stretching and rotating one 1x1 texture through
 * GUI.matrix, so it must be called inside OnGUI. The shorter overloads fill in GUI.contentColor
 * and a width of 1, and they all end in the point-to-point version.
 */
using UnityEngine;

public class Drawing
{
  public static Texture2D lineTex;
  
  /// Drawing a line in the screen
  public static void DrawLine ( Rect rect ) { DrawLine(rect, GUI.contentColor, 1.0f); }
  public static void DrawLine ( Rect rect, Color color ) { DrawLine(rect, color, 1.0f); }
  public static void DrawLine ( Rect rect, float width ) { DrawLine(rect, GUI.contentColor, width); }
  public static void DrawLine ( Rect rect, Color color, float width ) 
  {
    // The rect is read as a start corner plus an offset, not as a box: the line goes from x,y to
    // x+width,y+height.
    DrawLine(new Vector2(rect.x, rect.y), new Vector2(rect.x + rect.width, rect.y + rect.height), color, width);
  }
  
  public static void DrawLine ( Vector2 pointA, Vector2 pointB ) { DrawLine(pointA, pointB, GUI.contentColor, 1.0f); }
  public static void DrawLine ( Vector2 pointA, Vector2 pointB, Color color ) { DrawLine(pointA, pointB, color, 1.0f); }
  public static void DrawLine ( Vector2 pointA, Vector2 pointB, float width ) { DrawLine(pointA, pointB, GUI.contentColor, width); }
  public static void DrawLine ( Vector2 pointA, Vector2 pointB, Color color, float width )
  {
    Matrix4x4 matrix = GUI.matrix;
    
    if (!lineTex) { lineTex = new Texture2D(1, 1); }
    
    Color savedColor = GUI.color;
    GUI.color = color;
    
    // Vector3.Angle is unsigned, from 0 to 180. GUI y grows downward, so a pointB higher on screen
    // than pointA needs the angle negated. From (0,0) to (10,10) the angle is 45 and the texture
    // is scaled to about 14.14 by width.
    float angle = Vector3.Angle(pointB - pointA, Vector2.right);
    
    if (pointA.y > pointB.y) { angle = -angle; }
    
    GUIUtility.ScaleAroundPivot(new Vector2((pointB - pointA).magnitude, width), new Vector2(pointA.x, pointA.y + 0.5f));
    GUIUtility.RotateAroundPivot(angle, pointA);
    GUI.DrawTexture(new Rect(pointA.x, pointA.y, 1, 1), lineTex);
    
    // Restoring the matrix and colour keeps this transform and tint out of later GUI calls.
    GUI.matrix = matrix;
    GUI.color = savedColor;
  }
}
