/*
 * Collects 2D drawing requests in screen pixels with y growing downward, then replays them with
 * Unity's immediate-mode GL after the attached camera renders. Each public Draw call turns its
 * input into Line, LineStrip or Quad commands. It flips y against the camera's pixel height and
 * gives unset depths a rising z through AutoZ. OnPostRender calls DrawNow, which loads a pixel
 * matrix and viewport (the clip rectangle if one is set) and walks the queue. DrawNow keeps one
 * GL.Begin open while consecutive commands share a primitive mode or a text tag. It then calls
 * Clear, which empties the queue, resets depth and pool indices, and destroys per-call material
 * copies.
 */
using System.Collections.Generic;
using UnityEngine;


namespace FrontEnd.UnityGL {

//!
//! \brief A draw command queue = renderer...
//! GL mode has to match (GL.Lines vs GL.Quads)
//! anything else, and we have to batch
//! GL.Begin calls to minimize CPU stalls
//!
public class Renderer2d : MonoBehaviour {

    public const bool B2DMode = true;
    /// <summary>
    /// Source materials; Awake clones each, and only the clones are changed and drawn with.
    /// </summary>
    public Material MatLine;
    public Material MatTx;

    /// <summary>
    /// Depth counter for AutoZ; Clear sets it to -100 and each auto-assigned point raises it by
    /// 0.001.
    /// </summary>
    private float _fZ; // for depth
    /// <summary>
    /// Primitive counts, reset at the start of each DrawNow and raised as lines, thick-line quads
    /// and textured quads are emitted.
    /// </summary>
    private int _iCntLines;
    private int _iCntQuads;
    private int _iCntTxQuads;
    /// <summary>
    /// Raised once per DrawText call and never reset, so consecutive text calls carry different
    /// tags, which RenderQuad uses to split batches.
    /// </summary>
    private int _iTag;
    private Material _matLineInst;
    private Material _matTxInst;
    private readonly List<DrawCmd> _drawCmds = new List<DrawCmd>();
    /// <summary>
    /// Materials reused by DrawText across frames; the pool grows only when one frame has more text
    /// calls than entries.
    /// </summary>
    private readonly List<Material> _matPool = new List<Material>();
    private readonly List<Material> _tmpMat = new List<Material>();
    /// <summary>
    /// Tag of the last quad emitted, or -1 after a line command or a closed batch.
    /// </summary>
    private int _iLastTagRendered = -1;
    /// <summary>
    /// GL mode of the currently open GL.Begin, or -1 when no batch is open.
    /// </summary>
    private int _lastCmdType = -1;
    private int _poolUsedMat = -1;
    /// <summary>
    /// Clip rectangle in GL's bottom-up pixels; zero width means no clipping, and Clear leaves it
    /// unchanged, so it persists across frames.
    /// </summary>
    private Rect _rcClip = new Rect(0, 0, 0, 0);

    /// <summary>
    /// Clones the assigned materials so that setting color or mainTexture never changes the shared
    /// assets.
    /// </summary>
    public void Awake() {
        _matTxInst = new Material(MatTx);
        _matLineInst = new Material(MatLine);
    }

    /// <summary>
    /// DrawNow calls this after replaying, so commands must be queued anew for every frame. Pooled
    /// text materials are kept for reuse, while TmpMat copies are destroyed.
    /// </summary>
    public void Clear() {
        _drawCmds.Clear();
        _fZ = -100;
        _lastCmdType = -1;
        _poolUsedMat = -1;
        for(int i = 0; i < _tmpMat.Count; i++)
            Object.Destroy(_tmpMat[i]);
        _tmpMat.Clear();
    }

    /// <summary>
    /// Approximates an elliptical arc by sampling points and queues them as one line strip; the
    /// center gets its depth once, so every point shares it.
    /// </summary>
    public void DrawArc(
                        Vector3 vcCenter,
                        float fStartDeg,
                        float fEndDeg,
                        float fRadiusX,
                        float fRadiusY,
                        Color c,
                        int iThickness = 1) {

        AutoZ(ref vcCenter);

        // do fewer segments for smaller radii
        float fCircumference = (fRadiusX + fRadiusY) * Mathf.PI / 360;
        // Steps aim at about 10 pixels of arc, clamped to 2..22.5 degrees: radius 50 gives 100 *
        // pi / 360 = 0.873 pixels per degree and 11.5 degree steps, while radius 10 would give 57
        // and is clamped to 22.5.
        float fSegDeg = 10f / fCircumference;
        fSegDeg = Mathf.Clamp(fSegDeg, 2f, 22.5f);

        fStartDeg = Misc.NormalizeAngle(fStartDeg);
        fEndDeg = Misc.NormalizeAngle(fEndDeg);

        // The shift makes 0 degrees point to (0, -radiusY) from the center, which is above it in
        // downward y, and angles then grow clockwise on screen.
        fStartDeg -= 90;
        fEndDeg -= 90;

        // Keeps the sweep running forward, e.g. shifted start 210 and end -60 become 210 to 300, a
        // 90 degree sweep.
        if(fEndDeg < fStartDeg)
            fEndDeg += 360;

        float fCurAngle = fStartDeg;
        Vector3 vcFirst = vcCenter + new Vector3(Mathf.Cos(fCurAngle * Mathf.Deg2Rad) * fRadiusX,
                                                 Mathf.Sin(fCurAngle * Mathf.Deg2Rad) * fRadiusY, 0);

        List<Vector3> vcPoints = new List<Vector3> {vcFirst};
        Vector3 vcCur = Vector3.zero;

        // The bound only caps the loop; the step passing fEndDeg is clamped to it and ends the
        // loop, so the last point lies exactly on the end angle.
        for(int i = 0; i <= 360; i++) {
            fCurAngle += fSegDeg;
            bool bBreak = false;
            if(fCurAngle > fEndDeg) {
                fCurAngle = fEndDeg;
                bBreak = true;
            }

            vcCur = vcCenter + new Vector3(Mathf.Cos(fCurAngle * Mathf.Deg2Rad) * fRadiusX, Mathf.Sin(fCurAngle * Mathf.Deg2Rad) * fRadiusY, 0);
            vcPoints.Add(vcCur);

            if(bBreak)
                break;
        }
        DrawLineStrip(vcPoints.ToArray(), c, iThickness);
    }

