// Stand-in for 2D Toolkit 1.x tk2dTextMesh: holds the text and colour it shows.
using UnityEngine;

/// <summary>A text mesh; Commit would rebuild the mesh from text and colour, which here are all there is.</summary>
[Placeholder]
public class tk2dTextMesh : MonoBehaviour
{
    public string text { get; set; } = "";

    public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

    public void Commit()
    {
    }
}
