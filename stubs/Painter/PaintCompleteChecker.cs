// Stand-in for the RenderTexture painting library's PaintCompleteChecker (a small working replacement: measures
// coverage on a coarse grid over its RectTransform).
using UnityEngine;

/// <summary>
/// Measures how much of its RectTransform's area has been painted. It sits beside a RenderTexturePainter and is
/// given the same points; Progress is the painted fraction, 0..1.
/// </summary>
public class PaintCompleteChecker : MonoBehaviour
{
    private readonly PaintGrid _grid = new PaintGrid();
    private Texture _pen;
    private float _brushScale = 1f;

    /// <summary>Painted fraction of the area, 0..1.</summary>
    public float Progress
    {
        get { return _grid.Fraction; }
    }

    /// <summary>
    /// Sets up the check with the painter's texture, pen and brush scale, and clears it. The stand-in's grid is
    /// always PaintGrid.Size cells a side, so sampleStep is accepted and not used.
    /// </summary>
    public void SetDataByTexture(Texture2D source, Texture pen, float brushScale, int sampleStep = 1)
    {
        _pen = pen;
        _brushScale = brushScale;
        _grid.Clear();
    }

    /// <summary>Clears everything painted.</summary>
    public void Reset()
    {
        _grid.Clear();
    }

    /// <summary>Paints at a screen point, joined to the stroke's previous point (camera: null takes the root canvas's).</summary>
    public void Drawing(Vector3 screenPos, Camera camera = null)
    {
        _grid.Paint(Area, screenPos, camera, PaintGrid.Radius(_pen, _brushScale), true);
    }

    /// <summary>Paints one disc at a screen point; connect joins it to the stroke's previous point.</summary>
    public void ClickDraw(Vector3 screenPos, Camera camera = null, bool connect = false)
    {
        _grid.Paint(Area, screenPos, camera, PaintGrid.Radius(_pen, _brushScale), connect);
        if (!connect)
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