    public void DrawCircle(Vector3 vcCenter, float fRadius, Color c, int iThickness = 1) {
        DrawArc(vcCenter, 0, 360, fRadius, fRadius, c, iThickness);
    }

    /// <summary>
    /// Draws an X of two diagonals through pos; thickness above 1 lengthens each arm by the
    /// thickness, e.g. len 5 and thickness 3 reach 8 pixels along each axis.
    /// </summary>
    public void DrawCross(Vector3 pos, Color col, int len, int iThickness = 1) {
        AutoZ(ref pos);
        int a = iThickness <= 1 ? 0 : iThickness;
        var delta = new Vector3(-len - a, len + a);
        DrawLine(pos - delta, pos + delta, col, iThickness);
        delta = new Vector3(len + a, len + a);
        DrawLine(pos - delta, pos + delta, col, iThickness);
    }

    public void DrawEllipse(Vector3 vcCenter, float fRadiusX, float fRadiusY, Color c, int iThickness = 1) {
        DrawArc(vcCenter, 0, 360, fRadiusX, fRadiusY, c, iThickness);
    }

    /// <summary>
    /// Corners go clockwise from the top-left in top-down pixels; with no texture or material,
    /// _DrawQuad uses _matTxInst tinted with col.
    /// </summary>
    public void DrawFilledRect(Vector3 dst, Vector2 sz, Color col) {

        Vector3 a = dst + new Vector3(0, 0);
        Vector3 b = dst + new Vector3(sz.x, 0);
        Vector3 c = dst + new Vector3(sz.x, sz.y);
        Vector3 d = dst + new Vector3(0, sz.y);

        _DrawQuad(a, b, c, d, col, null , null);
    }

    public void DrawFilledRect(Vector3 dst,
                               Vector2 dstSz,
                               Color col,
                               float fRotDeg,
                               Vector2 vcPivot) {
        // Uses the DrawTexture overload that tints _matTxInst with col, passing no texture, so the
        // filled rectangle is rotated about vcPivot.
        DrawTexture(dst, dstSz, col, null, fRotDeg, vcPivot);
    }


    public void DrawLine(Vector3 a, Vector3 b, Color c, int iThickness = 1, bool bDashed = false) {
        AutoZ(ref a);
        AutoZ(ref b);
        if(bDashed) {
            float len = (new Vector2(b.x, b.y) - new Vector2(a.x, a.y)).magnitude;
            Vector2 dir = (new Vector2(b.x, b.y) - new Vector2(a.x, a.y)).normalized;
            // Each 7-pixel step draws a 4-pixel dash clamped at the end, e.g. length 20 gives
            // dashes 0-4, 7-11 and 14-18. The Vector2 endpoints drop z to 0, so each dash gets a
            // fresh AutoZ depth.
            for(float i = 0; i < len; i += 7)
                DrawLine(new Vector2(a.x, a.y) + dir * i, new Vector2(a.x, a.y) + dir * Mathf.Min(len, i + 4), c, iThickness);
        }
        else {
            var l = new Line {
                                 A = a,
                                 B = b
                             };
            // Flips y into the bottom-up space of GL.LoadPixelMatrix; GetComponent requires the
            // Camera on this same GameObject.
            l.A.y = GetComponent<Camera>().pixelRect.height - l.A.y;
            l.B.y = GetComponent<Camera>().pixelRect.height - l.B.y;
            l.C = c;
            l.Thickness = iThickness;
            _drawCmds.Add(l);
        }
    }

