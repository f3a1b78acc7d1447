/*
 * Draws 2D quads, triangles, outlines, textured images and text glyphs with Unity's immediate-mode
 * GL calls in pixel coordinates. PrepareRendering pushes the matrix, loads a pixel matrix and
 * selects the untextured VertexMat. Drawing calls come next, and FinalizeRendering closes any open
 * primitive and pops the matrix. The static _oldMode and _oldColor let consecutive shapes share
 * one GL.Begin/GL.End run, issuing Begin or Color only when the primitive type or colour changes.
 * Images and text runs close the batch, switch material, then return to VertexMat.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FrontEnd.UnityGL {


    public class Renderer2D : MonoBehaviour
    {
        public Material TexturedMaterial;
        public Material VertexMat;

        /// <summary>
        /// Primitive mode of the currently open GL run, or -1 once the run is closed, which forces
        /// the next TryBatchRendering to call GL.Begin. Static, so every instance and the static
        /// helpers share it.
        /// </summary>
        static int _oldMode;
        /// <summary>
        /// Last colour emitted in the current run; null means the next colour request must emit
        /// GL.Color.
        /// </summary>
        static Color? _oldColor;

        public void FinalizeRendering()
        {
            // Ends the open run before the matrix is popped, so no vertices remain pending under
            // the restored matrix.
            ForceResetBatch();
            GL.PopMatrix();
        }

        public void Image(Vector3[] path, Vector3[] uv, Texture2D tex)
        {
            AddTexture(path, uv, tex, Color.white);
        }
        public void Image(Vector3[] path, Vector3[] uv, Texture2D tex, Color color)
        {
            AddTexture(path, uv, tex, color);
        }

        public void PrepareRendering()
        {
            GL.PushMatrix();
            GL.LoadPixelMatrix();
            VertexMat.SetPass(0);
        }

        public void Quad(Vector3[] path, Vector3[][] outline, Color brush, Color pen)
        {
            DrawQuad(path, ref brush);
            // The outline joins the same QUADS run as the fill; only a GL.Color change separates
            // them when pen differs from brush.
            DrawQuadStrip(outline, ref pen);
        }
        public void Quad(Vector3[] path, Color brush)
        {
            DrawQuad(path, ref brush);
        }

        public void Text(Vector3[] path, Vector3[] uv, Material mat, Color color, BatchStatus batchStatus)
        {
            AddText(path, uv, mat, color, batchStatus);
        }

        public void Triangle(Vector3[] path, Vector3[][] outline, Color brush, Color pen)
        {
            DrawTriangle(path, brush);
            // Each outline entry is drawn as its own quad, which ends the TRIANGLES run and opens
            // a QUADS run.
            for (int i = 0; i < outline.Length; i++)
            {
                DrawQuad(outline[i], ref  pen);
            }
        }
        public void TriangleGroup(Vector3[][] path, List<Vector3[][]> outline, Color brush, Color pen)
        {
            DrawTriangleGroup(path, brush);
            for (int i = 0; i < outline.Count; i++)
            {
                DrawQuadStrip(outline[i], ref pen);
            }
        }
        public void Triangle(Vector3[] path, Color brush)
        {
            DrawTriangle(path, brush);
        }
        public void TriangleGroup(Vector3[][] path, Color brush)
        {
            DrawTriangleGroup(path, brush);
        }

        void AddText(Vector3[] path, Vector3[] uv, Material mat, Color color, BatchStatus batchStatus)
        {
            // Begin and OneChar switch to the glyph material once, and the glyphs in between share
            // that run. End and OneChar close the run and restore VertexMat so that later plain
            // shapes draw untextured.
            if (batchStatus == BatchStatus.Begin || batchStatus == BatchStatus.OneChar)
            {
                // The run must be closed before SetPass, because the new material only applies to
                // primitives begun afterwards.
                ForceResetBatch();
                mat.SetPass(0);
            }

            DrawTexture(path, uv, color);

            if (batchStatus == BatchStatus.End || batchStatus == BatchStatus.OneChar)
            {
                ForceResetBatch();
                VertexMat.SetPass(0);
            }
        }
        void AddTexture(Vector3[] path, Vector3[] uv, Texture2D tex, Color color)
        {
            // Closes the untextured run so the image quad is drawn in its own run under
            // TexturedMaterial.
            ForceResetBatch();

            TexturedMaterial.mainTexture = tex;
            TexturedMaterial.SetPass(0);
            DrawTexture(path, uv, color);
            // Flushes the textured quad before the texture is cleared and VertexMat is restored.
            ForceResetBatch();

            TexturedMaterial.mainTexture = null;
            VertexMat.SetPass(0);
        }

        public static void BeginQuads()
        {
            TryBatchRendering(GL.QUADS);
        }
        public static void EndQuads()
        {
        }

        public static void BeginLines()
        {
            TryBatchRendering(GL.LINES);
        }
        public static void EndLines()
        {
            // Marking the mode closed makes the next draw call reopen a run instead of adding
            // vertices after GL.End.
            _oldMode = -1;
            GL.End();
        }

        /// <summary>
        /// Emits four vertices with no Begin of its own, so a QUADS run must already be open, for
        /// example via BeginQuads.
        /// </summary>
        public static void Quad(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            GL.Vertex(p1);
            GL.Vertex(p2);
            GL.Vertex(p3);
            GL.Vertex(p4);
        }
        public static void Line(Vector3 p1, Vector3 p2)
        {
            GL.Vertex(p1);
            GL.Vertex(p2);
        }


        /// <summary>
        /// Under GL.QUADS every four points form one quad; for example, eight points give two
        /// quads.
        /// </summary>
        void DrawQuad(Vector3[] points, ref Color brush)
        {
            TryBatchRendering(GL.QUADS);
            TryBatchRendering(brush);

            for (int i = 0; i < points.Length; i++)
            {
                GL.Vertex(points[i]);
            }
        }
        void DrawQuadStrip(Vector3[][] points, ref Color brush)
        {
            TryBatchRendering(GL.QUADS);
            TryBatchRendering(brush);

            for (int i = 0; i < points.Length; i++)
            {
                for (int n = 0; n < points[i].Length; n++)
                {
                    GL.Vertex(points[i][n]);
                }
            }
        }

        /// <summary>
        /// Reads exactly the first four points and four uv entries, pairing each texture coordinate
        /// with its vertex.
        /// </summary>
        void DrawTexture(Vector3[] points, Vector3[] uv, Color color)
        {
            TryBatchRendering(GL.QUADS);
            TryBatchRendering(color);

            GL.Color(color);

            GL.TexCoord(uv[0]);
            GL.Vertex(points[0]);
            GL.TexCoord(uv[1]);
            GL.Vertex(points[1]);
            GL.TexCoord(uv[2]);
            GL.Vertex(points[2]);
            GL.TexCoord(uv[3]);
            GL.Vertex(points[3]);

            GL.Color(Color.white);
        }

        void DrawTriangle(Vector3[] points, Color brush)
        {
            TryBatchRendering(GL.TRIANGLES);
            TryBatchRendering(brush);

            for (int i = 0; i < points.Length; i++)
            {
                GL.Vertex(points[i]);
            }
        }
        void DrawTriangleGroup(Vector3[][] points, Color brush)
        {
            TryBatchRendering(GL.TRIANGLES);
            TryBatchRendering(brush);

            for (int i = 0; i < points.Length; i++)
            {
                for (int n = 0; n < points[i].Length; n++)
                {
                    GL.Vertex(points[i][n]);
                }
            }
        }
        void ForceResetBatch()
        {
            _oldMode = -1;
            GL.End();
        }
        static void TryBatchRendering(int mode)
        {
            // On a mode change, the colour memory is cleared so the new run sets its colour again.
            // For example, DrawQuad followed by DrawTriangle with the same brush ends the QUADS
            // run, begins TRIANGLES and re-emits GL.Color.
            if (_oldMode != mode)
            {
                _oldColor = null;
                GL.End();
                GL.Begin(mode);
                _oldMode = mode;
            }
        }
        static void TryBatchRendering(Color color)
        {
            // Skips redundant colour calls within a run. For example, two red quads in a row emit
            // GL.Color once.
            if (_oldColor == null || _oldColor != color)
            {
                GL.Color(color);
                _oldColor = color;
            }
        }
    }


}
