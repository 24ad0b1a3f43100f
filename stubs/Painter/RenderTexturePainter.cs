// Stand-in for the RenderTexture painting library's RenderTexturePainter (a small working replacement: paints a
// coarse coverage grid over its RectTransform instead of pixels into a RenderTexture).
using UnityEngine;

/// <summary>
/// Paints with a pen onto the area of its RectTransform. Each Drawing or ClickDraw paints a brush-sized disc at a
/// screen point; the painted cells are kept in a coarse grid.
/// </summary>
public class RenderTexturePainter : MonoBehaviour
{
    /// <summary>Texture the strokes reveal (or erase).</summary>
    public Texture sourceTexture;

    /// <summary>Texture that limits where paint shows.</summary>
    public Texture maskTexture;

    /// <summary>Pen shape; its size times brushScale gives the brush diameter, in rect units.</summary>
    public Texture penTex;

    /// <summary>Scale of the pen.</summary>
    public float brushScale = 1f;

    private readonly PaintGrid _grid = new PaintGrid();

    /// <summary>Sorting order of the painted canvas.</summary>
    public int sortingOrder { get; set; }

    /// <summary>Prepares the canvas for painting: the stroke starts afresh.</summary>
    public void Init()
    {
        _grid.EndStroke();
    }

    /// <summary>Clears everything painted.</summary>
    public void ResetCanvas()
    {
        _grid.Clear();
    }

    /// <summary>Shows the fully painted result.</summary>
    public void ShowScribbleComplete()
    {
        _grid.Fill();
    }

    /// <summary>
    /// Paints at a screen point, joined to the stroke's previous point. camera is the canvas camera (null takes
    /// the root canvas's: none for a screen-space overlay canvas). endStroke ends the stroke after this point.
    /// </summary>
    public void Drawing(Vector3 screenPos, Camera camera = null, bool endStroke = false)
    {
        _grid.Paint(Area, screenPos, camera, PaintGrid.Radius(penTex, brushScale), true);
        if (endStroke)
            _grid.EndStroke();
    }

    /// <summary>Paints one disc at a screen point, with pen (penTex when null) scaled by scale times brushScale.</summary>
    public void ClickDraw(Vector3 screenPos, Camera camera = null, Texture pen = null, float scale = 1f)
    {
        _grid.Paint(Area, screenPos, camera, PaintGrid.Radius(pen != null ? pen : penTex, brushScale * scale), false);
        _grid.EndStroke();
    }

    private RectTransform Area
    {
        get { return transform as RectTransform; }
    }

    /// <summary>Ends the current stroke.</summary>
    public void EndDraw()
    {
        _grid.EndStroke();
    }
}