    public void DrawLineStrip(Vector3[] pts, Color c, int iThickness = 1) {
        // Fewer than two points make no segment, so nothing is queued; the points are copied, so
        // later changes to pts leave the queued strip as it is.
        if(pts.Length < 2)
            return;
        var l = new LineStrip {
                                  Points = new List<Vector3>(pts)
                              };
        for (var i = 0; i < pts.Length; i++) {
            Vector3 ppt = l.Points[i];
            AutoZ(ref ppt);
            ppt.y = GetComponent<Camera>().pixelRect.height - ppt.y;
            l.Points[i] = ppt;
        }
        l.Thickness = iThickness;
        l.C = c;
        _drawCmds.Add(l);
    }

    /// <summary>
    /// With b2D set, pushes the matrix and loads a pixel projection, so x and y are pixels from the
    /// bottom-left; OnPostRender always passes true.
    /// </summary>
    public void DrawNow(bool b2D) {
        if(b2D) {
            GL.PushMatrix();
            if(_rcClip.width > 0) {
                // Projection and viewport get the same pixel range, so coordinates keep their
                // screen meaning while anything outside the rectangle is cut off.
                GL.LoadPixelMatrix(_rcClip.x, _rcClip.xMax, _rcClip.y, _rcClip.yMax);
                GL.Viewport(_rcClip);
            }
            else {
                GL.LoadPixelMatrix();
                GL.Viewport(new Rect(0, 0, GetComponent<Camera>().pixelRect.width, GetComponent<Camera>().pixelRect.height));
            }
        }
        _iCntLines = 0;
        _iCntQuads = 0;
        _iCntTxQuads = 0;
        _iLastTagRendered = -1;
        // Commands replay in queue order; a None-typed command matches no case and draws nothing.
        foreach(var pCmd in _drawCmds) {
            switch (pCmd.Type) {
                case DrawCmd.EnType.Line:
                    DrawLine((Line)pCmd);
                    break;
                case DrawCmd.EnType.LineStrip:
                    DrawLineStrip((LineStrip)pCmd);
                    break;
                case DrawCmd.EnType.Quad:
                    RenderQuad((Quad)pCmd);
                    break;
            }
        }
        // Closes the batch the last command left open; a tag-0 quad has already closed its own.
        if(_lastCmdType != -1)
            GL.End();
        if(b2D)
            GL.PopMatrix();
        Clear();
    }

    public void DrawQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color col) {
        _DrawQuad(a, b, c, d, col, null , null);
    }

