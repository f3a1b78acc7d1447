/*
 * Computes the grid lines that cover a viewport in millimetre world space. MakeGridLines snaps the
 * viewport's minimum corner to the first grid position at or after it and finds how many small
 * steps away the first big line lies on each axis. It then counts the lines up to the viewport's
 * maximum and emits horizontal lines stepping in Y, followed by vertical lines stepping in X.
 * Every line that is not a big line is marked secondary.
 */
using Alpha;
using System;
using System.Collections.Generic;
using GalmeRel;
using GalmeRel.Measurements;

#pragma warning disable 659

namespace Priteza.WP.Views.TwoD
{
    public class GridLine
    {
        public readonly bool IsVertical;
        public readonly LineN<Float2> Line;
        public readonly bool Secondary;

        public GridLine(LineN<Float2> line, bool secondary, bool isVertical)
        {
            Line = line;
            Secondary = secondary;
            IsVertical = isVertical;
        }
    }

    public static class GridHelper
    {
        /// <summary>
        /// The C# remainder keeps the sign of the dividend, so only a positive remainder needs the
        /// step subtracted. The result is the first multiple of the step at or after the start.
        /// With a step of 50, a start of 130 gives a remainder of 30, an offset of -20 and an x of
        /// 150; a start of -130 gives -30 and an x of -100.
        /// </summary>
        public static void GetGridLinesStart(float viewPortStartXMm, float viewPortStartYMm, float gridLineStepMm, out float x, out float y)
        {
            var scaledGridStepMm = gridLineStepMm;

            var offsetTranslation = viewPortStartXMm % scaledGridStepMm;

            if (offsetTranslation > 0)
            {
                offsetTranslation -= scaledGridStepMm;
            }

            x = viewPortStartXMm - offsetTranslation;

            offsetTranslation = viewPortStartYMm % scaledGridStepMm;

            if (offsetTranslation > 0)
            {
                offsetTranslation -= scaledGridStepMm;
            }

            y = viewPortStartYMm - offsetTranslation;
        }

        /// <summary>
        /// Counts small steps from the start until the position is a multiple of the big step
        /// within 0.0001; Abs handles negative remainders. With a step of 50 and a big step of 250,
        /// a start of 150 reaches 250 after two steps, so the offset is 2.
        /// </summary>
        public static void GetBigLinesOffset(float startXMm, float startYMm, float gridLineStepMm, out int verticalLineOffset, out int horizontalLineOffset)
        {
            var smallGridLineStep = gridLineStepMm;
            var bigGridLineStep = smallGridLineStep * Settings.BigGridLineEvery;

            var xStart = startXMm;
            var yStart = startYMm;

            if (float.IsNaN(xStart) || float.IsNaN(yStart))
            {
                throw new InvalidOperationException("Can't use NaN floats for grid!");
            }

            horizontalLineOffset = 0;
            while (!MathHelper.EpsilonEquals((MathHelper.Abs(yStart % bigGridLineStep)), 0, 0.0001f))
            {
                horizontalLineOffset++;
                yStart += smallGridLineStep;
            }

            verticalLineOffset = 0;
            while (!MathHelper.EpsilonEquals(MathHelper.Abs(xStart % bigGridLineStep), 0, 0.0001f))
            {
                verticalLineOffset++;
                xStart += smallGridLineStep;
            }
        }

        /// <summary>
        /// Counts the positions from the start that lie below the maximum. A start of 150, a step
        /// of 50 and a maximum of 400 give 150 through 350, which is five lines.
        /// </summary>
        public static void GetLinesCount(BoundingBoxN<Float2> viewPortMm,
            float gridLineStepMm, float xStart, float yStart, out int horizontalLines, out int verticalLines)
        {
            verticalLines = 0;
            while (xStart < viewPortMm.Maximum.X)
            {
                verticalLines++;
                xStart += gridLineStepMm;
            }

            horizontalLines = 0;
            while (yStart < viewPortMm.Maximum.Y)
            {
                horizontalLines++;
                yStart += gridLineStepMm;
            }
        }


        public static List<GridLine> MakeGridLines(BoundingBoxN<Float2> viewPortInWorldSpace, Distance gridLineStep)
        {
            float xStart, yStart;
            var gridLineStepMm = gridLineStep.ToMM();

            GetGridLinesStart(viewPortInWorldSpace.Minimum.X, viewPortInWorldSpace.Minimum.Y, gridLineStepMm, out xStart, out yStart);
            int xLinesStartOffset, yLinesStartOffset;
            // The X-based offset lands in yLinesStartOffset and the Y-based one in
            // xLinesStartOffset. This matches the loops below, where xLinesCount counts the
            // horizontal lines that step in Y.
            GetBigLinesOffset(xStart, yStart, gridLineStepMm, out yLinesStartOffset, out xLinesStartOffset);

            int xLinesCount, yLinesCount;
            GetLinesCount(viewPortInWorldSpace, gridLineStepMm, xStart, yStart, out xLinesCount, out yLinesCount);

            var gridLines = new List<GridLine>(100);

            for (int i = 0; i < xLinesCount; i++)
            {
                var isBigLine = (i - xLinesStartOffset) % Settings.BigGridLineEvery == 0;

                gridLines.Add(new GridLine(LineN.FromPoints<Float2>(new Float2(viewPortInWorldSpace.Minimum.X, yStart), new Float2(viewPortInWorldSpace.Maximum.X, yStart)), !isBigLine, false));
                yStart += gridLineStepMm;
            }

            for (int i = 0; i < yLinesCount; i++)
            {
                var isBigLine = (i - yLinesStartOffset) % Settings.BigGridLineEvery == 0;

                gridLines.Add(new GridLine(LineN.FromPoints<Float2>(new Float2(xStart, viewPortInWorldSpace.Minimum.Y), new Float2(xStart, viewPortInWorldSpace.Maximum.Y)), !isBigLine, true));
                xStart += gridLineStepMm;
            }

            return gridLines;
        }
    }
}