    public void DrawQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color col, Texture2D tx, Material mat) {
        // The copy matters because RenderQuad sets mainTexture and color on a quad's material,
        // which would otherwise change the caller's material.
        _DrawQuad(a, b, c, d, col, tx , mat == null ? null :TmpMat(mat));
    }

     public void DrawRect(Vector3 vcPos, Vector3 vcSz, Color col, int thickness = 1) {
         // Above 1, each edge is centered half the thickness inside, and the sides stop where the
         // horizontal bands begin: thickness 4 puts the top line at y+2, covering y..y+4, and runs
         // the sides from y+4 to height-4, so corners are not covered twice. thickness/2 is
         // integer division.
         if (thickness > 1) {
             float a = thickness <= 1 ? 0 : thickness/2;
             DrawLine(vcPos + new Vector3(0, a), vcPos + new Vector3(vcSz.x, a), col, thickness);
             DrawLine(vcPos + new Vector3(0, vcSz.y - a), vcPos + new Vector3(vcSz.x, vcSz.y - a), col, thickness);
             DrawLine(vcPos + new Vector3(a, a * 2), vcPos + new Vector3(a, vcSz.y - a * 2), col, thickness);
             DrawLine(vcPos + new Vector3(vcSz.x - a, a * 2), vcPos + new Vector3(vcSz.x - a, vcSz.y - a * 2), col, thickness);
         }
         else {
             DrawLine(vcPos + new Vector3(0, 0), vcPos + new Vector3(vcSz.x, 0), col, thickness);
             DrawLine(vcPos + new Vector3(0, vcSz.y), vcPos + new Vector3(vcSz.x, vcSz.y), col, thickness);
             DrawLine(vcPos + new Vector3(0, 0), vcPos + new Vector3(0, vcSz.y + 1), col, thickness);
             DrawLine(vcPos + new Vector3(vcSz.x, 0), vcPos + new Vector3(vcSz.x, vcSz.y), col, thickness);
         }
     }

     /// <summary>
     /// Same edges as the unrotated DrawRect, with each endpoint rotated about vcPivot before
     /// DrawLine gives it depth and flips y.
     /// </summary>
     public void DrawRect(Vector3 vcPos, Vector3 vcSz, Color col, int thickness, float fRotDeg, Vector2 vcPivot) {
         if (thickness > 1) {
             float a = thickness <= 1 ? 0 : thickness/2;
             DrawLine(RotRectPoint(vcPos + new Vector3(0, a), fRotDeg, vcPivot), RotRectPoint(vcPos + new Vector3(vcSz.x, a), fRotDeg, vcPivot), col, thickness);
             DrawLine(RotRectPoint(vcPos + new Vector3(0, vcSz.y - a), fRotDeg, vcPivot), RotRectPoint(vcPos + new Vector3(vcSz.x, vcSz.y - a), fRotDeg, vcPivot), col, thickness);
             DrawLine(RotRectPoint(vcPos + new Vector3(a, a * 2), fRotDeg, vcPivot), RotRectPoint(vcPos + new Vector3(a, vcSz.y - a * 2), fRotDeg, vcPivot), col, thickness);
             DrawLine(RotRectPoint(vcPos + new Vector3(vcSz.x - a, a * 2), fRotDeg, vcPivot), RotRectPoint(vcPos + new Vector3(vcSz.x - a, vcSz.y - a * 2), fRotDeg, vcPivot), col, thickness);
         }
         else {
             DrawLine(RotRectPoint(vcPos + new Vector3(0, 0), fRotDeg, vcPivot), RotRectPoint(vcPos + new Vector3(vcSz.x, 0), fRotDeg, vcPivot), col, thickness);
             DrawLine(RotRectPoint(vcPos + new Vector3(0, vcSz.y), fRotDeg, vcPivot), RotRectPoint(vcPos + new Vector3(vcSz.x, vcSz.y), fRotDeg, vcPivot), col, thickness);
             DrawLine(RotRectPoint(vcPos + new Vector3(0, 0), fRotDeg, vcPivot), RotRectPoint(vcPos + new Vector3(0, vcSz.y +  1), fRotDeg, vcPivot) , col, thickness);
             DrawLine(RotRectPoint(vcPos + new Vector3(vcSz.x, 0), fRotDeg, vcPivot), RotRectPoint(vcPos + new Vector3(vcSz.x, vcSz.y), fRotDeg, vcPivot), col, thickness);
         }
     }

    /// <summary>
    /// The outline color defaults to black and is applied only when the font has an outline.
    /// </summary>
    public void DrawText(BitmapFont font, string str, float fSize, Vector3 vcPos, Color col, bool bCenterH = false, float fLetterSpace = 0.0f) {
        DrawText(font, str, fSize, vcPos, col, Color.black, bCenterH, fLetterSpace);
    }

    /// <summary>
    /// Queues one textured quad per glyph, all sharing one pooled material and one tag, so
    /// RenderQuad emits them in a single batch.
    /// </summary>
    public void DrawText(BitmapFont font, string str, float fSize, Vector3 vcPos, Color col, Color colOutline, bool bCenterH = false, float fLetterSpace = 0.0f) {
        AutoZ(ref vcPos);
        vcPos.x = (int)vcPos.x;
        vcPos.y = (int)vcPos.y;

        // Scale from the font's native size, e.g. font.Size 32 drawn at fSize 16 gives 0.5 for
        // every metric below.
        float fZ = fSize / font.Size;

        int iOffsetX = 0;
        BitmapFont.CharInfo pC = null;

        if (bCenterH) {
            // Starts half the measured width to the left, e.g. a 90 pixel wide string starts 45
            // pixels left of vcPos.x.
            iOffsetX = (int) (GetTextBounds(font, str, fSize, fLetterSpace).x*-0.5f);
        }

        Material pMat = font.Mat;
        // Each DrawText call takes its own pool entry, so the colors set here cannot recolor
        // glyphs queued by other text calls earlier in the frame.
        pMat = GetRcyMat(pMat);
        if (font.Outline > 0) {
            pMat.SetColor("_ColorOutline", colOutline);
        }
        pMat.SetColor("_Color", col);

        _iTag++;
        for (int i = 0; i < str.Length; i++) {
            pC = font.GetChar(str[i]);
            if (pC != null) {
                float iXOff = 0;
                float iYOff = -font.Base*fZ;
                float h = pC.Rect.height*fZ;
                float w = pC.Rect.width*fZ;
                float yOff = pC.YOffset*fZ;
                float xOff = pC.XOffset*fZ;
                // The glyph's top sits at vcPos.y - Base*fZ + YOffset*fZ in top-down pixels.
                var vcDest = new Vector3(vcPos.x + iOffsetX + xOff + iXOff, yOff + (vcPos.y + iYOff), vcPos.z);
                var vcSize = new Vector2(w, h);

                // The pivot equals the destination and the rotation is 0, so the glyph is placed
                // unrotated.
                _DrawTexture(vcDest, vcSize, pC.Rect, font.TX, pMat, 0, vcDest, _iTag);
                // Advances are truncated to whole pixels at each step, as in GetTextBounds, e.g.
                // XAdvance 20, Spacing.x 2, scale 0.5 and fLetterSpace 1 advance 12.
                iOffsetX += (int)((font.Spacing.x + pC.XAdvance) * fZ + fLetterSpace);
              }
            else {
                // A character the font lacks draws nothing but leaves a gap of the scaled font
                // size plus spacing.
                iOffsetX += (int)((font.Size + font.Spacing.x) * fZ);
            }
        }
    }

    /// <summary>
    /// Overloads that pass no material reset _matTxInst to white first, because _DrawTexture falls
    /// back to it and copies its color into the quad.
    /// </summary>
    public void DrawTexture(Vector3 dst, Texture tx) {
        AutoZ(ref dst);
        _matTxInst.color = new Color(1, 1, 1, 1);
        _DrawTexture(dst, new Vector2(tx.width, tx.height), new Rect(0, 0, tx == null ? 1 : tx.width, tx == null ? 1 : tx.height), tx, null, 0, dst);
    }

    public void DrawTexture(Vector3 dst, Vector2 dstSz, Texture tx) {
        AutoZ(ref dst);
        _matTxInst.color = new Color(1, 1, 1, 1);
        _DrawTexture(dst, dstSz, new Rect(0, 0, tx == null ? 1 : tx.width, tx == null ? 1 : tx.height), tx, null, 0, dst);
    }

    public void DrawTexture(Vector3 dst,
                            Texture tx,
                            float fRotDeg,
                            Vector2 vcPivot) {
        AutoZ(ref dst);
        _matTxInst.color = new Color(1, 1, 1, 1);
        _DrawTexture(dst, new Vector2(tx.width, tx.height), new Rect(0, 0, tx.width, tx.height), tx, null, fRotDeg, vcPivot);
    }

    public void DrawTexture(Vector3 dst,
                            Vector2 dstSz,
                            Texture tx,
                            Color col) {
        AutoZ(ref dst);
        _matTxInst.color = col;
        _DrawTexture(dst, dstSz, new Rect(0, 0, tx == null ? 1 : tx.width, tx == null ? 1 : tx.height), tx, null, 0, dst);
    }

    public void DrawTexture(Vector3 dst,
                            Texture tx,
                            Color col,
                            float fRotDeg,
                            Vector2 vcPivot) {
        AutoZ(ref dst);
        _matTxInst.color = col;
        _DrawTexture(dst, new Vector2(tx.width, tx.height), new Rect(0, 0, tx.width, tx.height), tx, _matTxInst, fRotDeg, vcPivot);
        // Restored to white once the quad holds its own color copy, so later users of the shared
        // material start untinted.
        _matTxInst.color = new Color(1, 1, 1, 1);
    }

    public void DrawTexture(Vector3 dst,
                            Vector2 dstSz,
                            Texture tx,
                            float fRotDeg,
                            Vector2 vcPivot) {
        AutoZ(ref dst);
        _matTxInst.color = new Color(1, 1, 1, 1);
        _DrawTexture(dst, dstSz, new Rect(0, 0, tx == null ? 1 : tx.width, tx == null ? 1 : tx.height), tx, null, fRotDeg, vcPivot);
    }

    public void DrawTexture(Vector3 dst,
                            Vector2 dstSz,
                            Color col,
                            Texture tx,
                            float fRotDeg,
                            Vector2 vcPivot) {
        AutoZ(ref dst);
        _matTxInst.color = col;
        _DrawTexture(dst, dstSz, new Rect(0, 0, tx == null ? 1 : tx.width, tx == null ? 1 : tx.height), tx, _matTxInst, fRotDeg, vcPivot);
        _matTxInst.color = new Color(1, 1, 1, 1);
    }

    public void DrawTexture(Vector3 dst,
                            Vector2 dstSz,
                            Texture tx,
                            Material mat,
                            float fRotDeg,
                            Vector2 vcPivot) {
        AutoZ(ref dst);
        // TmpMat copies mat, so the texture and color set at render time leave the caller's
        // material as it was.
        _DrawTexture(dst, dstSz, new Rect(0, 0, tx == null ? 1 : tx.width, tx == null ? 1 : tx.height), tx, TmpMat(mat), fRotDeg, vcPivot);
    }

    /// <summary>
    /// Uses the same truncated advances as DrawText; width is the total advance and height is the
    /// tallest scaled glyph rectangle, and missing characters add width only. E.g. two glyphs with
    /// XAdvance 10 and Spacing.x 1 at scale 0.5 advance 5 each (5.5 truncated), giving width 10.
    /// </summary>
    public Vector2 GetTextBounds(BitmapFont font, string str, float fSize, float fLetterSpace = 0.0f) {
        BitmapFont.CharInfo pC = null;

        float fZ = fSize / font.Size;

        int iOffsetX = 0;
        float fMaxH = 0;

        for(int i = 0; i < str.Length; i++) {
            pC = font.GetChar(str[i]);
            if(pC != null) {
                iOffsetX += (int)((pC.XAdvance + font.Spacing.x) * fZ + fLetterSpace);
                float f = pC.Rect.height * fZ;
                if(fMaxH < f)
                    fMaxH = f;
            }
            else {
                iOffsetX += (int)((font.Size + font.Spacing.x) * fZ);
            }
        }

        return new Vector2(iOffsetX, fMaxH);
    }

    /// <summary>
    /// Takes rc in top-down pixels and stores it bottom-up, e.g. camera height 600 and rc (10, 20,
    /// 100, 50) give y 600 - 70 = 530.
    /// </summary>
    public void SetClipRect(Rect rc) {
        _rcClip = new Rect(rc.x, GetComponent<Camera>().pixelRect.height - rc.yMax, rc.width, rc.height);
    }

    /// <summary>
    /// Rotates dst about vcPivot by fRotDeg around z and returns z 0, e.g. dst (10, 0), pivot (0,
    /// 0) and 90 degrees give (0, 10); no y flip happens here.
    /// </summary>
    public Vector3 TransformPoint(Vector3 dst,
                                  float fRotDeg,
                                  Vector2 vcPivot
        ) {
        float deltaX = vcPivot.x - dst.x;
        float deltaY = vcPivot.y - dst.y;

        var transformMat = new Matrix4x4();
        transformMat.SetTRS(new Vector3(0, 0, 0), Quaternion.AngleAxis(fRotDeg, Vector3.forward), Vector3.one);

        var pLT = new Vector3(-deltaX, -deltaY, 0);
        var pctr = new Vector3(vcPivot.x, vcPivot.y);
        return (transformMat.MultiplyPoint3x4(pLT) + pctr);
    }

    /// <summary>
    /// Restores the input z that TransformPoint drops, so a zero z still gets its depth from AutoZ
    /// in DrawLine.
    /// </summary>
    private Vector3 RotRectPoint(Vector3 v, float fRotDeg, Vector2 vcPivot) {
        Vector3 r = TransformPoint(v, fRotDeg, vcPivot);
        r.z = v.z;
        return r;
    }

    /// <summary>
    /// Ends an open glyph batch before a line sets its material pass, and clears the last tag so
    /// the next glyph starts a new batch; open line batches are left to CheckGlCommand.
    /// </summary>
    private void CloseTextBatch() {
        if(_iLastTagRendered > 0 && _lastCmdType != -1) {
            GL.End();
            _lastCmdType = -1;
        }
        _iLastTagRendered = -1;
    }

    /// <summary>
    /// Only a z of exactly 0 counts as unset, e.g. the first two unset points after Clear get
    /// -99.999 and -99.998; x and y are rounded to whole pixels either way.
    /// </summary>
    private void AutoZ(ref Vector3 rVec) {
        if(rVec.z == 0) {
            _fZ += 0.001f;
            rVec.z = _fZ;
        }
        rVec.x = Mathf.RoundToInt(rVec.x);
        rVec.y = Mathf.RoundToInt(rVec.y);
    }

    /// <summary>
    /// Keeps one GL.Begin open while the mode repeats, e.g. two thin lines then a thick one emit
    /// Begin(LINES), four vertices, End, Begin(QUADS).
    /// </summary>
    private void CheckGlCommand(int mode) {
        if(mode != _lastCmdType) {
            if(_lastCmdType != -1)
                GL.End();

            GL.Begin(mode);
        }
        _lastCmdType = mode;
    }

    private void DrawLine(Line line) {
        CloseTextBatch();
        _matLineInst.SetPass(0);
        if(line.Thickness <= 1) {
            CheckGlCommand(GL.LINES);
            GL.Color(line.C);
            GL.Vertex3(line.A.x, line.A.y, line.A.z);
            GL.Vertex3(line.B.x, line.B.y, line.B.z);
        }
        else {
            CheckGlCommand(GL.QUADS);
            GL.Color(line.C);
            var dir = line.A - line.B;
            // norm is perpendicular to the segment in the xy plane and half the thickness long,
            // e.g. A (0, 0), B (10, 0), thickness 4 give norm (0, 2.001), so the quad spans y
            // -2.001 to 2.001.
            var norm = Vector3.Cross(dir.normalized, new Vector3(0, 0, 1)) * (line.Thickness * 0.5f + 0.001f);
            var pLT = line.A - norm;
            var pRT = line.B - norm;
            var pLB = line.B + norm;
            var pRB = line.A + norm;
            GL.Vertex3(pLT.x, pLT.y, pLT.z);
            GL.Vertex3(pRT.x, pRT.y, pRT.z);
            GL.Vertex3(pLB.x, pLB.y, pLB.z);
            GL.Vertex3(pRB.x, pRB.y, pRB.z);
            _iCntQuads++;
        }
        _iCntLines++;
    }

    private void DrawLineStrip(LineStrip ls) {
        CloseTextBatch();
        _matLineInst.SetPass(0);
        // Each segment is its own vertex pair under GL.LINES, so n points give n-1 lines, and
        // inner points are sent twice.
        if(ls.Thickness <= 1) {
            Vector3 v1 = ls.Points[0];
            CheckGlCommand(GL.LINES);
            for(int i = 1; i < ls.Points.Count; i++) {
                Vector3 v2 = ls.Points[i];
                GL.Color(ls.C);
                GL.Vertex3(v1.x, v1.y, v1.z);
                GL.Vertex3(v2.x, v2.y, v2.z);
                v1 = v2;

                _iCntLines++;
            }
        }
        else {
            CheckGlCommand(GL.QUADS);
            var vPrevLT = Vector3.zero;
            var vPrevRT = Vector3.zero;
            Vector3 v1 = ls.Points[0];
            for(int i = 1; i < ls.Points.Count; i++) {
                Vector3 v2 = ls.Points[i];
                GL.Color(ls.C);
                var dir = v1 - v2;
                var norm = Vector3.Cross(dir.normalized, new Vector3(0, 0, 1)) * (ls.Thickness * 0.5f + 0.001f);
                var pLT = v1 - norm;
                var pRT = v2 - norm;
                var pLB = v2 + norm;
                var pRB = v1 + norm;
                GL.Vertex3(pLT.x, pLT.y, pLT.z);
                GL.Vertex3(pRT.x, pRT.y, pRT.z);
                GL.Vertex3(pLB.x, pLB.y, pLB.z);
                GL.Vertex3(pRB.x, pRB.y, pRB.z);
                _iCntQuads++;
                // From the second segment on, an extra quad joins the previous segment's end edge
                // to this segment's start edge, filling the notch at the bend.
                if(i > 1) {
                    GL.Vertex3(vPrevLT.x, vPrevLT.y, vPrevLT.z);
                    GL.Vertex3(pLT.x, pLT.y, pLT.z);
                    GL.Vertex3(pRB.x, pRB.y, pRB.z);
                    GL.Vertex3(vPrevRT.x, vPrevRT.y, vPrevRT.z);
                    _iCntQuads++;
                }
                // pRT and pLB form this segment's end edge, kept for the next join quad.
                vPrevLT = pRT;
                vPrevRT = pLB;
                v1 = v2;
            }
        }
    }


    /// <summary>
    /// Hands out entries in order within a frame, starting at 0 after Clear. A reused entry only
    /// gets matSrc's shader, with other properties kept, while new entries are HideAndDontSave
    /// clones that Unity neither shows nor saves.
    /// </summary>
    private Material GetRcyMat(Material matSrc) {
        _poolUsedMat++;
        if(_poolUsedMat < _matPool.Count) {
            var m = _matPool[_poolUsedMat];
            m.shader = matSrc.shader;
            return m;
        }
        var mat = new Material(matSrc) {
                                           hideFlags = HideFlags.HideAndDontSave
                                       };
        _matPool.Add(mat);
        return mat;
    }

    /// <summary>
    /// Unity calls this on a camera's GameObject after that camera renders, so the queue is drawn
    /// after the scene each frame.
    /// </summary>
    private void OnPostRender() {
        DrawNow(true);
    }

    private void RenderQuad(Quad q) {
        // Ends whatever batch is open (lines, or a quad with another tag) unless this quad
        // continues the same nonzero tag.
        if(_lastCmdType != -1 && (q.Tag == 0 || _iLastTagRendered != q.Tag)) {
            _lastCmdType = -1;
            GL.End();
            _iLastTagRendered = -1;
        }

        // Quads with the same nonzero tag (the glyphs of one DrawText call) share one material
        // pass and one Begin/End. Quads with tag 0 close their batch right away.
        if(_lastCmdType == -1) {
            // Texture and color go onto the material just before SetPass, so quads sharing
            // _matTxInst each show their own texture and tint.
            q.Material.mainTexture = q.Texture;
            q.Material.color = q.Color;
            q.Material.SetPass(0);
            GL.Begin(GL.QUADS);
            _lastCmdType = GL.QUADS;
        }

        // (Tx1, Ty1) lands on A and (Tx2, Ty2) on C, the opposite corner.
        GL.MultiTexCoord2(0, q.Tx1, q.Ty1);
        GL.Vertex3(q.A.x, q.A.y, q.A.z);

        GL.MultiTexCoord2(0, q.Tx1, q.Ty2);
        GL.Vertex3(q.B.x, q.B.y, q.B.z);

        GL.MultiTexCoord2(0, q.Tx2, q.Ty2);
        GL.Vertex3(q.C.x, q.C.y, q.C.z);

        GL.MultiTexCoord2(0, q.Tx2, q.Ty1);
        GL.Vertex3(q.D.x, q.D.y, q.D.z);

        // A nonzero tag leaves the batch open, so a quad with the same tag as the one before adds
        // its vertices to the open batch.
        if(q.Tag == 0) {
            GL.End();
            _lastCmdType = -1;
        }

        _iLastTagRendered = q.Tag;

        _iCntTxQuads++;
    }

    /// <summary>
    /// Each copy lives until the next Clear, which runs after DrawNow has drawn the quad that uses
    /// it.
    /// </summary>
    private Material TmpMat(Material matSrc) {
        var mat = new Material(matSrc);
        _tmpMat.Add(mat);
        return mat;
    }

     /// <summary>
     /// Queues an untagged quad from four corners in top-down pixels, falling back to _matTxInst
     /// and full 0..1 UVs.
     /// </summary>
     private void _DrawQuad(Vector3 a
                         , Vector3 b
                         , Vector3 c
                         , Vector3 d
                         , Color col
                         , Texture2D tx
                         , Material mat) {

         if (mat == null)
             mat = _matTxInst;
         AutoZ(ref a);
         AutoZ(ref b);
         AutoZ(ref c);
         AutoZ(ref d);

        var q = new Quad {
                             Material = mat,
                             Texture = tx,
                             Color = col,
                             Tx1 = 0,
                             Ty1 = 1,
                             Tx2 = 1,
                             Ty2 = 0
                         };
        a.y = GetComponent<Camera>().pixelRect.height - a.y;
        b.y = GetComponent<Camera>().pixelRect.height - b.y;
        c.y = GetComponent<Camera>().pixelRect.height - c.y;
        d.y = GetComponent<Camera>().pixelRect.height - d.y;
        q.A = a;
        // Stored as a, d, c, b so that a gets v 1 and d gets v 0, putting the texture's top row on
        // the a-b edge.
        q.B = d;
        q.C = c;
        q.D = b;

        _drawCmds.Add(q);
    }

    /// <summary>
    /// Queues a quad for the src pixel rectangle of tx, drawn dstSz large and rotated fRotDeg about
    /// vcPivot; only glyphs pass a nonzero tag.
    /// </summary>
    private void _DrawTexture(Vector3 dst
                              , Vector2 dstSz
                              , Rect src
                              , Texture tx
                              , Material mat
                              , float fRotDeg
                              , Vector2 vcPivot
                              , int iTag = 0
                          ) {

        if(mat == null) {
            mat = _matTxInst;
        }

        if(mat != null) {
            var q = new Quad {
                                 Material = mat,
                                 Texture = tx,
                                 Color = mat.color,
                                 Tag = iTag
                             };

            // src has y from the top, so v is flipped, e.g. a 256 by 256 texture with src (32, 64,
            // 16, 16) gives u 0.125..0.1875 and v 0.75 (top) to 0.6875.
            if(tx != null) {
                q.Tx1 = src.x / tx.width;
                q.Tx2 = (src.xMax) / tx.width;
                q.Ty2 = 1 - src.yMax / tx.height;
                q.Ty1 = 1 - src.y / tx.height;
            }
            else {
                q.Tx1 = 0;
                q.Ty1 = 0;
                q.Tx2 = 1;
                q.Ty2 = 1;
            }

            // Corners are laid out relative to the pivot, rotated, then moved back, so with the
            // pivot at dst the rectangle is only shifted.
            float deltaX = vcPivot.x - dst.x;
            float deltaY = vcPivot.y - dst.y;

            var transformMat = new Matrix4x4();
            transformMat.SetTRS(new Vector3(0, 0, 0), Quaternion.AngleAxis(fRotDeg, Vector3.forward), Vector3.one);

            var left = -deltaX;
            var top = -deltaY;
            var right = dstSz.x - deltaX;
            var bottom = dstSz.y - deltaY;
            q.A = new Vector3(left, top, 0);
            q.B = new Vector3(left, bottom, 0);
            q.C = new Vector3(right, bottom, 0);
            q.D = new Vector3(right, top, 0);

            var pctr = new Vector3(vcPivot.x, vcPivot.y);
            q.A = transformMat.MultiplyPoint3x4(q.A) + pctr;
            q.B = transformMat.MultiplyPoint3x4(q.B) + pctr;
            q.C = transformMat.MultiplyPoint3x4(q.C) + pctr;
            q.D = transformMat.MultiplyPoint3x4(q.D) + pctr;
            // The flip follows rotation, so fRotDeg applies in the caller's top-down space.
            q.A.y = GetComponent<Camera>().pixelRect.height - q.A.y;
            q.B.y = GetComponent<Camera>().pixelRect.height - q.B.y;
            q.C.y = GetComponent<Camera>().pixelRect.height - q.C.y;
            q.D.y = GetComponent<Camera>().pixelRect.height - q.D.y;

            _drawCmds.Add(q);
        }
    }

    /// <summary>
    /// Each subclass sets Type in its constructor, and DrawNow switches on it to cast.
    /// </summary>
    public class DrawCmd {


        public enum EnType {
            None,
            Line,
            LineStrip,
            Quad
        }

        public EnType Type;
    }

    public class Line : DrawCmd {
        public Vector3 A;
        public Vector3 B;
        public Color C;
        /// <summary>
        /// 1 or less draws a GL line; more draws a quad that wide.
        /// </summary>
        public int Thickness = 1;

        public Line() {
            Type = EnType.Line;
        }
    }

    public class LineStrip : DrawCmd {
        public Color C;
        public List<Vector3> Points;
        public int Thickness = 1;

        public LineStrip() {
            Type = EnType.LineStrip;
        }
    }

    /// <summary>
    /// Corners are already in GL's bottom-up pixels; Tag 0 marks a standalone quad, and a nonzero
    /// tag groups the glyphs of one DrawText call.
    /// </summary>
    private class Quad : DrawCmd {
        public Vector3 A;
        public Vector3 B;
        public Vector3 C;
        public Color Color;
        public Vector3 D;
        public Material Material;
        public int Tag;
        public Texture Texture;
        public float Tx1;
        public float Tx2;
        public float Ty1;
        public float Ty2;

        public Quad() {
            Type = EnType.Quad;
        }
    }
}

} // ns
